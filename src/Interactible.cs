/*
 * Tags an object with a puzzle id, which Key, WaterCup and SleepySloth compare against their own
 * PuzzlePart.
 */
using UnityEngine;

public class Interactible : MonoBehaviour
{
    public enum Puzzle
    {
        _Error = -1,
        SecretCloset = 0,
        LightSwitch = 1,
        Radio = 2,
        Water = 3,
        LaserPointer=4,
        Key=5,
        Sleepy=6

    }

    public Puzzle puzzle = Puzzle._Error;

}
