/*
 * Touching the Sink fills the cup, but only while GameManager reports the water is on. Once the
 * cup is full, touching the Frog plays a splash, sets CanPickUpFrog, and destroys the cup one
 * second later. Each target must be on the Interactive layer, carry an Interactible with a
 * matching puzzle, and be the exact instance referenced here.
 */
using FMODUnity;
using UnityEngine;
using FMOD.Studio;

public class WaterCup : MonoBehaviour
{
    public Interactible.Puzzle PuzzlePart;
    public GameObject water;
    public Interactible Sink;
    public Interactible Frog;
    public bool isFilled = false;
    [EventRef] public string audio_cupfill = "";
    [EventRef] public string audio_cupSplash = "";

    public GameObject FrogoPrefab;
    public Transform FrogoSpawn;
    public Transform FrogoWalkHere;

    void Awake()
    {
        // The water mesh stays hidden until the cup is filled.
        water.SetActive(false);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Interactive"))
        {
            if (collision.gameObject.GetComponent<Interactible>() != null)
            {
                Interactible collidingPuzzle = collision.gameObject.GetComponent<Interactible>();
                if (collidingPuzzle.puzzle == PuzzlePart)
                {
                    if (!isFilled && collidingPuzzle == Sink)
                    {
                        // A touch while the water is off does nothing, so the cup can be brought
                        // back after the tap is turned on.
                        if (GameManager.Instance.returnWaterState())
                        {
                            AudioManager.Instance.PlaySFX(audio_cupfill, 0.75f);
                            water.SetActive(true);
                            isFilled = true;
                        }
                    }
                    else if (isFilled && collidingPuzzle == Frog)
                    {
                        AudioManager.Instance.PlaySFX(audio_cupSplash, 0.75f);
                        GameManager.Instance.CanPickUpFrog = true;
                        Destroy(this.gameObject,1f);
                    }
                }
            }
        }
    }

}
