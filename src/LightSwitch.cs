/*
 * Toggles a group of lights on each click of this object. GameManager.BatCanPickUp follows the
 * light state, and a particle system shows only while the lights are off.
 */
using FMODUnity;
using UnityEngine;
using FMOD.Studio;

public class LightSwitch : MonoBehaviour
{
    [EventRef] public string audio_SoundOn = "";
    [EventRef] public string audio_SoundOff = "";
    private EventInstance soundLightSwitch;
    bool on = false;

    public Light[] LIGHTS;
    public ParticleSystem particles;
    /// <summary>
    /// Every light starts hidden, which matches on being false. The first click therefore turns
    /// them on and allows the bat pickup.
    /// </summary>
    void Awake()
    {
        foreach (Light l in LIGHTS)
        {
            l.gameObject.SetActive(false);
        }
    }

    void OnMouseDown()
    {
        if (on)
        {
            // Each toggle stores its new sound handle in soundLightSwitch, replacing the previous
            // one.
            soundLightSwitch = AudioManager.Instance.PlaySFX(audio_SoundOff, 0.8f, 0.15f, 0, 1f, true);
            on = false;
            GameManager.Instance.BatCanPickUp = false;
            foreach (Light l in LIGHTS)
            {

                l.gameObject.SetActive(false);
            }
            particles.gameObject.SetActive(true);
        }
        else
        {
            soundLightSwitch = AudioManager.Instance.PlaySFX(audio_SoundOn, 0.8f, 0.15f, 0, 1f, true);
            on = true;
            GameManager.Instance.BatCanPickUp = true;
            foreach (Light l in LIGHTS)
            {

                l.gameObject.SetActive(true);
            }
            particles.gameObject.SetActive(false);

        }
    }

}
