// Stand-in for Unity's maths, input, physics, camera and the components the game's scripts use,
// written from their callers. The camera looks straight down: screen (x, y) is world (x, z).
namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new(0, 0);
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##})");
    }

    public struct Quaternion
    {
        public static Quaternion identity => new();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = System.Numerics.Quaternion.CreateFromAxisAngle(new(axis.x, axis.y, axis.z), angle * MathF.PI / 180f);
            var p = System.Numerics.Vector3.Transform(new(position.x - point.x, position.y - point.y, position.z - point.z), turn);
            position = point + new Vector3(p.X, p.Y, p.Z);
            // The Euler angles are just summed with axis times angle, which matches a real
            // rotation only for turns about one world axis. Unity derives them from the rotation
            // itself.
            Vector3 e = eulerAngles + axis * angle;
            eulerAngles = new((e.x % 360 + 360) % 360, (e.y % 360 + 360) % 360, (e.z % 360 + 360) % 360);
        }
    }

    public static class Random
    {
        static System.Random rng = new();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => rng.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble stays below 1, so the maximum is never returned here, whereas Unity's float
        /// Range can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.x * v.x + v.y * v.y <= 1f) return v;
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum KeyCode { R, E, Mouse0 }

    public static class Input
    {
        public static Vector3 mousePosition;
        static HashSet<KeyCode> down = new(), up = new(), pressed = new(), released = new();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>The host's side: the key goes down, or up, in the next frame.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);
        public static void Release(KeyCode key) => released.Add(key);

        internal static void NextFrame()
        {
            (down, up) = (pressed, released);
            (pressed, released) = (new(), new());
        }
    }

    public struct LayerMask
    {
        public int value;
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Interactive" };

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public override string ToString() => value.ToString();
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public BoxCollider collider;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The enabled flag is not checked here, whereas Unity's Camera.main takes only an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main =>
            Engine.Live<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        public Ray ScreenPointToRay(Vector3 pos) =>
            new Ray { origin = new Vector3(pos.x, transform.position.y, pos.y), direction = Vector3.down };
    }

    public static class Physics
    {
        internal static readonly HashSet<(BoxCollider, BoxCollider)> contacts = new();

        static BoxCollider[] Colliders() =>
            Engine.Live<BoxCollider>().Where(c => c.enabled).ToArray();

        /// <summary>Rays fall straight down from the camera: the nearest top face under the ray in the mask is hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (var c in Colliders())
            {
                Vector3 p = c.transform.position, half = c.size * 0.5f;
                float distance = ray.origin.y - (p.y + half.y);
                if ((layerMask & 1 << c.gameObject.layer) != 0 && distance >= 0 && distance <= maxDistance
                    && Math.Abs(ray.origin.x - p.x) <= half.x && Math.Abs(ray.origin.z - p.z) <= half.z)
                {
                    maxDistance = distance;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider != null;
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 d = a.transform.position - b.transform.position, reach = (a.size + b.size) * 0.5f;
            return Math.Abs(d.x) < reach.x && Math.Abs(d.y) < reach.y && Math.Abs(d.z) < reach.z;
        }

        // Bodies move by their velocity; boxes that begin to touch both hear of it, and the movers stop.
        internal static void Step(float dt)
        {
            foreach (var body in Engine.Live<Rigidbody>().ToArray())
            {
                body.transform.position += body.velocity * dt;
            }
            var all = Colliders();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    BoxCollider a = all[i], b = all[j];
                    Rigidbody ra = a.GetComponent<Rigidbody>(), rb = b.GetComponent<Rigidbody>();
                    if (ra == null && rb == null) continue;
                    if (!Overlap(a, b))
                    {
                        contacts.Remove((a, b));
                        continue;
                    }
                    if (!contacts.Add((a, b))) continue;
                    if (ra != null) ra.velocity = Vector3.zero;
                    if (rb != null) rb.velocity = Vector3.zero;
                    Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                    Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
                }
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class BoxCollider : Behaviour
    {
        public Vector3 size = Vector3.one;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// useGravity is never read, so no body falls here and velocities change only at contacts.
        /// Unity adds gravity to bodies that use it.
        /// </summary>
        public bool useGravity = true;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public Dictionary<string, bool> bools = new();
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public class Light : Behaviour { }
    public class ParticleSystem : Component { }
    public class Canvas : Behaviour { }
    public class Texture2D : Object { }
    public class Sprite : Object { }
    public enum CursorMode { Auto }

    public static class Cursor
    {
        /// <summary>The texture last set; each change is printed, as the player would see it.</summary>
        public static Texture2D current;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            if (texture != current) Console.WriteLine("cursor: " + texture?.name);
            current = texture;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.AI
{
    /// <summary>Keeps the destination; no path finding.</summary>
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableAsset : Object { }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;
        public double time;
        public bool playing;

        public void Play() => playing = true;
        public void Pause() => playing = false;

        void Update()
        {
            // Time runs on without limit and the asset is never read here, whereas Unity's
            // director holds, loops or stops at the timeline's end according to its wrap mode.
            if (playing) time += Time.deltaTime;
        }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : Playables.PlayableAsset { }
}
