/*
 * Plays one section of a timeline. Transition loads the asset, jumps to TransitionStartTime,
 * plays, and pauses after TransitionDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Playables;
using UnityEngine.Timeline;

public class TimelineController : MonoBehaviour
{
    public float TransitionDuration;
    public float TransitionStartTime;

    public PlayableDirector timelineDirector;

    public TimelineAsset thatOneTimelineWhereThanosDidntKillAllBoyos;

    void Update()
    {
        // The E key starts the same transition that GameManager.EnterTheRoom starts.
        if (Input.GetKeyDown(KeyCode.E))
        {
            Transition();
        }
    }

    public void Transition()
    {
        timelineDirector.playableAsset = thatOneTimelineWhereThanosDidntKillAllBoyos;
        // Setting the time before Play makes playback start at this point instead of the
        // beginning.
        timelineDirector.time = TransitionStartTime;
        
        timelineDirector.Play();
        StartCoroutine(PauseAfter(TransitionDuration));
    }

    IEnumerator PauseAfter(float time)
    {
        yield return new WaitForSeconds(time);

        timelineDirector.Pause();
    }

}
