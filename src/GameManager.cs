/*
 * Keeps the scene-wide game state: the people counter, how far the game has got, the pickup flags
 * that the puzzle scripts set and read, and the FMOD music and radio handles. Awake makes it a
 * single instance, and the other scripts reach it through Instance. Each frame, Update redraws the
 * counter, checks whether the cats are gone and restarts the scene on R. EnterTheRoom starts the
 * snoring, the ambience and the timeline transition. Each KickPeopleOut call moves progress
 * forward by the share computed in Start, passes it to the ambience, and starts the ending music
 * once progress reaches 100.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Playables;
using FMOD.Studio;
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the first GameManager that wakes, so Instance stays null until then.
    /// </summary>
    private static GameManager _instance;
    /// <summary>
    /// The number of people still to kick out. ShowCounter displays it and KickPeopleOut lowers it
    /// by one. Its inspector value also sets inc in Start.
    /// </summary>
    public int EnemyCounter = 10;

    public int CatNum = 3;
    public int BirdNum = 3;
    public TimelineController timelineController;
    public SecretClosetOrBookshelf secretShelf;
    public Transform Door;
    public LayerMask interactive;
    public Camera cam;
    /// <summary>
    /// WaterCup reads this through returnWaterState, and the cup only fills at the sink while it is
    /// true.
    /// </summary>
    private bool waterIsOn = false;
    public bool StartTransitioning;
    public Text EnemyNum;
    public Image Status_Image_Holder;
    public Sprite neutral;
    public Sprite happy;
    public Sprite anxious;
    /// <summary>
    /// This flag, CanPickUpBird, CanPickUpFrog, BatCanPickUp and SlothCanPickUp are shared flags.
    /// LaserMouse, SwitchMusic, WaterCup, LightSwitch and SleepySloth set them.
    /// </summary>
    public bool CanPickUpCat;
    public GameObject CursorObject;

    public LaserMouse LM;
    public TreasurePlaner thisboyrighthere;
    public bool CanPickUpBird;
    public Canvas EnemyUI;
    public bool CanPickUpFrog;
    public bool BatCanPickUp;
    public bool completedGame = false;
    public bool SlothCanPickUp;

    GameObject hitObject;
    bool isClickedMouseButtonThing;

    public static GameManager Instance
    {
        get { return _instance; }
    }

    private float inc;
    /// <summary>
    /// The volume SwitchMusic uses for the next radio track. VolumeUp raises it.
    /// </summary>
    public float radioVolume = 0.65f;

    private void Start()
    {
        // The amount of progress each kick-out adds. With 10 people it is 10, so the tenth kick
        // reaches 100. A counter of zero gives infinity in float division, so the first kick then
        // completes the game.
        inc = 100f / EnemyCounter;
        // AudioManager.Instance must already exist here. VolumeUp, EnterTheRoom and SwitchMusic
        // all act on the handle stored here.
        event_trackMusic = AudioManager.Instance.PlaySFX(audio_trackMusic, 0.65f, 1f, 1, 1, true);
        AudioManager.Instance.SetBusVolume(AudioManager.BUS.AMBIENT, 1f);
    }


    private enum MusicTrack
    {
        SONG_DEFAULT, SONG_ALT, SONG_BAD
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            // Destroy only takes effect later in the frame, so a duplicate still runs the
            // reference check below.
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }

        // Only logs when a required reference is unassigned. Execution carries on.
        if (timelineController == null || secretShelf == null || Door == null || CursorObject == null || LM == null || EnemyNum == null)
        {
            Debug.Log("YOU FUCKED UP BIIIIITCH");
        }
    }

    public void SetStatusIcon(STATUS_SPRITES s)
    {
        // Any value other than HAPPY or NEUTRAL falls through to the anxious sprite.
        if (s == STATUS_SPRITES.HAPPY)
        {
            Status_Image_Holder.sprite = happy;
        }
        else if (s == STATUS_SPRITES.NEUTRAL)
        {
            Status_Image_Holder.sprite = neutral;
        }
        else
        {
            Status_Image_Holder.sprite = anxious;
        }
    }


    public void PlayMovie()
    {
        // Uses a fixed three-second lead-in for the sequence.
        StartCoroutine(PlayMovie(3));
    }

    private void RestartLevel()
    {
        // Reloading by name resets every scene object, including this manager's counters and
        // flags.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    IEnumerator PlayMovie(float freq)
    {
        // With freq 3, EnemyUI hides after 0.3 s, thisboyrighthere appears at 3 s, and the scene
        // reloads 7 s after that, at 10 s.
        yield return new WaitForSeconds(freq * 0.1f);
        EnemyUI.gameObject.SetActive(false);
        yield return new WaitForSeconds(freq - (freq * 0.1f));
        thisboyrighthere.gameObject.SetActive(true);
        yield return new WaitForSeconds(7);
        RestartLevel();
    }

    public void CatDied()
    {
        // The count is not floored at zero, but CATSALLDEAD tests for <= 0, so going below zero
        // still counts as all gone.
        CatNum--;
    }

    public void BirdDied()
    {
        BirdNum--;
    }

    private void Update()
    {
        // Runs every frame, so RevertCursor is called each frame once CatNum reaches zero. Its
        // sound is guarded inside LaserMouse so it plays once.
        CATSALLDEAD();
        ShowCounter();
        if (Input.GetKeyDown(KeyCode.R))
        {
            RestartLevel();
        }
    }

    public void KickPeopleOut()
    {
        // The int overload of Range excludes the upper bound, so voice is 0 to 4 and default is
        // never reached.
        int voice = Random.Range(0, 5);
        AudioManager.Instance.PlaySFX(audio_kickoutPoof, 0.75f);

        // One of the five voice lines plays on top of the poof sound.
        switch(voice)
        {
            case 0:
                AudioManager.Instance.PlaySFX(audio_kickout1, 0.75f);
                break;
            case 1:
                AudioManager.Instance.PlaySFX(audio_kickout2, 0.75f);
                break;
            case 2:
                AudioManager.Instance.PlaySFX(audio_kickout3, 0.75f);
                break;
            case 3:
                AudioManager.Instance.PlaySFX(audio_kickout4, 0.75f);
                break;
            case 4:
                AudioManager.Instance.PlaySFX(audio_kickout5, 0.75f);
                break;
            default:
                AudioManager.Instance.PlaySFX(audio_kickout1, 0.75f);
                break;
        }


        // progress only ever grows. With 10 people it goes 10, 20, and so on, reaching 100 on the
        // tenth call.
        progress += inc;
        // event_ambience is only assigned in EnterTheRoom. This parameter carries the progress
        // value into that event.
        event_ambience.setParameterValue("Completion", progress);
        // completedGame stops the ending music from starting again if later calls push progress
        // past 100.
        if (!completedGame && progress >= 100)
        {
            completedGame = true;
            Debug.Log("gameComplete???");

            playEndingMusic();
        }
        // Lowered after the progress step. The text catches up on the next Update through
        // ShowCounter.
        EnemyCounter--;


    }

    public void ShowCounter()
    {
        EnemyNum.text = EnemyCounter + "";
    }

    public void CATSALLDEAD()
    {
        if (CatNum <= 0)
        {
            LM.RevertCursor();
        }
    }

    [EventRef] public string audio_trackMusic = "";
    [EventRef] public string audio_trackMusic_alt = "";
    [EventRef] public string audio_trackMusic_bad = "";
    [EventRef] public string audio_trackRadioStatic = "";
    [EventRef] public string audio_transitionSound = "";
    [EventRef] public string audio_snoringSound = "";
    [EventRef] public string audio_kickoutPoof = "";
    [EventRef] public string audio_kickout1 = "";
    [EventRef] public string audio_kickout2 = "";
    [EventRef] public string audio_kickout3 = "";
    [EventRef] public string audio_kickout4 = "";
    [EventRef] public string audio_kickout5 = "";
    [EventRef] public string music_ambience = "";
    [EventRef] public string music_ending = "";
    EventInstance event_trackMusic, event_ambience;
    EventInstance snoringSound;

    float progress;

    public void EnterTheRoom()
    {
        StartTransitioning = true;
        // The handle is kept so stopSnoring can end this sound when the sloth wakes.
        snoringSound = AudioManager.Instance.PlaySFX(audio_snoringSound, 0.65f, 1f, 1, 1, true);
        AudioManager.Instance.PlaySFX(audio_transitionSound, 0.75f);
        AudioManager.Instance.startMusicSweep(event_trackMusic);
        event_ambience = AudioManager.Instance.PlaySFX(music_ambience, 0.75f, 0, 0, 1f, true);
        timelineController.Transition();
    }

    public void VolumeUp()
    {
        // Nothing here caps the volume.
        event_trackMusic.getVolume(out float currentVol, out float final);
        // For example, 0.65 becomes 0.75. Copying it into radioVolume keeps that level when
        // SwitchMusic starts the next track.
        event_trackMusic.setVolume(currentVol + 0.1f);
        radioVolume = currentVol + 0.1f;
    }

    public bool returnWaterState()
    {
        return this.waterIsOn;
    }

    public void setWaterState(bool state)
    {
        waterIsOn = state;
    }

    public bool hasPlayedBadOnce = false;
    MusicTrack trackSetting = MusicTrack.SONG_DEFAULT;
    public void SwitchMusic()
    {
        // Cycles default to alt to bad and back to default. Each step stops the current track
        // first, so only one radio track plays at a time.
        switch (trackSetting)
        {
            case MusicTrack.SONG_DEFAULT:
                AudioManager.Instance.StopSFX(event_trackMusic);
                event_trackMusic = AudioManager.Instance.PlaySFX(audio_trackMusic_alt, radioVolume, 0.15f, 0, 1f, true);
                Debug.Log("good to alt");
                trackSetting = MusicTrack.SONG_ALT;
                break;
            case MusicTrack.SONG_ALT:
                AudioManager.Instance.StopSFX(event_trackMusic);
                event_trackMusic = AudioManager.Instance.PlaySFX(audio_trackMusic_bad, radioVolume, 0.15f, 0, 1f, true);
                Debug.Log("alt to bad");
                trackSetting = MusicTrack.SONG_BAD;
                // Only the first time the bad track is reached does this reset radioVolume to 0.65
                // and unlock the bird pickup. The reset takes effect from the next switch, because
                // the bad track has already started.
                if (!hasPlayedBadOnce)
                {
                    radioVolume = 0.65f;
                    CanPickUpBird = true;
                    hasPlayedBadOnce = true;
                }
                    break;
            case MusicTrack.SONG_BAD:
                AudioManager.Instance.StopSFX(event_trackMusic);
                event_trackMusic = AudioManager.Instance.PlaySFX(audio_trackMusic, radioVolume, 0.15f, 0, 1f, true);
                Debug.Log("bad to good");
                trackSetting = MusicTrack.SONG_DEFAULT;
                break;
            // Behaves the same as the default case.
            default:
                AudioManager.Instance.StopSFX(event_trackMusic);
                event_trackMusic = AudioManager.Instance.PlaySFX(audio_trackMusic_alt, radioVolume, 0.15f, 0, 1f, true);
                Debug.Log("good to alt");
                trackSetting = MusicTrack.SONG_ALT;
                break;


        }

        // The static's pitch lands between 0.85 and 1.15.
        float pitch = 1f + (Random.Range(-0.15f, 0.15f));
        AudioManager.Instance.PlaySFX(audio_trackRadioStatic, 0.8f, 0.15f, 0, pitch);

    }

    public void stopSnoring()
    {
        AudioManager.Instance.StopSFX(snoringSound);
    }

    public void playEndingMusic()
    {
        AudioManager.Instance.StopSFX(event_trackMusic);
        AudioManager.Instance.StopSFX(event_ambience);
        // Start set this bus to 1. The ending silences it.
        AudioManager.Instance.SetBusVolume(AudioManager.BUS.AMBIENT, 0f);
        // Because this replaces event_trackMusic, any later VolumeUp or SwitchMusic call acts on
        // the ending music.
        event_trackMusic = AudioManager.Instance.PlaySFX(music_ending, 0.75f, 0, 0, 1f, false);
    }

}
