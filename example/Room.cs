// The host's part: builds the scene "Room" as Unity would load it (every object the scripts
// reference, inspector fields set), drives the frames and reads the player's commands.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FMODUnity;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Room is the host for the game. Load registers and loads the scene, and Command turns each typed
/// line into input and frames. All state is shared through Engine's static lists, Input and Time.
/// </summary>
public static class Room
{
    /// <summary>
    /// Every frame the host drives lasts 0.02 s, so "wait 1" runs round(1 / 0.02) = 50 frames.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// Layer 8 is the index of "Interactive" in LayerMask's names, so the masks built from it are 1
    /// &lt;&lt; 8 = 256.
    /// </summary>
    const int Interactive = 8;

    public static void Load()
    {
        // LoadScene only marks the scene as pending. The end of the first frame builds it and
        // wakes its objects, and the second frame runs their Start and first Update. Without both
        // frames, the first command would meet an empty or unstarted scene.
        SceneManager.Register("Room", Build);
        SceneManager.LoadScene("Room");
        Engine.Frame(Step);
        Engine.Frame(Step);
    }

    /// <summary>
    /// Put places the object on the floor at (x, 0, z). Only objects made with box get a unit
    /// BoxCollider, and that collider is all that Raycast and Physics.Step see, so the rest cannot
    /// be clicked or hit.
    /// </summary>
    static GameObject Put(string name, float x, float z, bool box = false, int layer = 0)
    {
        var o = new GameObject(name) { layer = layer };
        o.transform.position = new Vector3(x, 0, z);
        if (box) o.AddComponent<BoxCollider>();
        return o;
    }

    /// <summary>
    /// Part makes a clickable box on the Interactive layer whose Interactible belongs to the given
    /// puzzle.
    /// </summary>
    static Interactible Part(string name, float x, float z, Interactible.Puzzle puzzle)
    {
        var part = Put(name, x, z, true, Interactive).AddComponent<Interactible>();
        part.puzzle = puzzle;
        return part;
    }

    /// <summary>
    /// The mask of 1 lets DrawThrow's ray see only layer-0 boxes such as the thrown object itself.
    /// Among boxes of equal height the last one created wins the ray, because Raycast keeps any hit
    /// whose distance is not greater than the best so far.
    /// </summary>
    static DrawThrow Throwable(GameObject o)
    {
        o.AddComponent<Rigidbody>().useGravity = false;
        var dt = o.AddComponent<DrawThrow>();
        dt.mask = 1;
        return dt;
    }

