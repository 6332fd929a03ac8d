// Stand-in for the Unity engine, which cannot run here: objects, components, the frame loop,
// coroutines and scene loading, written from what the game's scripts call.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f) => Engine.doomed.Add((Time.time + t, obj));

        /// <summary>
        /// The original must be a GameObject here, or the cast gives null and the copy throws.
        /// Unity also accepts a component and copies its whole object. Children are not copied
        /// here.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject;
            var copy = (GameObject)source.MemberwiseClone();
            copy.name = source.name + "(Clone)";
            copy.components = new List<Component>();
            foreach (var c in source.components)
            {
                var part = (Component)c.MemberwiseClone();
                part.gameObject = copy;
                part.awoken = part.started = false;
                copy.components.Add(part);
            }
            copy.transform = copy.GetComponent<Transform>();
            // Only the position is applied and the rotation argument is ignored, whereas Unity
            // sets both.
            copy.transform.position = position;
            Engine.Add(copy);
            return copy as T;
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public int layer;
        public string tag = "Untagged";
        bool active = true;
        internal List<Component> components = new();

        /// <summary>inScene false makes a prefab asset, kept out of play until it is instantiated.</summary>
        public GameObject(string name, bool inScene = true)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (inScene) Engine.Add(this);
        }

        public bool activeSelf => active;

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity. Activation only runs any Awake
        /// still pending.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this, name = name };
            components.Add(c);
            Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken, started;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// This returns nothing, whereas Unity returns a Coroutine handle that StopCoroutine can
        /// take.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>The host's side: the frame loop that Unity's player would run.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new();
        internal static readonly List<(float at, Object obj)> doomed = new();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float at, int frame)> routines = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static bool building;
        static int frame;

        internal static void Add(GameObject o)
        {
            objects.Add(o);
            Wake(o);
        }

        // Awake runs once per component, when its object is active in a scene that is not being built.
        internal static void Wake(GameObject o)
        {
            if (building || !o.activeSelf || !objects.Contains(o)) return;
            foreach (var c in o.components.ToArray())
            {
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
            }
        }

        internal static void Send(GameObject o, string message, params object[] args)
        {
            foreach (var b in o.GetComponents<Behaviour>())
            {
                if (b.enabled && b != null) Call(b, message, args);
            }
        }

        static void Call(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
            {
                methods[key] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                m?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
        }

        // As in Unity's console: the exception is logged and the frame goes on.
        static void Log(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                {
                    // Only WaitForSeconds is waited on. Anything else, including a nested
                    // IEnumerator, resumes next frame, whereas Unity runs a nested routine to its
                    // end first.
                    float wait = routine.Current is WaitForSeconds w ? w.seconds : 0f;
                    routines.Add((owner, routine, Time.time + wait, frame));
                }
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        /// <summary>The components of type T on the active objects of the scene.</summary>
        internal static IEnumerable<T> Live<T>() =>
            objects.ToArray().Where(o => o.activeSelf).SelectMany(o => o.GetComponents<T>());

        const float Slack = 0.001f;

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.NextFrame();
            if (Input.GetKeyDown(KeyCode.Mouse0) && Camera.main != null
                && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.MaxValue, ~0))
            {
                Send(hit.collider.gameObject, "OnMouseDown");
            }
            Physics.Step(deltaTime);
            foreach (var b in Live<Behaviour>())
            {
                if (!b.started && b.enabled && b != null)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in Live<Behaviour>())
            {
                if (b.enabled && b != null) Call(b, "Update");
            }
            foreach (var r in routines.ToArray())
            {
                // Coroutines stop with their object, as when it is destroyed or deactivated.
                if (r.owner == null || !r.owner.gameObject.activeSelf)
                {
                    routines.Remove(r);
                }
                else if (r.frame < frame && r.at <= Time.time + Slack)
                {
                    routines.Remove(r);
                    Run(r.owner, r.routine);
                }
            }
            foreach (var d in doomed.ToArray())
            {
                if (d.at <= Time.time + Slack)
                {
                    doomed.Remove(d);
                    Kill(d.obj);
                }
            }
            SceneManagement.SceneManager.LoadPending();
        }

        static void Kill(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g)
            {
                objects.Remove(g);
                g.components.ForEach(c => c.destroyed = true);
            }
        }

        // Everything goes, the builder makes the scene again, then its objects wake.
        internal static void Load(Action build)
        {
            objects.ToList().ForEach(Kill);
            routines.Clear();
            doomed.Clear();
            Physics.contacts.Clear();
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            objects.ToList().ForEach(Wake);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new();
        static string active, pending;

        /// <summary>The host registers how each scene is built, as Unity would load it from disk.</summary>
        public static void Register(string name, Action build) => builders[name] = build;
        public static Scene GetActiveScene() => new Scene { name = active };
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending()
        {
            if (pending == null) return;
            active = pending;
            pending = null;
            Engine.Load(builders[active]);
        }
    }
}
