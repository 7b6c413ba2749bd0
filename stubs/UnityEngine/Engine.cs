// Stand-in for the Unity engine's player loop: the host side (the example program and the tests) calls
// Engine to reset the world, register scene builders, feed input and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal sealed class InvokeEntry {
            public readonly string Method; public float At; public readonly float Repeat;
            public InvokeEntry(string method, float at, float repeat) { Method = method; At = at; Repeat = repeat; }
        }

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float at)> _destroys = new List<(Object, float)>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        internal static int FrameCount;
        internal static bool InEndOfFrame;
        internal static AsyncOperation PendingLoad;

        /// <summary>Every line the engine logged (Debug.Log and the stand-ins' records).</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>When true, log lines are also written to the console.</summary>
        public static bool EchoLog;

        /// <summary>Fresh world: no objects, time at zero, prefs read from the given data folder.</summary>
        public static void Reset(string persistentDataPath) {
            // Objects of the old world count as destroyed (Unity's null) without running their callbacks.
            foreach (var go in _objects) { go._destroyed = true; foreach (var c in go.Components) c._destroyed = true; }
            _objects.Clear(); _behaviours.Clear(); _destroys.Clear(); _scenes.Clear();
            PendingLoad = null; FrameCount = 0; InEndOfFrame = false; Log.Clear();
            Directory.CreateDirectory(persistentDataPath);
            Application.Reset(persistentDataPath);
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Load();
            ResetStatics?.Invoke();
        }

        /// <summary>Hooks the other stand-ins use to clear their own state on Reset.</summary>
        public static event Action ResetStatics;

        /// <summary>What a scene holds: the builder makes its objects when the scene is loaded.</summary>
        public static void RegisterScene(string name, Action builder) { _scenes[name] = builder; }

        /// <summary>Loads a scene at once (the first scene of the program).</summary>
        public static void LoadFirstScene(string name) { DoLoad(name); }

        /// <summary>Input for the next frames: the mouse at a screen position, held or not.</summary>
        public static void SetMouse(Vector3 position, bool held) { Input.SetMouse(position, held); }
        /// <summary>The touches the next frames report (none when empty).</summary>
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
        /// <summary>A key pressed down in the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.PressKey(key); }
        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }

        /// <summary>
        /// Turns a GameObject built while inactive into a prefab: an asset outside the scene that
        /// Instantiate copies (the copy gets Awake and OnEnable).
        /// </summary>
        public static GameObject AsPrefab(GameObject root) {
            Unprefab(root);
            root._activeSelf = true;
            return root;
        }
        private static void Unprefab(GameObject go) {
            _objects.Remove(go);
            go._awoken = false;
            foreach (Transform c in go.transform) Unprefab(c.gameObject);
        }

        /// <summary>Runs one frame with the given deltaTime (unscaled seconds).</summary>
        public static void Frame(float deltaTime = 1f / 60f) {
            FrameCount++;
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (var b in Snapshot()) {
                if (b._started || !b._enabledCalled || !Alive(b)) continue;
                b._started = true;
                var r = Invoke(b, "Start", null, out _);
                if (r is IEnumerator e && Alive(b)) b.StartCoroutine(e, "Start");
            }
            foreach (var b in Snapshot()) if (b._started && b._enabledCalled && Alive(b)) CallMessage(b, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (var b in Snapshot()) if (b._started && b._enabledCalled && Alive(b)) CallMessage(b, "LateUpdate");
            InEndOfFrame = true;
            RunCoroutines();
            InEndOfFrame = false;
            RunDestroys();
            if (PendingLoad != null) PendingLoad.Tick();
        }

        /// <summary>Runs frames until the given simulated seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f) {
            int n = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < n; i++) Frame(deltaTime);
        }

        private static bool Alive(MonoBehaviour b) { return !b._destroyed && b.gameObject.activeInHierarchy; }
        private static List<MonoBehaviour> Snapshot() { _behaviours.RemoveAll(b => b._destroyed); return _behaviours.ToList(); }

        private static void RunInvokes() {
            foreach (var b in Snapshot()) {
                foreach (var i in b.Invokes.ToList()) {
                    if (i.At > Time.time + 1e-6f || !b.Invokes.Contains(i)) continue;
                    if (i.Repeat < 0) b.Invokes.Remove(i); else i.At += Math.Max(i.Repeat, 1e-4f);
                    if (Alive(b)) CallMessage(b, i.Method);
                }
            }
        }

        private static void RunCoroutines() {
            foreach (var b in Snapshot()) {
                foreach (var c in b.Coroutines.ToList()) {
                    if (c.Done || !c.Ready()) continue;
                    c.Step();
                }
                b.Coroutines.RemoveAll(c => c.Done);
            }
        }

        private static void RunDestroys() {
            var due = _destroys.Where(d => d.at <= Time.time + 1e-6f).ToList();
            foreach (var d in due) { _destroys.Remove(d); if (!Object.IsNull(d.obj)) d.obj.DestroyNow(); }
        }

        internal static void ScheduleDestroy(Object obj, float t) {
            if (obj is GameObject || obj is Component) _destroys.Add((obj, Time.time + t));
            else obj.DestroyNow();
        }

        internal static void Register(GameObject go) {
            _objects.Add(go);
            foreach (Transform c in go.transform) Register(c.gameObject);
        }
        internal static void Unregister(GameObject go) { _objects.Remove(go); }
        internal static void Track(MonoBehaviour b) { if (!_behaviours.Contains(b)) _behaviours.Add(b); }
        internal static IEnumerable<GameObject> AllGameObjects() { return _objects.Where(o => !o._destroyed).ToList(); }

        // --- scenes ---------------------------------------------------------------------------
        internal static void DoLoad(string name) {
            foreach (var go in _objects.Where(o => o.transform.parent == null && !o._dontDestroy && !o._destroyed).ToList())
                go.DestroyNow();
            _destroys.Clear();
            Application.loadedLevelName = name;
            Time.LevelLoaded();
            if (_scenes.TryGetValue(name, out var builder)) builder();
            else Debug.Log("Scene '" + name + "' has no builder: it loads empty.");
            Debug.Log("Loaded scene " + name);
        }

        // --- messages -------------------------------------------------------------------------
        private static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static MethodInfo[] Find(Type t, string name) {
            if (_methods.TryGetValue((t, name), out var m)) return m;
            var list = new List<MethodInfo>();
            for (var ty = t; ty != null && ty != typeof(MonoBehaviour) && ty != typeof(object); ty = ty.BaseType)
                list.AddRange(ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract));
            return _methods[(t, name)] = list.ToArray();
        }

        /// <summary>Calls a message method by name (private or inherited; the most derived one).</summary>
        internal static object Invoke(object target, string name, object value, out bool found) {
            found = false;
            var candidates = Find(target.GetType(), name);
            MethodInfo pick = null;
            foreach (var mi in candidates) {
                var ps = mi.GetParameters();
                if (value == null && ps.Length == 0) { pick = mi; break; }
                if (value != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) { pick = mi; break; }
                if (value == null && ps.Length == 1 && !ps[0].ParameterType.IsValueType) { pick = pick ?? mi; }
            }
            if (pick == null && value != null) pick = candidates.FirstOrDefault(mi => mi.GetParameters().Length == 0);
            if (pick == null) return null;
            found = true;
            try {
                return pick.Invoke(target, pick.GetParameters().Length == 0 ? null : new[] { value });
            } catch (TargetInvocationException e) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
        internal static bool CallMessage(object target, string name, object value = null) {
            Invoke(target, name, value, out bool found);
            return found;
        }

        internal static void Write(string line) {
            Log.Add(line);
            if (EchoLog) Console.WriteLine(line);
        }
    }
}