    // Clickables lie on the row z = -5, throwables on z = 0, their targets on z = 10.
    public static void Build()
    {
        // Build runs while Engine.building is set, so no Awake fires here. Once it returns, every
        // object wakes in creation order, GameManager first.
        var gm = Put("GameManager", 0, 0).AddComponent<GameManager>();
        Put("Audio", 0, 0).AddComponent<AudioManager>();
        var cam = Put("Main Camera", 0, 0);
        // The tag makes this camera Camera.main. At height 10 its rays meet the top of a unit box
        // on the floor after 10 - 0.5 = 9.5.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 10, 0);
        gm.cam = cam.AddComponent<Camera>();
        gm.interactive = 1 << Interactive;
        gm.EnemyUI = Put("EnemyUI", 0, 0).AddComponent<Canvas>();
        gm.EnemyNum = Put("EnemyNum", 0, 0).AddComponent<Text>();
        gm.Status_Image_Holder = Put("Status", 0, 0).AddComponent<Image>();
        gm.neutral = new Sprite { name = "neutral" };
        gm.happy = new Sprite { name = "happy" };
        gm.anxious = new Sprite { name = "anxious" };
        var planer = Put("TreasurePlaner", 0, 0);
        gm.thisboyrighthere = planer.AddComponent<TreasurePlaner>();
        // While inactive, the planer is skipped by Wake, Start and Update. SetActive(true) runs
        // its Awake then.
        planer.SetActive(false);

        gm.timelineController = Put("Timeline", 0, 0).AddComponent<TimelineController>();
        gm.timelineController.timelineDirector = gm.timelineController.gameObject.AddComponent<PlayableDirector>();
        gm.timelineController.thatOneTimelineWhereThanosDidntKillAllBoyos = new TimelineAsset { name = "RoomTimeline" };
        gm.timelineController.TransitionStartTime = 2;
        gm.timelineController.TransitionDuration = 3;

        gm.CursorObject = Put("LaserPointer", 0, -5, true);
        gm.LM = gm.CursorObject.AddComponent<LaserMouse>();
        gm.LM.cursorTexture = new Texture2D { name = "laser" };
        gm.LM.OGCursor = new Texture2D { name = "arrow" };

        var lights = Put("LightSwitch", 3, -5, true).AddComponent<LightSwitch>();
        lights.LIGHTS = new[] { Put("Light1", 2, -7).AddComponent<Light>(), Put("Light2", 4, -7).AddComponent<Light>() };
        lights.particles = Put("Dust", 3, -8).AddComponent<ParticleSystem>();

        gm.secretShelf = Put("Shelf", 6, -5, true, Interactive).AddComponent<SecretClosetOrBookshelf>();
        gm.secretShelf.interactive = 1 << Interactive;
        gm.secretShelf.MoveToSideShelf = Put("ShelfSide", 7, -8).transform;
        gm.secretShelf.BunnySpawn = Put("BunnySpawn", 6, -9).transform;
        // A prefab created with inScene false is not in Engine.objects, so Find cannot reach it
        // and it never wakes. Only the copies made by Instantiate join the scene.
        gm.secretShelf.BunnyPrefab = new GameObject("Bunny", false);
        gm.secretShelf.BunnyPrefab.AddComponent<NavMeshAgent>();
        gm.secretShelf.MoveToPoints = new[] { Put("Point1", 2, -12).transform, Put("Point2", 6, -12).transform, Put("Point3", 10, -12).transform };

        var sloth = Put("SlothPuzzle", 10, -8).AddComponent<SleepySloth>();
        sloth.mask = 1 << Interactive;
        sloth.PuzzlePart = Interactible.Puzzle.Sleepy;
        sloth.Cover = Part("Cover", 9, -5, Interactible.Puzzle.Sleepy);
        sloth.CoverAnimation = sloth.Cover.gameObject.AddComponent<Animator>();
        sloth.CoverAnimation.enabled = false;
        sloth.Sloth = Part("Sloth", 12, -5, Interactible.Puzzle.Sleepy);
        sloth.particles = Put("Zzz", 12, -7).AddComponent<ParticleSystem>();
        sloth.SlothBoi = Put("SlothBoi", 8, 0, true);
        var holder = sloth.SlothBoi.AddComponent<SlothHolderOfCOllider>();
        holder.BB = sloth.SlothBoi.GetComponent<BoxCollider>();
        // Colliders lists enabled boxes only, so SlothBoi cannot be clicked, grabbed or collided
        // with until this collider is enabled again.
        holder.BB.enabled = false;
        sloth.SlothAnime = sloth.SlothBoi.AddComponent<Animator>();
        // The same DrawThrow that makes SlothBoi throwable is handed to SlothBehavior through dt.
        sloth.SlothBoi.AddComponent<SlothBehavior>().dt = Throwable(sloth.SlothBoi);
        sloth.Teleport = Put("Teleport", 12, 0).transform;

        gm.Door = Put("Door", 12, 10, true).transform;
        gm.Door.gameObject.tag = "Door";
        Part("Lock", 0, 10, Interactible.Puzzle.Key);
        // The key starts at the origin, 10 units straight below the lock on the target row.
        var key = Put("Key", 0, 0, true);
        key.tag = "Key";
        key.AddComponent<Key>().PuzzlePart = Interactible.Puzzle.Key;
        Throwable(key);

        var cup = Put("Cup", 4, 0, true).AddComponent<WaterCup>();
        Throwable(cup.gameObject);
        cup.PuzzlePart = Interactible.Puzzle.Water;
        cup.water = Put("Water", 4, 0);
        cup.Sink = Part("Sink", 4, 10, Interactible.Puzzle.Water);
        cup.Frog = Part("Frog", 7, 10, Interactible.Puzzle.Water);

        Put("Fan", 15, 0).AddComponent<RotateSelf>();
        Put("Fly", 15, 5).AddComponent<MoveInProximity>();
        var pit = Put("OutOfMap", -6, 10, true).AddComponent<PhysicsFuckup>();
        pit.ThoseWhoFellOutOfTheMapShallBeSpawnedHere = Put("Respawn", -4, -2).transform;
        pit.ExceptTheKeyCauseItGoesHere = Put("KeyRespawn", -2, -2).transform;

        // Every FMOD event field gets its path from its name: audio_kickout1 is "event:/kickout1".
        foreach (var c in Engine.objects.SelectMany(o => o.GetComponents<Component>()))
        {
            // Fields are set before any Awake runs, so the scripts see their paths from the start.
            // A name without '_' gives IndexOf -1, then Substring(0), so the whole name is used.
            foreach (var f in c.GetType().GetFields().Where(f => f.IsDefined(typeof(EventRefAttribute))))
            {
                f.SetValue(c, "event:/" + f.Name.Substring(f.Name.IndexOf('_') + 1));
            }
        }
    }

