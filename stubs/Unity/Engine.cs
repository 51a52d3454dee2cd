// Stand-in for the Unity engine (UnityEngine): the player loop, lifecycle messages, coroutines,
// Instantiate and Destroy, scene loading, time, input, the camera and the log.
// Not Unity: the start (example/) drives it, one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>The stand-in's player loop. Engine members are the stand-in's own; scripts never call them.</summary>
    public static class Engine {
        /// <summary>
        /// Each Step adds this fixed amount to the clock, so Time.deltaTime is always frameTime,
        /// unlike Unity, where it is the measured length of the last frame.
        /// </summary>
        public static float frameTime = 0.05f;
        /// <summary>Raised by Reset so that the other stand-ins drop their singletons.</summary>
        public static event Action resetting;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool loading, inFrame;
        static readonly List<Object> pendingDestroy = new List<Object>();
        static (Action build, Action loaded)? pendingLoad;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> SceneRoots => roots.ToList();

        /// <summary>Forgets the whole scene, clock and input, as a new start of the program.</summary>
        public static void Reset() {
            roots.Clear();
            pendingDestroy.Clear();
            pendingLoad = null;
            loading = inFrame = false;
            Time.Reset();
            Input.Reset();
            WebCamTexture.devices = new[] { new WebCamDevice("Stand-in camera") };
            Networking.NetworkServer.Reset();
            Networking.NetworkManager.singleton = null;
            EventSystems.EventSystem.current = null;
            resetting?.Invoke();
        }

        /// <summary>Takes an object out of the scene: it becomes a prefab, never started, found only through references.</summary>
        public static void MakePrefab(GameObject go) {
            bool was = go.activeInHierarchy;
            go.transform.SetParent(null, false);
            roots.Remove(go);
            go.isPrefab = true;
            if (was) ActivationChanged(go, false);
        }

        /// <summary>Unloads the scene and builds the next, as a scene file would: Awake and OnEnable once all is built.
        /// Inside a frame the load waits for the frame's end, as Unity's does.</summary>
        public static void LoadScene(Action build, Action loaded = null) {
            if (inFrame) { pendingLoad = (build, loaded); return; }
            foreach (GameObject root in roots.ToList()) DestroyNow(root);
            loading = true;
            try { build(); } finally { loading = false; }
            foreach (GameObject root in roots.ToList()) if (root.activeInHierarchy) ActivationChanged(root, true);
            Safe(loaded);
        }

        /// <summary>Runs one frame: SyncVar hooks, Start, the user's input, Update, coroutines, then the frame's destroys.</summary>
        public static void Step(Action input = null) {
            inFrame = true;
            Time.Advance(frameTime);
            Networking.NetworkBehaviour.CheckSyncVars(ActiveObjects());
            // A script made by another's Start starts in the same frame, before any input or Update.
            for (List<MonoBehaviour> fresh; (fresh = Behaviours().Where(mb => mb.live && !mb.started).ToList()).Count > 0;) {
                foreach (MonoBehaviour mb in fresh) if (mb.live && !mb.started) { mb.started = true; Send(mb, "Start"); }
            }
            Safe(input);
            // This loop sends Start and Update only; LateUpdate and FixedUpdate are never called
            // here, while Unity calls them every frame.
            foreach (MonoBehaviour mb in Behaviours()) if (mb.live && mb.started) Send(mb, "Update");
            foreach (MonoBehaviour mb in Behaviours()) {
                foreach (Coroutine co in mb.coroutines.ToList()) {
                    if (mb.coroutines.Contains(co) && co.Due()) Advance(co);
                }
            }
            while (pendingDestroy.Count > 0) {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            inFrame = false;
            Input.EndFrame();
            if (pendingLoad is var (build, loaded)) { pendingLoad = null; LoadScene(build, loaded); }
        }

        /// <summary>Runs an action as Unity runs script code: an exception is logged and the frame goes on.</summary>
        public static void Safe(Action action) {
            try { action?.Invoke(); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            catch (Exception e) { Debug.LogError(e); }
        }

        internal static IEnumerable<GameObject> Tree(GameObject go) {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }
        internal static IEnumerable<GameObject> ActiveObjects() {
            return roots.ToList().SelectMany(Tree).Where(g => g.activeInHierarchy);
        }
        static List<MonoBehaviour> Behaviours() {
            return ActiveObjects().SelectMany(g => g.Live.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>A scene object by name or by a path "Parent/Child", the first in scene order.</summary>
        public static GameObject Find(string path, bool includeInactive) {
            return roots.ToList().SelectMany(Tree).FirstOrDefault(g => (includeInactive || g.activeInHierarchy) && PathMatches(g, path));
        }

        static bool PathMatches(GameObject go, string path) {
            string[] parts = path.Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent) {
                if (t == null || t.gameObject.name != parts[i]) return false;
            }
            return true;
        }

        // ---- lifecycle messages ----
        static void Send(MonoBehaviour mb, string message) {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m)) {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = m;
            }
            // A Start written as an IEnumerator is invoked but the returned iterator is dropped,
            // so its body never runs; Unity runs such a Start as a coroutine.
            if (m != null) Safe(() => m.Invoke(mb, null));
        }

        internal static void Awaken(MonoBehaviour mb) {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.live && mb.gameObject.activeInHierarchy) { mb.live = true; Send(mb, "OnEnable"); }
        }

        internal static void EnabledChanged(MonoBehaviour mb) {
            if (loading || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Awaken(mb);
            else if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive) {
            if (loading) return;
            foreach (GameObject g in Tree(go).ToList()) {
                foreach (MonoBehaviour mb in g.Live.OfType<MonoBehaviour>().ToList()) {
                    if (nowActive && g.activeInHierarchy) Awaken(mb);
                    else if (!nowActive) Deactivate(mb);
                }
            }
        }

        /// <summary>Its object leaves the scene or is deactivated: the coroutines stop, then OnDisable.</summary>
        static void Deactivate(MonoBehaviour mb) {
            mb.coroutines.Clear();
            if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
        }

        // ---- coroutines ----
        internal static void Advance(Coroutine co) {
            bool more = false;
            Safe(() => more = co.routine.MoveNext());
            if (!more || co.owner.destroyed) { co.owner.coroutines.Remove(co); return; }
            object current = co.routine.Current;
            co.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds
                        : current is WaitForSecondsRealtime r ? Time.time + r.seconds
                        : Time.time + frameTime / 2;
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object obj) {
            if (obj is null || obj.destroyed || pendingDestroy.Contains(obj)) return;
            // Outside Step an object goes at once, as with DestroyImmediate; Unity's Destroy
            // always waits until after the current Update loop.
            if (inFrame) pendingDestroy.Add(obj); else DestroyNow(obj);
        }

        static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            if (obj is GameObject go) {
                List<GameObject> tree = Tree(go).ToList();
                foreach (GameObject g in tree) foreach (MonoBehaviour mb in g.Live.OfType<MonoBehaviour>().ToList()) Deactivate(mb);
                foreach (GameObject g in tree) foreach (MonoBehaviour mb in g.Live.OfType<MonoBehaviour>().ToList()) {
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform); else roots.Remove(go);
                foreach (GameObject g in tree) { foreach (Component c in g.components) c.destroyed = true; g.destroyed = true; }
            } else if (obj is Component c) {
                if (c is MonoBehaviour mb) {
                    Deactivate(mb);
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            } else obj.destroyed = true;
        }

        // ---- Instantiate and the serializer ----
        internal static T Clone<T>(T original, Transform parent) where T : Object {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            else roots.Add(copy);
            if (!loading && copy.activeInHierarchy) ActivationChanged(copy, true);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            var t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var copy = new GameObject(source.name, t) { tag = source.tag, active = source.active };
            map[source] = copy;
            map[source.transform] = t;
            foreach (Component c in source.Live) {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children) {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(t, false);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type) {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) yield return f;
                }
            }
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, MapValue(f.GetValue(from), map));
        }

        static object MapValue(object value, Dictionary<Object, Object> map) {
            switch (value) {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Events.UnityEventBase e: return e.CloneFor(o => MapValue(o, map));
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(MapValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(MapValue(item, map));
                    return newList;
                // Any other reference, such as a plain class instance or a Dictionary, is shared
                // with the original; Unity's Instantiate copies [Serializable] class instances and
                // does not carry over types its serializer cannot handle.
                default: return value;
            }
        }

        /// <summary>As Unity's serializer: a public or serialized list, array or string left null is made empty.</summary>
        internal static void FillSerializedDefaults(Component c) {
            foreach (FieldInfo f in SerializedFields(c.GetType())) {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
            }
        }
    }

    public class Coroutine {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal double resumeAt;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
        internal bool Due() { return Time.time >= resumeAt - 1e-4; }
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public static class Time {
        static double clock;
        public static float time => (float)clock;
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Reads the simulated clock, the same as Time.time, unlike Unity, where it is real elapsed
        /// time since startup.
        /// </summary>
        public static float realtimeSinceStartup => (float)clock;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { clock += dt; deltaTime = dt; frameCount++; }
        internal static void Reset() { clock = 0; deltaTime = 0; frameCount = 0; }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public struct Touch {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>Input as the start sets it from typed commands.</summary>
    public static class Input {
        static bool button0;
        static float scroll;
        static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touches.Length;
        public static bool GetMouseButton(int button) { return button == 0 && button0; }
        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>
        /// Only the scroll wheel axis exists; every other axis name reads 0, whereas Unity reads
        /// the axes set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }

        public static void SetMouseButton(bool down) { button0 = down; }
        public static void SetScroll(float amount) { scroll = amount; }
        /// <summary>Puts the fingers at these positions; each moved finger's delta is the move since the last call.</summary>
        public static void SetTouches(params Vector2[] positions) {
            var next = new Touch[positions.Length];
            for (int i = 0; i < positions.Length; i++) {
                next[i].position = positions[i];
                next[i].deltaPosition = i < touches.Length ? positions[i] - touches[i].position : Vector2.zero;
            }
            touches = next;
        }
        internal static void EndFrame() {
            scroll = 0;
            for (int i = 0; i < touches.Length; i++) touches[i].deltaPosition = Vector2.zero;
        }
        internal static void Reset() { button0 = false; scroll = 0; touches = new Touch[0]; mousePosition = Vector3.zero; }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 800 by 600 here, unlike Unity, where these are properties that follow the
        /// actual window size.
        /// </summary>
        public const int width = 800, height = 600;
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera") is GameObject g
            ? g.GetComponents<Camera>().FirstOrDefault(c => c.enabled) : null;

        Vector3 ViewDirection(Vector3 screen) {
            float t = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            return new Vector3((2f * screen.x / Screen.width - 1f) * t * aspect, (2f * screen.y / Screen.height - 1f) * t, 1f);
        }
        public Ray ScreenPointToRay(Vector3 position) {
            return new Ray(transform.position, transform.rotation * ViewDirection(position));
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return transform.position + transform.rotation * (ViewDirection(position) * position.z);
        }
    }

    public struct WebCamDevice {
        public string name { get; }
        public WebCamDevice(string name) { this.name = name; }
    }

    public class WebCamTexture {
        /// <summary>The stand-in camera device; a test may take it away.</summary>
        public static WebCamDevice[] devices { get; set; } = { new WebCamDevice("Stand-in camera") };
    }
}
