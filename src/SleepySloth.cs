/*
 * Runs a click puzzle. The first matching click on Cover plays its animation. After that, clicks
 * on Sloth count, with a cooldown between counted clicks. Once enough clicks are counted, the
 * snoring stops and the frozen sloth animator is released into a stand. Four seconds later, the
 * sloth is moved to Teleport and given its collider and gravity, and GameManager.SlothCanPickUp is
 * set, which SlothBehavior watches. hasSpawned then stops all further input handling.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;

public class SleepySloth : MonoBehaviour
{
    public bool hasMovedCover = false;
    public int clickCount = 0;
    public int howManyTimesShouldIPokeThisLazyFucker = 3;
    public LayerMask mask;
    public Animator CoverAnimation;
    public Animator SlothAnime;
    public GameObject SlothBoi;
    public Transform Teleport;
    public ParticleSystem particles;
    public Interactible Cover;
    public Interactible Sloth;
    public Interactible.Puzzle PuzzlePart;
    public bool hasSpawned = false;
    public float clickCooldown = 1f;
    public float NormalSPeed = 1;
    
    [EventRef] public string audio_sound1 = "";
    [EventRef] public string audio_sound2 = "";
    [EventRef] public string audio_sound3 = "";


    public void MoveCover()
    {
        
        CoverAnimation.enabled = true;
        hasMovedCover = true;
    }

    float timer = 0;
    bool onCooldown;
    
    private void Start()
    {
        // Freezes the sloth animation until SpawnSloth sets the speed back to 1.
        SlothAnime.speed = 0;
    }

    void Update()
    {
        if (!hasSpawned)
        {
            if (onCooldown)
            {
                // The timer only advances while the cooldown is active. ClickOnSloth resets it to
                // zero when a counted click starts a new cooldown.
                timer += Time.deltaTime;
                if (timer > clickCooldown)
                {
                    onCooldown = false;
                }
            }

            // Requires the cursor to be over the masked object in the same frame the left button
            // goes down.
            if (CaptureCursor.CursorOverObject(mask, out GameObject hit) && Input.GetKeyDown(KeyCode.Mouse0))
            {
                if (hit.GetComponent<Interactible>() != null)
                {
                    Interactible interactible = hit.GetComponent<Interactible>();
                    if (interactible.puzzle == PuzzlePart)
                    {
                        // The cover click returns at once, so that same frame cannot also count as
                        // a sloth click.
                        if (!hasMovedCover && interactible == Cover)
                        {
                            MoveCover();
                            return;
                        }
                        else if (hasMovedCover && interactible == Sloth)
                        {
                            ClickOnSloth();       
                        }
                    }
                }
            }
                
            
        }
    }

    public void ClickOnSloth()
    {
        if (!onCooldown)
        {
            // The int Range returns 0 to 2, so the default case is never reached.
            switch (Random.Range(0, 3))
            {
                case 0:
                    AudioManager.Instance.PlaySFX(audio_sound1, 1f, 0f, 0, 1f);
                    break;
                case 1:
                    AudioManager.Instance.PlaySFX(audio_sound2, 1f, 0f, 0, 1f);
                    break;
                case 2:
                    AudioManager.Instance.PlaySFX(audio_sound3, 1f, 0f, 0, 1f);
                    break;
                default:
                    AudioManager.Instance.PlaySFX(audio_sound1, 1f, 0f, 0, 1f);
                    break;
            }

            onCooldown = true;
            timer = 0;
            // For example, with clickCooldown 1 and a threshold of 3, three counted clicks need to
            // be more than a second apart. Clicks during the cooldown leave the count unchanged.
            clickCount++;
        }

        // This check runs even for clicks made during the cooldown, but it only passes once the
        // count has reached the threshold.
        if (clickCount >= howManyTimesShouldIPokeThisLazyFucker)
        {
            GameManager.Instance.stopSnoring();
            SpawnSloth();
            // Setting this stops Update, so ClickOnSloth and the spawn run only once.
            hasSpawned = true;
            particles.gameObject.SetActive(false);
        }

    }

    void SpawnSloth()
    {
        SlothAnime.speed = 1;
        StartCoroutine(TurnOnRigid());
        SlothAnime.SetBool("Stand", true);
    }


    IEnumerator TurnOnRigid()
    {
        // Waits for the stand animation to play before moving the sloth and turning on physics.
        yield return new WaitForSeconds(4f);
        SlothBoi.transform.position = Teleport.position;
        SlothBoi.GetComponent<SlothHolderOfCOllider>().TurnOnBB();
        SlothBoi.GetComponent<Rigidbody>().useGravity = true;
        // SlothBehavior sees this flag and enables throwing.
        GameManager.Instance.SlothCanPickUp = true;
    }
}
