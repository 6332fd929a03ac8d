/*
 * Drives a scripted room through text commands ("click", "throw", "wait", "press", "call") and
 * checks scene objects, GameManager flags, FMOD events and the printed log after each puzzle. Play
 * redirects the console into one shared StringWriter the first time, clears it, reloads the room
 * with Room.Load and runs the commands; More keeps going in the same room. Helpers find objects by
 * name in Engine.objects and read GameManager's private EventInstance fields by reflection.
 * Because tests share static state (the writer, GameManager.Instance, Unity's Random), parallel
 * runs are turned off for the assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each puzzle played through the example's room and commands, as a player would.</summary>
public class RoomTests
{
    /// <summary>
    /// The cover comes first, since pokes before it do not count, and the 1.1 second waits space
    /// the three pokes out; the cooldown test shows that pokes 0.5 seconds apart count only once.
    /// </summary>
    static readonly string[] WakeSloth = { "click Cover", "click Sloth", "wait 1.1", "click Sloth", "wait 1.1", "click Sloth" };

    /// <summary>
    /// Stays installed as Console.Out for the whole run and is only cleared between tests, so every
    /// log starts at that test's own Play.
    /// </summary>
    static StringWriter output;

    // A fresh room, then the commands; gives all that was printed so far.
    static string Play(params string[] commands)
    {
        // Redirecting only while the writer is null keeps one writer for every test.
        if (output == null) Console.SetOut(output = new StringWriter());
        output.GetStringBuilder().Clear();
        Room.Load();
        return More(commands);
    }

    static string More(params string[] commands)
    {
        // Commands run in order, so a "wait" gives the effects of the commands before it time to
        // finish.
        foreach (var c in commands) Room.Command(c);
        // The whole buffer since the last Play comes back, not just these commands, so counts over
        // a log include everything the test has done.
        return output.ToString();
    }

    /// <summary>
    /// Splitting on the text gives one more piece than there are matches, e.g. "a x b x" split on
    /// "x" gives 3 pieces, so 2; an empty log gives 0.
    /// </summary>
    static int Count(string log, string text) => log.Split(text).Length - 1;
    /// <summary>
    /// Null when no object has the name, which is how the tests see that an object was destroyed;
    /// with duplicate names the first match wins.
    /// </summary>
    static GameObject Get(string name) => Engine.objects.FirstOrDefault(o => o.name == name);
    static T Get<T>(string name) => Get(name).GetComponent<T>();
    static GameManager Gm => GameManager.Instance;
    static string Counter => Get<Text>("EnemyNum").text;
    static PlayableDirector Director => Get<PlayableDirector>("Timeline");

    /// <summary>
    /// The field is looked up by name on the non-public instance fields, so a misspelled name makes
    /// GetField return null and the call throws.
    /// </summary>
    static EventInstance Sound(string field) =>
        (EventInstance)typeof(GameManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Gm);

    static PLAYBACK_STATE State(string field)
    {
        // The FMOD result code is discarded; only the out value is checked.
        Sound(field).getPlaybackState(out var state);
        return state;
    }

    static float Param(string field, string name)
    {
        Sound(field).getParameterValue(name, out float value, out _);
        return value;
    }

    static float AmbientBus()
    {
        RuntimeManager.GetBus("bus:/AMBIENT").getVolume(out float volume, out _);
        return volume;
    }

    static void At(string what, string where)
    {
        // Only x and z are compared, to 3 decimal places, so a difference in height still passes.
        Assert.Equal(Get(where).transform.position.x, Get(what).transform.position.x, 3);
        Assert.Equal(Get(where).transform.position.z, Get(what).transform.position.z, 3);
    }

    [Fact]
    public void StartLoopsTheRadioAndShowsTen()
    {
        var log = Play();
        Assert.Contains("FMOD start event:/trackMusic volume 0.65", log);
        Assert.Equal(PLAYBACK_STATE.PLAYING, State("event_trackMusic"));
        Assert.Equal(1f, AmbientBus());
        Assert.Equal("10", Counter);
        Assert.DoesNotContain("YOU FUCKED UP", log);
    }

    [Fact]
    public void RReloadsTheRoom()
    {
        // Shelf, tap, key, transition and a kickout all change state first, so the checks after R
        // show each of them back at its starting value.
        Play("click Shelf", "call setWaterState true", "throw Key Lock", "wait 1.5", "call KickPeopleOut", "press R");
        Assert.Equal(-5f, Get("Shelf").transform.position.z);
        Assert.False(Gm.returnWaterState() || Gm.StartTransitioning);
        Assert.NotNull(Get("Key"));
        Assert.Equal("10", Counter);
    }

    [Fact]
    public void LaserPointerSwapsTheCursorUntilTheCatsAreGone()
    {
        var log = Play("click LaserPointer");
        Assert.Equal("laser", Cursor.current.name);
        Assert.True(Gm.CanPickUpCat);
        Assert.Contains("start event:/sound_on", log);
        // Three cat deaths must give exactly one sound_off and the arrow cursor back, not one
        // sound per death.
        log = More("call CatDied", "call CatDied", "call CatDied", "wait 0.5");
        Assert.Equal("arrow", Cursor.current.name);
        Assert.Equal(1, Count(log, "start event:/sound_off"));
    }

    [Fact]
    public void LightSwitchToggles()
    {
        var log = Play("click LightSwitch");
        Assert.True(Get("Light1").activeSelf && Get("Light2").activeSelf && Gm.BatCanPickUp);
        Assert.False(Get("Dust").activeSelf);
        Assert.Contains("start event:/SoundOn", log);
        log = More("click LightSwitch");
        Assert.False(Get("Light1").activeSelf || Gm.BatCanPickUp);
        Assert.True(Get("Dust").activeSelf);
        Assert.Contains("start event:/SoundOff", log);
    }

    static GameObject[] Bunnies => Engine.objects.Where(o => o.name == "Bunny(Clone)").ToArray();

    [Fact]
    public void ShelfSlidesAsideAndLetsOutFourBunnies()
    {
        // After 3 seconds the shelf has reached ShelfSide with 2 bunnies out; after 6.5 seconds in
        // all there are 4.
        Play("click Shelf", "wait 3");
        At("Shelf", "ShelfSide");
        Assert.Equal(2, Bunnies.Length);
        More("wait 3.5");
        Assert.Equal(4, Bunnies.Length);
        // Only the x of each point is kept, and each bunny's destination x must equal one of them
        // exactly.
        var points = new[] { "Point1", "Point2", "Point3" }.Select(p => Get(p).transform.position.x);
        Assert.All(Bunnies, b => Assert.Contains(b.GetComponent<UnityEngine.AI.NavMeshAgent>().destination.x, points));
    }

    [Fact]
    public void PokedSlothWakesAndStands()
    {
        // A fixed seed makes the random parts of the sloth's waking repeat from run to run.
        UnityEngine.Random.InitState(3);
        // Putting the key in the lock first starts the snoring sound, as the key test shows, so
        // its stop can be seen in the log.
        var log = Play(new[] { "throw Key Lock", "wait 1.5" }.Concat(WakeSloth).ToArray());
        Assert.Contains("stop event:/snoringSound", log);
        Assert.Contains("start event:/sound3", log);
        Assert.False(Get("Zzz").activeSelf);
        Assert.True(Get<Animator>("SlothBoi").bools["Stand"]);
        Assert.False(Gm.SlothCanPickUp);
        // 4.1 more seconds after standing, the sloth has been moved to Teleport and can be picked
        // up again.
        More("wait 4.1");
        At("SlothBoi", "Teleport");
        Assert.True(Get<BoxCollider>("SlothBoi").enabled && Get<Rigidbody>("SlothBoi").useGravity && Gm.SlothCanPickUp);
    }

    [Fact]
    public void WokenSlothThrownAtTheDoorIsKickedOut()
    {
        var log = Play(WakeSloth.Concat(new[] { "wait 4.1", "throw SlothBoi Door", "wait 1.5" }).ToArray());
        Assert.Contains("start event:/kickoutPoof", log);
        // One kickout takes the counter from 10 to 9.
        Assert.Equal("9", Counter);
        Assert.Null(Get("SlothBoi"));
    }

    [Fact]
    public void KeyInTheLockEntersTheRoom()
    {
        var log = Play("throw Key Lock", "wait 3.5");
        Assert.Null(Get("Key"));
        Assert.True(Gm.StartTransitioning && Director.playing);
        foreach (var path in new[] { "snoringSound", "transitionSound", "ambience" }) Assert.Contains("start event:/" + path, log);
        Assert.Equal(PLAYBACK_STATE.PLAYING, State("event_ambience"));
        Assert.Equal(1f, Param("event_trackMusic", "Sweep"));
    }

    [Fact]
    public void TimelinePlaysItsPartAndEReplaysIt()
    {
        Play("press E");
        Assert.True(Director.playing);
        // E starts the timeline at 2 seconds; 3.5 seconds later it has stopped at 5, and a second
        // E starts it from 2 again.
        Assert.Equal(2.0, Director.time, 1);
        More("wait 3.5");
        Assert.False(Director.playing);
        Assert.Equal(5.0, Director.time, 1);
        More("press E");
        Assert.True(Director.playing);
        Assert.Equal(2.0, Director.time, 1);
    }

    [Fact]
    public void CupFilledAtTheSinkSplashesTheFrog()
    {
        // The tap is turned on before the cup reaches the sink, so the cup fills.
        Play("call setWaterState true", "throw Cup Sink", "wait 1.5");
        Assert.True(Get<WaterCup>("Cup").isFilled && Get("Water").activeSelf);
        var log = More("throw Cup Frog", "wait 0.8");
        Assert.Contains("start event:/cupSplash", log);
        Assert.True(Gm.CanPickUpFrog);
        Assert.NotNull(Get("Cup"));
        // The cup still exists 0.8 seconds after the splash but is gone 1 second later.
        More("wait 1");
        Assert.Null(Get("Cup"));
    }

    [Fact]
    public void RadioCyclesAndKeepsTheRaisedVolume()
    {
        var log = Play("call VolumeUp", "call SwitchMusic", "call SwitchMusic", "call SwitchMusic");
        Assert.Contains("start event:/trackMusic_alt volume 0.75", log);
        Assert.Contains("start event:/trackMusic_bad volume 0.75", log);
        // Only the log between the "alt to bad" and "bad to good" markers is searched, so the 0.65
        // start printed when the room loads does not count.
        Assert.Contains("start event:/trackMusic volume 0.65", log.Split("bad to good")[0].Split("alt to bad")[1]);
        // Each of the three switches plays one burst of static.
        Assert.Equal(3, Count(log, "start event:/trackRadioStatic"));
        Assert.True(Gm.CanPickUpBird);
    }

    [Fact]
    public void TenKickoutsEndTheGame()
    {
        // Seed 7 fixes which random results the kickouts get.
        UnityEngine.Random.InitState(7);
        Play("throw Key Lock", "wait 1.5", "call KickPeopleOut", "call KickPeopleOut", "call KickPeopleOut");
        // Three kickouts from 10 leave the counter at 7 with the ambience Completion parameter at
        // 30.
        Assert.Equal(30f, Param("event_ambience", "Completion"));
        Assert.Equal("7", Counter);
        var log = More(Enumerable.Repeat("call KickPeopleOut", 7).ToArray());
        Assert.Equal("0", Counter);
        Assert.True(Gm.completedGame);
        Assert.Contains("stop event:/trackMusic", log);
        Assert.Contains("stop event:/ambience", log);
        Assert.Equal(0f, AmbientBus());
        // Twenty more kickouts after the counter reaches 0 must play the ending once while each of
        // kickout1 to kickout5 still appears.
        log = More(Enumerable.Repeat("call KickPeopleOut", 20).ToArray());
        Assert.Equal(1, Count(log, "start event:/ending"));
        for (int i = 1; i <= 5; i++) Assert.Contains("start event:/kickout" + i, log);
    }

    [Fact]
    public void StatusIconShowsItsSprite()
    {
        foreach (var s in new[] { "HAPPY", "NEUTRAL", "ANXIOUS" })
        {
            Play("call SetStatusIcon " + s);
            // Each status name lowercased must equal the shown sprite's name; a fresh Play runs
            // for each one.
            Assert.Equal(s.ToLower(), Get<Image>("Status").sprite.name);
        }
    }

    [Fact]
    public void MovieHidesTheUiShowsThePlanerThenReloads()
    {
        // At 0.35 seconds both UI parts are hidden, at 3.05 the planer is shown, and at 10.05 the
        // enemy UI is back and the planer hidden.
        Play("call PlayMovie", "wait 0.35");
        Assert.False(Get("EnemyUI").activeSelf || Get("TreasurePlaner").activeSelf);
        More("wait 2.7");
        Assert.True(Get("TreasurePlaner").activeSelf);
        More("wait 7");
        Assert.True(Get("EnemyUI").activeSelf);
        Assert.False(Get("TreasurePlaner").activeSelf);
    }

    [Fact]
    public void OutOfMapRespawnsTheKeyApart()
    {
        // Key and cup fall out of the map in turn and must land on their own respawn points.
        Play("throw Key OutOfMap", "wait 1.5", "throw Cup OutOfMap", "wait 1.5");
        At("Key", "KeyRespawn");
        At("Cup", "Respawn");
    }

    [Fact]
    public void FlyWandersNearAndFanTurns()
    {
        Play("wait 5.1");
        // The fly's x and z must lie within 1 unit of (15, 5) but not exactly on it, so it has
        // moved and stayed near.
        Vector3 fly = Get("Fly").transform.position - new Vector3(15, 0, 5);
        Assert.InRange(fly.x * fly.x + fly.z * fly.z, 1e-6f, 1f);
        float angle = Get("Fan").transform.eulerAngles.y;
        More("wait 1");
        // In one second the fan's yaw grows by its RotationSpeed, to one decimal place.
        Assert.Equal(Get<RotateSelf>("Fan").RotationSpeed, Get("Fan").transform.eulerAngles.y - angle, 1);
    }

    // The rules and error paths that these rest on.

    [Fact]
    public void AwakeLogsAnUnsetReference()
    {
        // The registered scene builds the normal room and then empties LM; Play runs first so the
        // writer is in place before the scene loads.
        SceneManager.Register("Unset", () =>
        {
            Room.Build();
            Get<GameManager>("GameManager").LM = null;
        });
        Play();
        SceneManager.LoadScene("Unset");
        Assert.Contains("YOU FUCKED UP BIIIIITCH", More("wait 0.1"));
    }

    [Fact]
    public void PokesBeforeTheCoverOrInsideTheCooldownDoNotCount()
    {
        Play("click Sloth", "click Cover", "click Sloth", "click Sloth", "wait 0.5", "click Sloth");
        // Only the poke after the cover and outside the cooldown counts: the first comes too
        // early, and the next two come within 0.5 seconds of it.
        Assert.Equal(1, Get<SleepySloth>("SlothPuzzle").clickCount);
        Assert.True(Get<SleepySloth>("SlothPuzzle").hasMovedCover);
    }

    [Fact]
    public void SleepingSlothAtTheDoorCountsNothing()
    {
        Play();
        // The sloth is placed at the door while still asleep; it must stay in the room and the
        // counter must stay at 10.
        Get<SlothHolderOfCOllider>("SlothBoi").TurnOnBB();
        Get("SlothBoi").transform.position = Get("Door").transform.position;
        More("wait 0.1");
        Assert.NotNull(Get("SlothBoi"));
        Assert.Equal(10, Gm.EnemyCounter);
    }

    [Fact]
    public void KeyOnAWrongPuzzleDoesNothing()
    {
        // The key thrown at the sink instead of the lock stays in the room and starts no
        // transition.
        Play("throw Key Sink", "wait 1.5");
        Assert.NotNull(Get("Key"));
        Assert.False(Gm.StartTransitioning);
    }

    [Fact]
    public void CupWithTheTapOffStaysEmptyAndDoesNotSplash()
    {
        var log = Play("throw Cup Sink", "wait 1.5", "throw Cup Frog", "wait 2");
        Assert.False(Get<WaterCup>("Cup").isFilled || Get("Water").activeSelf || Gm.CanPickUpFrog);
        Assert.DoesNotContain("cupfill", log);
        Assert.DoesNotContain("cupSplash", log);
    }

    [Fact]
    public void SecondShelfClickDoesNothing()
    {
        // The second click comes 0.5 seconds after the first; the open sound plays once and there
        // are still exactly 4 bunnies after 8.5 seconds.
        var log = Play("click Shelf", "wait 0.5", "click Shelf", "wait 8");
        Assert.Equal(1, Count(log, "start event:/openSound"));
        Assert.Equal(4, Bunnies.Length);
    }

    [Fact]
    public void OnlyTheFirstBadSongResetsTheVolume()
    {
        var log = Play("call SwitchMusic", "call SwitchMusic", "call SwitchMusic", "call VolumeUp",
            "call SwitchMusic", "call SwitchMusic", "call SwitchMusic");
        // On the second round after VolumeUp, going back to the good song keeps 0.75, so only the
        // first bad song resets the volume.
        Assert.Contains("start event:/trackMusic volume 0.75", log.Split("bad to good")[1]);
    }
}
