// Stand-in for the Unity engine: the frame loop at a fixed step of game time, coroutines, Invoke,
// Destroy at the end of the frame, and scene loading. The start and the tests drive it through the
// stand-in-only class Engine; the scripts see Time, SceneManager and the MonoBehaviour messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FixedStep = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<(Object obj, double time)> destroys = new List<(Object, double)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static List<Action> posted = new List<Action>();
        static List<(Task task, Action done)> awaited = new List<(Task, Action)>();
        static readonly List<Component> pending = new List<Component>();
        static string sceneToLoad;
        static bool endOfFrame;
        internal static int deferred, frame;
        internal static double time;

        // Raised by Reset, so that the other stand-ins clear their static state between tests.
        public static event Action OnReset;

        public static void AddScene(string name, Action build) { scenes[name] = build; }

        // A prefab: an asset outside the scene; what is added under it gets no messages.
        public static GameObject Prefab(string name) { return new GameObject(name) { asset = true }; }

        // Runs the action at the start of the next frame, as a network or web answer arrives.
        public static void Post(Action action) { posted.Add(action); }

        // Runs the action now; an exception is logged, as Unity logs a script's exception.
        public static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        // The done action runs on the first frame after the task was started, once it finished.
        internal static void Await(Task task, Action done) { awaited.Add((task, done)); }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / FixedStep); i < n; i++) Frame();
        }

        public static void Frame()
        {
            // A Destroy made between frames, as from a typed command, is done before this frame's
            // Start and Update, as a click's Destroy is done at the end of the frame it came in.
            DestroyDue();
            frame++;
            time += FixedStep;
            Input.BeginFrame();
            var answers = awaited;
            awaited = new List<(Task, Action)>();
            foreach (var a in answers)
            {
                a.task.Wait(TimeSpan.FromSeconds(30));
                Call(a.done);
            }
            var now = posted;
            posted = new List<Action>();
            foreach (Action a in now) Call(a);
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            }
            foreach (var i in invokes.Where(i => i.time <= time).ToArray())
            {
                invokes.Remove(i);
                if (i.owner != null) Send(i.owner, i.method);
            }
            RunCoroutines(false);
            RunCoroutines(true);
            DestroyDue();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
            Input.EndFrame();
        }

        static void DestroyDue()
        {
            for (int i = 0; i < destroys.Count; i++)
            {
                if (destroys[i].time > time + 1e-6) continue;
                Object obj = destroys[i].obj;
                destroys.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        internal static void RequestScene(string name) { sceneToLoad = name; }

        // Destroys the scene's objects, all but the DontDestroyOnLoad ones, and builds the named scene.
        // Awake and OnEnable wait until the whole scene is built.
        public static void LoadScene(string name)
        {
            Debug.Log("Load scene " + name);
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keep && !g.asset).ToArray()) DestroyNow(go);
            deferred++;
            try
            {
                scenes[name]();
            }
            finally
            {
                EndDefer();
            }
        }

        // Ends the run: every object is gone, as when play stops.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            posted.Clear();
            awaited.Clear();
            pending.Clear();
            sceneToLoad = null;
            deferred = frame = 0;
            time = 0;
            Input.Reset();
            OnReset?.Invoke();
        }

        internal static void EndDefer()
        {
            if (--deferred > 0) return;
            var list = pending.ToArray();
            pending.Clear();
            foreach (Component c in list) Sync(c);
        }

        // Sends Awake, OnEnable and OnDisable as the component's object turns active or the script
        // enabled.
        internal static void Sync(Component c)
        {
            if (c.destroyed || c.gameObject.IsAsset || !(c is MonoBehaviour b)) return;
            if (deferred > 0)
            {
                pending.Add(c);
                return;
            }
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool on = b.isActiveAndEnabled && b.awoken;
            if (on != b.onEnabled)
            {
                b.onEnabled = on;
                Send(b, on ? "OnEnable" : "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Sync(c);
            foreach (Transform child in go.transform.children.ToArray()) SyncTree(child.gameObject);
        }

        // A message by name, private or public, found on base classes too.
        internal static void Send(MonoBehaviour b, string name)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, name)] = m;
            }
            if (m != null) Call(() => m.Invoke(b, null));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray()) Destroyed(c);
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.Attach(null);
            }
            else if (!(obj is Component c) || c is Transform)
            {
                obj.destroyed = true;
            }
            else
            {
                Destroyed(c);
                c.gameObject.components.Remove(c);
            }
        }

        static void Destroyed(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.onEnabled)
                {
                    b.onEnabled = false;
                    Send(b, "OnDisable");
                }
                if (b.awoken) Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            Call(() => more = c.routine.MoveNext());
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.wait = c.routine.Current;
            c.frame = endOfFrame ? frame + 1 : frame;
            if (c.wait is WaitForSeconds w) c.until = time + w.seconds;
        }

        static void RunCoroutines(bool end)
        {
            endOfFrame = end;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                bool ready;
                if (c.wait is WaitForEndOfFrame) ready = end && c.frame <= frame;
                else if (end || c.frame >= frame) ready = false;
                else if (c.wait is WaitForSeconds) ready = time >= c.until - 1e-6;
                else if (c.wait is AsyncOperation op) ready = op.isDone;
                else if (c.wait is Coroutine inner) ready = inner.done;
                else ready = true;
                if (ready) Step(c);
            }
            endOfFrame = false;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.FixedStep; } }
        public static float unscaledDeltaTime { get { return Engine.FixedStep; } }
        public static float time { get { return (float)Engine.time; } }
        public static double timeAsDouble { get { return Engine.time; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is loaded at the end of the frame.
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}