    static GameObject Find(string name)
    {
        // Find takes the first object created with that name. Clones differ because of their
        // "(Clone)" suffix, and destroyed objects are no longer listed.
        var o = Engine.objects.FirstOrDefault(g => g.name == name);
        if (o == null) Console.WriteLine("no object named " + name);
        return o;
    }

    static bool Point(string name)
    {
        var o = Find(name);
        // The screen's x and y stand for the floor's x and z, matching Camera.ScreenPointToRay, so
        // the pointer lands straight above the object.
        if (o != null) Input.mousePosition = new Vector3(o.transform.position.x, o.transform.position.z, 0);
        return o != null;
    }

    static void Mouse(bool press)
    {
        // Input.NextFrame moves a press or release into GetKeyDown or GetKeyUp only at the start
        // of the next frame, so each call costs exactly one frame.
        if (press) Input.Press(KeyCode.Mouse0);
        else Input.Release(KeyCode.Mouse0);
        Engine.Frame(Step);
    }

    /// <summary>
    /// wait S, press KEY, click NAME, throw NAME TARGET, call METHOD [ARG], show NAME.
    /// </summary>
    public static void Command(string line)
    {
        // An empty or all-space line gives no words, and FirstOrDefault then returns null, which
        // does nothing.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w.FirstOrDefault())
            {
                case null:
                    break;
                case "wait":
                    // For example, "wait 0.5" runs 25 frames. Any time below 0.01 s, or negative,
                    // runs none.
                    for (int i = (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) / Step); i > 0; i--) Engine.Frame(Step);
                    break;
                case "press":
                    // The key name is matched ignoring case. The key is pressed for one frame and
                    // released in the next, so the command costs two frames.
                    var key = Enum.Parse<KeyCode>(w[1], true);
                    Input.Press(key);
                    Engine.Frame(Step);
                    Input.Release(key);
                    Engine.Frame(Step);
                    break;
                case "click":
                    if (!Point(w[1])) break;
                    Mouse(true);
                    Mouse(false);
                    break;
                case "throw":
                    // The target is checked first so that a missing target leaves nothing grabbed.
                    // The pointer moves between press and release, so DrawThrow's drag is the
                    // target minus the source. Key to Lock gives velocity (0, 0, 10), or 0.2 per
                    // frame, and the boxes touch once the gap is under 1, at z = 9.2, after 46
                    // frames ("wait 0.92").
                    if (Find(w[2]) == null || !Point(w[1])) break;
                    Mouse(true);
                    Point(w[2]);
                    Mouse(false);
                    break;
                case "call":
                    // An unknown or non-public method gives null, and GetParameters then throws
                    // NullReferenceException, which prints "cannot do". Every parameter is parsed
                    // from the same w[2], and a method without parameters never reads it.
                    MethodInfo m = typeof(GameManager).GetMethod(w[1]);
                    object[] args = m.GetParameters().Select(p => p.ParameterType.IsEnum
                        ? Enum.Parse(p.ParameterType, w[2], true) : Convert.ChangeType(w[2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    // Exceptions thrown by the game method arrive wrapped in
                    // TargetInvocationException and are printed by the second catch.
                    m.Invoke(GameManager.Instance, args);
                    Engine.Frame(Step);
                    break;
                case "show":
                    Show(Find(w[1]));
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException or FormatException or ArgumentException or NullReferenceException)
        {
            Console.WriteLine("cannot do: " + line);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
    }

    static void Show(GameObject o)
    {
        if (o == null) return;
        Console.WriteLine(o.name + ": active " + o.activeSelf + ", position " + o.transform.position + ", rotation " + o.transform.eulerAngles);
        foreach (var c in o.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Leaving out the fields declared on Object and Component hides name and gameObject.
            // Behaviour's enabled is still printed.
            var fields = c.GetType().GetFields().Where(f => f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(Object));
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", fields.Select(f => f.Name + " " + Text(f.GetValue(c)))));
        }
    }

    /// <summary>
    /// The Object case comes first so that a destroyed object, which equals null, prints "null".
    /// The string case precedes IEnumerable because a string is enumerable. Floats keep up to three
    /// decimals, so 1/3 prints "0.333" and 2.5 prints "2.5".
    /// </summary>
    static string Text(object v) => v switch
    {
        null => "null",
        Object o => o == null ? "null" : o.name,
        string s => s,
        float or double => Convert.ToDouble(v).ToString("0.###", CultureInfo.InvariantCulture),
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Text)) + "]",
        _ => v.ToString(),
    };
}
