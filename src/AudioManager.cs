using FMODUnity;
using System.Collections;
using UnityEngine;
using FMOD.Studio;

/// <summary>
/// Singleton that plays and stops the FMOD events for the other scripts and sets bus volumes.
/// Other scripts reach it through Instance.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;
    public float sweepTime = 2f;

    public static AudioManager Instance
    {
        get { return _instance; }
    }

    public enum BUS
    {
        AMBIENT
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Starts the event at path. A one-shot (loop false) is released at once, so it frees itself
    /// when it has played; a loop is kept until StopSFX.
    /// </summary>
    public EventInstance PlaySFX(string path, float volume, float parameterValue = 0f, int parameterIndex = 0, float pitch = 1f, bool loop = false)
    {
        EventInstance sfx = RuntimeManager.CreateInstance(path);
        sfx.setVolume(volume);
        sfx.setPitch(pitch);
        sfx.setParameterValueByIndex(parameterIndex, parameterValue);
        sfx.start();
        if (!loop)
        {
            sfx.release();
        }
        return sfx;
    }

    public void StopSFX(EventInstance sfx)
    {
        sfx.stop(STOP_MODE.ALLOWFADEOUT);
        sfx.release();
    }

    public void SetBusVolume(BUS bus, float volume)
    {
        RuntimeManager.GetBus("bus:/" + bus).setVolume(volume);
    }

    public void startMusicSweep(EventInstance music)
    {
        StartCoroutine(MusicSweep(music));
    }

    /// <summary>
    /// Raises the Sweep parameter from 0 to 1 over sweepTime seconds.
    /// </summary>
    IEnumerator MusicSweep(EventInstance music)
    {
        float t = 0;
        music.setParameterValue("Sweep", 0f);
        while (t < sweepTime)
        {
            yield return null;
            t += Time.deltaTime;
            music.setParameterValue("Sweep", t < sweepTime ? t / sweepTime : 1f);
        }
    }
}
