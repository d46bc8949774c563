// Stand-in for the Unity player loop: scenes, Awake/OnEnable/Start/Update/LateUpdate/OnGUI/
// OnDestroy, coroutines, Invoke and deferred Destroy on a simulated clock of 1/30 s a frame.
// Engine is the part the host drives; Application, Time, Input, GUI, Screen and Debug are the
// engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool building;
        static string pendingLevel;
        static AsyncOperation pendingAsync;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysQueued = new HashSet<KeyCode>();
        static readonly List<string> guiClicks = new List<string>();

        /// <summary>Builders for the scenes that Application.LoadLevel can load, by name.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static string loadedLevelName { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static NetworkReachability Network = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every Debug line, as it is written to standard output.</summary>
        public static event Action<string> Logged;

        internal static void Log(string line)
        {
            Console.WriteLine(line);
            if (Logged != null) Logged(line);
        }

        internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToList(); }

        /// <summary>Every live component of type T in the loaded scenes.</summary>
        public static IEnumerable<T> Components<T>() where T : Component
        {
            return SceneObjects().SelectMany(g => g.GetComponents<T>()).Where(c => c != null).ToList();
        }

        internal static void Register(GameObject go)
        {
            if (!scene.Contains(go)) scene.Add(go);
            foreach (Transform child in go.transform) Register(child.gameObject);
            foreach (var b in go.components.OfType<MonoBehaviour>()) behaviours.Add(b);
            if (!building && go.activeInHierarchy) Activated(go);
        }

        /// <summary>Takes a built hierarchy out of the scene: an asset to Instantiate from.</summary>
        public static GameObject Prefab(GameObject root)
        {
            root.asset = true;
            scene.Remove(root);
            behaviours.RemoveAll(b => b.gameObject == root);
            foreach (Transform child in root.transform) Prefab(child.gameObject);
            return root;
        }

        internal static void Added(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || c.gameObject.asset || !scene.Contains(c.gameObject)) return;
            behaviours.Add(b);
            if (!building && c.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Activated(GameObject go)
        {
            if (building || go.asset) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Enable(b);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Activated(child.gameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            // Coroutines stop here as in Unity, but no OnDisable is sent, whereas Unity calls
            // OnDisable on each enabled behaviour when its object is deactivated.
            foreach (var b in go.components.OfType<MonoBehaviour>()) { b.StopAllCoroutines(); b.state.onEnabled = false; }
            foreach (Transform child in go.transform) Deactivated(child.gameObject);
        }

        /// <summary>Awake on the first activation, then OnEnable once for each activation.</summary>
        static void Enable(MonoBehaviour b)
        {
            Awake(b);
            if (b.state.onEnabled || b.destroyed || !b.enabled) return;
            b.state.onEnabled = true;
            Call(b, "OnEnable", null);
        }

        static void Awake(MonoBehaviour b)
        {
            if (b.state.awoken || b.destroyed) return;
            b.state.awoken = true;
            Call(b, "Awake", null);
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.state.awoken && b.gameObject.activeInHierarchy; }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; m == null && t != null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[key] = m;
        }

        internal static void Call(MonoBehaviour b, string name, object value)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
                args = new[] { value is IConvertible && value.GetType() != ps[0].ParameterType ? Convert.ChangeType(value, ps[0].ParameterType) : value };
            object result;
            try { result = m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, method);
            owner.state.coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void QueueDestroy(Object obj, float delay) { destroys.Add(new KeyValuePair<Object, float>(obj, time + delay)); }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = (Component)obj;
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Ended(c);
                return;
            }
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            go.destroyed = true;
            foreach (var c in go.components) { c.destroyed = true; Ended(c); }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            scene.Remove(go);
        }

        static void Ended(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null) return;
            behaviours.Remove(b);
            b.state.coroutines.Clear();
            b.state.invokes.Clear();
            // Only OnDestroy is sent; Unity first sends OnDisable to an enabled behaviour that is
            // being destroyed.
            if (b.state.awoken) Call(b, "OnDestroy", null);
        }

        /// <summary>Unloads the scene (all but DontDestroyOnLoad objects) and builds the named one.</summary>
        public static void LoadLevel(string name)
        {
            Action builder;
            if (!Scenes.TryGetValue(name, out builder))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in scene.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
            building = true;
            try { builder(); }
            finally { building = false; }
            loadedLevelName = name;
            foreach (var b in behaviours.ToList())
                if (b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void RequestLoad(string name) { pendingLevel = name; }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            pendingAsync = new AsyncOperation { level = name };
            return pendingAsync;
        }

        public static void PressKey(KeyCode key) { keysQueued.Add(key); }
        public static void PressGuiButton(string caption) { guiClicks.Add(caption); }

        internal static bool ConsumeGui(string caption) { return guiClicks.Remove(caption); }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            // No FixedUpdate, physics or rendering step runs, and time always advances by
            // FrameTime, unlike Unity's player loop, which uses measured frame time.
            frameCount++;
            time += FrameTime;
            keysDown.Clear();
            keysDown.UnionWith(keysQueued);
            keysQueued.Clear();
            foreach (var b in behaviours.ToList())
                if (Live(b) && !b.state.started)
                {
                    b.state.started = true;
                    Call(b, "Start", null);
                }
            Each("Update");
            foreach (var b in behaviours.ToList())
                foreach (var i in b.state.invokes.ToList())
                    if (Live(b) && i.at <= time + 1e-4f)
                    {
                        if (i.rate < 0) b.state.invokes.Remove(i); else i.at += i.rate;
                        Call(b, i.method, null);
                    }
            foreach (var b in behaviours.ToList())
                foreach (var c in b.state.coroutines.ToList())
                    if (!b.destroyed && c.Ready) c.Step();
            Each("LateUpdate");
            // OnGUI runs once a frame here; Unity calls it for layout, repaint and each input
            // event, so it may run several times a frame.
            Each("OnGUI");
            guiClicks.Clear();
            foreach (var d in destroys.Where(d => d.Value <= time + 1e-4f).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
            if (pendingAsync != null)
            {
                // Progress rises by a fixed 0.3 a frame whatever the scene, so it reaches 0.9 on
                // the third frame and the level then loads at the end of that frame; Unity's
                // progress follows the actual loading.
                pendingAsync.progress = Math.Min(0.9f, pendingAsync.progress + 0.3f);
                if (pendingAsync.progress >= 0.9f) pendingLevel = pendingAsync.level;
            }
            if (pendingLevel != null)
            {
                var level = pendingLevel;
                var async = pendingAsync;
                pendingLevel = null;
                pendingAsync = null;
                LoadLevel(level);
                if (async != null) { async.progress = 1f; async.isDone = true; }
            }
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToList())
                if (Live(b) && b.state.started) Call(b, message, null);
        }

        /// <summary>Destroys every object, kept ones too, and clears input: a fresh player.</summary>
        public static void Reset()
        {
            foreach (var go in scene.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            scene.Clear();
            behaviours.Clear();
            destroys.Clear();
            keysQueued.Clear();
            guiClicks.Clear();
            lock (requests) requests.Clear();
            pendingLevel = null;
            pendingAsync = null;
            loadedLevelName = null;
            QuitRequested = false;
            Network = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        internal class Invocation
        {
            public readonly string method;
            public float at;
            public readonly float rate;
            public Invocation(string method, float at, float rate) { this.method = method; this.at = at; this.rate = rate; }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string method;
        object waitingOn;
        float resumeAt;
        int resumeFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner;
            this.method = method;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.state.coroutines.Remove(this);
        }

        internal bool Ready
        {
            get
            {
                if (done) return false;
                if (waitingOn is WaitForSeconds) return Engine.time + 1e-4f >= resumeAt;
                if (waitingOn is Coroutine) return ((Coroutine)waitingOn).done;
                if (waitingOn is AsyncOperation) return ((AsyncOperation)waitingOn).isDone;
                if (waitingOn is WWW) return ((WWW)waitingOn).isDone;
                return Engine.frameCount >= resumeFrame;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator) { stack.Push((IEnumerator)current); continue; }
                waitingOn = current;
                resumeFrame = Engine.frameCount + 1;
                if (current is WaitForSeconds) resumeAt = Engine.time + ((WaitForSeconds)current).seconds;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string level;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Stored but never read: a frame stays FrameTime long, unlike Unity, which paces frames by
        /// this value.
        /// </summary>
        public static int targetFrameRate;
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always LinuxPlayer; Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string loadedLevelName { get { return Engine.loadedLevelName; } }
        public static NetworkReachability internetReachability { get { return Engine.Network; } }
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoadAsync(name); }
        /// <summary>
        /// Only sets a flag for the host to read; Unity closes the running player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Time
    {
        public static float time { get { return Engine.time; } }
        /// <summary>
        /// Always FrameTime; Unity reports the measured, time-scaled interval since the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime; } }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
    }

    public static class GUI
    {
        /// <summary>
        /// The rect is ignored: each caption queued with PressGuiButton is taken by one Button call
        /// that frame; Unity tests the pointer against the rect.
        /// </summary>
        public static bool Button(Rect position, string text) { return Engine.ConsumeGui(text); }
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        public static int width = 720, height = 1280;
        public static bool fullScreen;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        public static void LogException(Exception e) { Engine.Log("Exception: " + e); }
    }
}
