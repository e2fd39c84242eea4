// Stand-in for the Unity engine core (namespace UnityEngine): objects, GameObject, components, Transform, MonoBehaviour
// messages and coroutines, Time, Input, Screen, PlayerPrefs, Application, Debug, Camera, WWW, attributes; plus EngineHost.
// Also its value types, Mathf and Random, 2D physics, and the art, sound and light components, which keep their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The engine's own part, driven by play/ and tests (not Unity API).
    /// RegisterScene(name, build): build() creates the scene's objects; Awake/OnEnable of what it adds are deferred until
    ///   it returns, then run for active objects in creation order; Start runs before each object's first Update.
    /// LoadScene(name): load now (SceneManager.LoadScene/LoadSceneAsync called inside a frame load at the frame's end);
    ///   a load destroys every object not marked DontDestroyOnLoad. ActiveScene: the loaded scene's name.
    /// Frame(): one frame of 1/60 s: Starts, fixed steps of 0.02 s (FixedUpdate, Physics2D.Simulate),
    ///   Starts, Update, coroutines, Invoke timers, LateUpdate, WaitForEndOfFrame, destroys, scene loads.
    /// Run(seconds): frames for that long. Reset(): destroy everything (DontDestroyOnLoad too, no messages), clear
    ///   PlayerPrefs and its file, time, timeScale 1, input, pending loads, Output, Errors; registered scenes are kept.
    /// Input for the next Frame(): SetMouse(down, pos) (Fire1 / mouse 0 / one touch; edges found per frame),
    ///   PressKey(KeyCode or name) for one frame.
    /// Pause(bool): OnApplicationPause to every active object's scripts (pausing saves PlayerPrefs). Quit(): OnApplicationQuit
    ///   to all and PlayerPrefs.Save(); QuitRequested is set by Application.Quit.
    /// PlayerPrefs.Load(path) reads a prefs file and makes PlayerPrefs.Save() write there; Prefs lists the saved values.
    /// Output: every Debug.Log / OpenURL line printed; Errors: every exception caught from a script.
    /// </summary>
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;
        public static readonly List<string> Output = new List<string>();
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; } = "";

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static string pendingLoad;
        internal static bool deferring, inFrame, loading;
        static bool quitSent;

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }

        public static string SceneName(int index) => index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null;

        public static void LoadScene(string name) => RequestLoad(name, false);

        internal static void DoLoad(string name, bool additive)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            loading = true;
            try
            {
                FlushDestroys();
                if (!additive)
                {
                    foreach (var g in objects.ToArray())
                        if (!g.destroyed && g.transform.parentT == null && g.sceneName != GameObject.DontDestroyScene)
                            DestroyNow(g, true);
                    objects.RemoveAll(g => g.destroyed);
                }
                ActiveScene = name;
                Time.levelLoad = Time.t;
                deferring = true;
                try { build(); }
                finally { deferring = false; }
                foreach (var g in objects.ToArray())
                    if (!g.destroyed && g.activeInHierarchy) Activate(g);
            }
            finally { loading = false; }
        }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                Time.frames++;
                // Every frame adds exactly 1/60 s times timeScale, whatever real time has passed;
                // Unity measures each frame. With spinTime 3, SpinWheelController's spin therefore
                // ends after about 180 frames.
                Time.dt = FrameTime * Time.timeScale;
                Time.t += Time.dt;
                Input.BeginFrame();
                RunStarts();
                while (Time.ft + Time.fixedDeltaTime <= Time.t + 1e-9)
                {
                    Time.ft += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try
                    {
                        SendAll("FixedUpdate");
                        try { Physics2D.Simulate(Time.fixedDeltaTime); }
                        catch (Exception e) { Report("Physics2D.Simulate", e); }
                    }
                    finally { Time.inFixed = false; }
                }
                RunStarts();
                SendAll("Update");
                RunCoroutines(Wait.Frame);
                RunInvokes();
                SendAll("LateUpdate");
                RunCoroutines(Wait.EndOfFrame);
                FlushDestroys();
                Input.EndFrame();
            }
            finally { inFrame = false; }
            if (QuitRequested && !quitSent) Quit();
            if (pendingLoad != null)
            {
                string s = pendingLoad;
                pendingLoad = null;
                DoLoad(s, false);
            }
            else
            {
                foreach (var op in asyncLoads) if (op.progress < 0.9f) op.progress = 0.9f;
                if (asyncLoads.Count > 0 && asyncLoads[0].allowSceneActivation)
                {
                    var op = asyncLoads[0];
                    asyncLoads.RemoveAt(0);
                    DoLoad(op.scene, op.additive);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) DestroyNow(g, false);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            asyncLoads.Clear();
            pendingLoad = null;
            ActiveScene = "";
            PlayerPrefs.Clear();
            Time.ResetClock();
            Input.Clear();
            Screen.width = 720; Screen.height = 1280;
            Screen.currentResolution = new Resolution { width = 720, height = 1280, refreshRate = 60 };
            QuitRequested = false;
            quitSent = false;
            Output.Clear();
            Errors.Clear();
            deferring = inFrame = loading = false;
        }

        public static void SetMouse(bool down, Vector3 position)
        {
            Input.mouseDown = down;
            Input.mousePos = position;
        }

        public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);
        public static void PressKey(string name) => PressKey(Input.ParseKey(name));

        public static void Pause(bool paused)
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour) Call(c, "OnApplicationPause", paused);
            if (paused) PlayerPrefs.Save();
        }

        public static void Quit()
        {
            quitSent = true;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour) Call(c, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static SortedDictionary<string, object> Prefs => new SortedDictionary<string, object>(PlayerPrefs.values, StringComparer.Ordinal);

        // ---- internals ----

        internal static void Print(string line)
        {
            Output.Add(line);
            Console.WriteLine(line);
        }

        internal static void Report(string where, Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            string s = e.GetType().Name + ": " + e.Message + " (in " + where + ")\n" + e.StackTrace;
            Errors.Add(s);
            Console.WriteLine(s);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methodCache.TryGetValue(key, out var m)) return m;
            m = null;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            methodCache[key] = m;
            return m;
        }

        // Calls a message by name if the component has it; an IEnumerator result is started as a coroutine.
        internal static bool Call(Component c, string name, params object[] args)
        {
            var m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(c, m, args);
            return true;
        }

        internal static object Invoke(Component c, MethodInfo m, object[] args)
        {
            object r = null;
            try { r = m.Invoke(c, args); }
            catch (Exception e) { Report(c.GetType().Name + "." + m.Name, e); return null; }
            // Here any message that returns IEnumerator, even Awake or Update, is started as a
            // coroutine. Unity does this for Start but not for Awake or Update.
            if (r is IEnumerator ie && c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(ie);
            return r;
        }

        internal static void Activate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (c.destroyed || g.destroyed || !g.activeInHierarchy) return;
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (!c.destroyed && g.activeInHierarchy && c.IsEnabled && !c.enableCalled)
                {
                    c.enableCalled = true;
                    Call(c, "OnEnable");
                }
            }
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (c.enableCalled)
                {
                    c.enableCalled = false;
                    Call(c, "OnDisable");
                }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
        }

        // Runs OnEnable/OnDisable (and Awake) for objects whose activeInHierarchy changed.
        internal static void ActiveChanged(List<GameObject> before, GameObject root)
        {
            if (deferring) return;
            foreach (var g in before)
                if (!g.destroyed && !g.activeInHierarchy) Deactivate(g);
            foreach (var g in root.Subtree())
                if (!g.destroyed && g.activeInHierarchy && !before.Contains(g)) Activate(g);
        }

        internal static void AfterAdd(Component c)
        {
            if (deferring || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            Call(c, "Awake");
            if (!c.destroyed && c.gameObject.activeInHierarchy && c.IsEnabled && !c.enableCalled)
            {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var g in objects.ToArray())
                {
                    if (g.destroyed) continue;
                    foreach (var c in g.components.ToArray())
                    {
                        if (c.started || !c.awoken || c.destroyed || !c.IsEnabled || !g.activeInHierarchy) continue;
                        c.started = true;
                        any = true;
                        Call(c, "Start");
                    }
                }
                if (!any) return;
            }
        }

        static void SendAll(string message)
        {
            foreach (var g in objects.ToArray())
            {
                if (g.destroyed) continue;
                foreach (var c in g.components.ToArray())
                {
                    if (!c.started || c.destroyed || !c.IsEnabled || !g.activeInHierarchy) continue;
                    var m = FindMethod(c.GetType(), message, 0);
                    if (m != null) Invoke(c, m, Array.Empty<object>());
                }
            }
        }

        internal enum Wait { Frame, EndOfFrame }

        static void RunCoroutines(Wait phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                switch (co.wait)
                {
                    case Wait.EndOfFrame: ready = phase == Wait.EndOfFrame; break;
                    default:
                        ready = phase == Wait.Frame && Time.frames > co.yieldFrame;
                        if (ready && co.until >= 0) ready = Time.t >= co.until - 1e-7;
                        if (ready && co.waitFor != null) ready = co.waitFor.done;
                        if (ready && co.async != null) ready = co.async.isDone;
                        break;
                }
                if (ready) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Step(Coroutine co)
        {
            co.until = -1; co.waitFor = null; co.async = null; co.wait = Wait.Frame;
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report("coroutine of " + co.owner.GetType().Name, e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                co.yieldFrame = Time.frames;
                switch (y)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case WaitForSeconds w: co.until = Time.t + w.seconds; return;
                    case WaitForEndOfFrame _: co.wait = Wait.EndOfFrame; return;
                    case Coroutine c: co.waitFor = c; return;
                    case AsyncOperation a: co.async = a; return;
                    default: return;
                }
            }
        }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (Time.t < e.at - 1e-7) continue;
                e.cancelled = true;
                var m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Invoke(e.owner, m, Array.Empty<object>());
            }
            invokes.RemoveAll(x => x.cancelled);
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (inFrame || loading) { if (!pendingDestroys.Contains(o)) pendingDestroys.Add(o); }
            else DestroyNow(o, true);
        }

        static void FlushDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                var list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in list) DestroyNow(o, true);
            }
            objects.RemoveAll(g => g.destroyed);
        }

        internal static void DestroyNow(Object o, bool messages)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var sub = g.Subtree();
                if (messages)
                {
                    foreach (var x in sub) if (x.activeInHierarchy) Deactivate(x);
                    foreach (var x in sub)
                        foreach (var c in x.components.ToArray())
                            if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
                }
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
                foreach (var x in sub)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) { c.destroyed = true; Unhook(c); }
                }
                if (!inFrame && !loading) objects.RemoveAll(x => x.destroyed);
            }
            else if (o is Transform)
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                if (messages && c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
                if (messages && c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Unhook(c);
            }
            else o.destroyed = true;
        }

        static void Unhook(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (var co in coroutines) if (co.owner == (object)c) co.done = true;
            foreach (var e in invokes) if (e.owner == (object)c) e.cancelled = true;
        }

        internal static void RequestLoad(string name, bool additive)
        {
            if (inFrame || loading) pendingLoad = name;
            else DoLoad(name, additive);
        }
    }

    internal class InvokeEntry
    {
        public MonoBehaviour owner;
        public string method;
        public double at;
        public bool cancelled;
    }

    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => EngineHost.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.sceneName = GameObject.DontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Find(type).ToArray();

        static IEnumerable<Object> Find(Type type)
        {
            foreach (var g in EngineHost.objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- Instantiate: copies the object, its children and its components' fields; references into the copy are remapped ----

        static Object Clone(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var o = (Object)original.MemberwiseClone();
                o.id = ++nextId;
                o.destroyed = false;
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var copy = CopyTree(src, map, pairs);
            copy.name = src.name + "(Clone)";
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            var t = copy.transform;
            if (src.transform.parentT != null)
            {
                t.position = src.transform.position;
                t.rotation = src.transform.rotation;
                t.localScale = src.transform.lossyScale;
            }
            // While a scene's build is running, the copy's Awake and OnEnable wait and run with
            // the rest of the scene after the build. Unity calls them inside Instantiate itself.
            if (!EngineHost.deferring)
                foreach (var g in copy.Subtree())
                    if (!g.destroyed && g.activeInHierarchy) EngineHost.Activate(g);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.activeSelfFlag = src.activeSelfFlag;
            if (src.transform is RectTransform) g.ReplaceTransform(new RectTransform());
            map[src] = g;
            map[src.transform] = g.transform;
            pairs.Add((src.transform, g.transform));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in src.transform.children)
            {
                var cg = CopyTree(child.gameObject, map, pairs);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static readonly Type[] baseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
        {
            if (a is Behaviour ba) ((Behaviour)b).en = ba.en;
            bool engine = a.GetType().Assembly == typeof(Object).Assembly;
            for (var t = a.GetType(); t != null && Array.IndexOf(baseTypes, t) < 0; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(Transform) && f.Name == "children") continue;
                    if (t == typeof(Transform) && f.Name == "parentT") continue;
                    if (!engine)
                    {
                        bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), true);
                        if (!serialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    }
                    f.SetValue(b, CopyValue(f.GetValue(a), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array arr when arr.Rank == 1:
                    var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                    for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return na;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(CopyValue(x, map));
                    return nl;
                // Any other reference value, such as an instance of a [Serializable] class, is
                // shared between the original and the copy. Unity's Instantiate serializes such
                // fields and gives the copy its own instance.
                default: return v;
            }
        }
    }

    public class GameObject : Object
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal string sceneName;
        Transform tf;

        public GameObject(string name)
        {
            this.name = name;
            tf = new Transform { go = this };
            components.Add(tf);
            sceneName = EngineHost.ActiveScene;
            EngineHost.objects.Add(this);
        }

        public Transform transform => tf;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (tf.parentT == null || tf.parentT.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here; Unity throws
            // MissingReferenceException for it.
            if (activeSelfFlag == value || destroyed) return;
            var before = Subtree().Where(g => g.activeInHierarchy).ToList();
            activeSelfFlag = value;
            EngineHost.ActiveChanged(before, this);
        }

        internal List<GameObject> Subtree()
        {
            var list = new List<GameObject>();
            void Walk(GameObject g) { list.Add(g); foreach (var c in g.tf.children.ToArray()) Walk(c.gameObject); }
            Walk(this);
            return list;
        }

        internal void ReplaceTransform(Transform n)
        {
            var old = tf;
            n.go = this;
            n.lpos = old.lpos; n.lrot = old.lrot; n.lscale = old.lscale; n.eulerHint = old.eulerHint;
            n.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = n;
            n.children.AddRange(old.children);
            foreach (var c in n.children) c.parentT = n;
            components[components.IndexOf(old)] = n;
            old.destroyed = true;
            tf = n;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tf;
            if (type == typeof(RectTransform))
            {
                if (!(tf is RectTransform)) ReplaceTransform(new RectTransform());
                return tf;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            EngineHost.AfterAdd(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            // A destroyed object answers null here; Unity throws MissingReferenceException when
            // GetComponent is called on it.
            if (destroyed) return null;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = tf; t != null; t = t.parentT)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T c) return c;
            return default;
        }

        /// <summary>
        /// This compares the whole string with each active object's name. A path such as "a/b",
        /// which Unity's Find accepts, finds nothing here unless an object has exactly that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in EngineHost.objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy && g.name == name) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, enableCalled;
        internal virtual bool IsEnabled => true;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        internal override bool IsEnabled => en;
        public bool isActiveAndEnabled => en && go != null && go.activeInHierarchy;
        public bool enabled
        {
            get => en;
            set
            {
                if (en == value) return;
                en = value;
                if (go == null || destroyed || EngineHost.deferring) return;
                if (value)
                {
                    if (go.activeInHierarchy && awoken && !enableCalled) { enableCalled = true; EngineHost.Call(this, "OnEnable"); }
                }
                else if (enableCalled) { enableCalled = false; EngineHost.Call(this, "OnDisable"); }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            co.stack.Push(routine);
            EngineHost.coroutines.Add(co);
            EngineHost.Step(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in EngineHost.coroutines) if (co.owner == (object)this) co.done = true;
        }

        public void Invoke(string methodName, float time) =>
            EngineHost.invokes.Add(new InvokeEntry { owner = this, method = methodName, at = Time.t + time });

        public void CancelInvoke(string methodName)
        {
            foreach (var e in EngineHost.invokes) if (e.owner == (object)this && e.method == methodName) e.cancelled = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos;
        internal Quaternion lrot = new Quaternion(0, 0, 0, 1);
        internal Vector3 lscale = new Vector3(1, 1, 1);
        internal Vector3? eulerHint;

        public Vector3 localPosition { get => lpos; set => lpos = value; }
        public Quaternion localRotation { get => lrot; set { lrot = value; eulerHint = null; } }
        public Vector3 localEulerAngles
        {
            get => eulerHint is Vector3 e ? new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)) : lrot.eulerAngles;
            set { eulerHint = value; lrot = Quaternion.Euler(value); }
        }
        public Vector3 localScale { get => lscale; set => lscale = value; }

        public Vector3 position
        {
            get => parentT == null ? lpos : parentT.TransformPoint(lpos);
            set => lpos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lrot : parentT.rotation * lrot;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles
        {
            get => parentT == null ? localEulerAngles : rotation.eulerAngles;
            set { if (parentT == null) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
        }
        public Vector3 lossyScale => parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale);
        public Vector3 right { get => rotation * new Vector3(1, 0, 0); set => rotation = FromTo(new Vector3(1, 0, 0), value); }
        public Vector3 up { get => rotation * new Vector3(0, 1, 0); set => rotation = FromTo(new Vector3(0, 1, 0), value); }

        static Quaternion FromTo(Vector3 from, Vector3 to)
        {
            float a = (float)(Math.Atan2(to.y, to.x) - Math.Atan2(from.y, from.x)) * 57.29578f;
            return Quaternion.Euler(0, 0, a);
        }

        static float Wrap(float a) { a %= 360f; if (a < 0) a += 360f; return a; }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = lpos + lrot * Vector3.Scale(lscale, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var p = parentT == null ? w : parentT.InverseTransformPoint(w);
            p = Quaternion.Inverse(lrot) * (p - lpos);
            return new Vector3(Div(p.x, lscale.x), Div(p.y, lscale.y), Div(p.z, lscale.z));
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public int GetChildCount() => children.Count;
        public Transform GetChild(int index) => children[index];
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == (object)p) return true; return false; }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && p.IsChildOf(this)) return;
            var before = gameObject.Subtree().Where(g => g.activeInHierarchy).ToList();
            SetParentRaw(p, worldPositionStays);
            EngineHost.ActiveChanged(before, gameObject);
        }

        internal void SetParentRaw(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (p == parentT) return;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (!worldPositionStays) return;
            if (p == null) { lpos = wp; lscale = ws; if (!Same(lrot, wr)) localRotation = wr; return; }
            lpos = p.InverseTransformPoint(wp);
            var s = p.lossyScale;
            lscale = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
            var r = Quaternion.Inverse(p.rotation) * wr;
            if (!Same(lrot, r)) localRotation = r;
        }

        static bool Same(Quaternion a, Quaternion b) =>
            Math.Abs(a.x - b.x) < 1e-6f && Math.Abs(a.y - b.y) < 1e-6f && Math.Abs(a.z - b.z) < 1e-6f && Math.Abs(a.w - b.w) < 1e-6f;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    // ---- coroutines ----

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal EngineHost.Wait wait;
        internal int yieldFrame;
        internal double until = -1;
        internal Coroutine waitFor;
        internal AsyncOperation async;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal bool additive;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    // ---- time, input, screen ----

    public static class Time
    {
        internal static double t, ft, levelLoad;
        internal static float dt = EngineHost.FrameTime;
        internal static int frames;
        internal static bool inFixed;
        static float scale = 1f;

        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float smoothDeltaTime => dt;
        public static float time => (float)(inFixed ? ft : t);
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeSinceLevelLoad => (float)(t - levelLoad);
        public static int frameCount => frames;

        internal static void ResetClock()
        {
            t = ft = levelLoad = 0;
            dt = EngineHost.FrameTime;
            frames = 0;
            inFixed = false;
            scale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static bool mouseDown, prevDown, downEdge, upEdge;
        internal static Vector3 mousePos, prevPos;
        internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition => mousePos;
        /// <summary>
        /// Only "Fire1" is known here, and any other button name answers false. Unity throws
        /// ArgumentException for a button not set up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string name) => name == "Fire1" && downEdge;
        public static bool GetButtonUp(string name) => name == "Fire1" && upEdge;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) || (key == KeyCode.Mouse0 && downEdge);
        public static bool GetKeyDown(string name) => GetKeyDown(ParseKey(name));
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];

        internal static KeyCode ParseKey(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.Return;
            }
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            return Enum.TryParse(name, true, out KeyCode k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        internal static void BeginFrame()
        {
            downEdge = mouseDown && !prevDown;
            upEdge = !mouseDown && prevDown;
            keys = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            // A mouse that is held, or was just pressed or released, is also reported as one
            // touch, so touch-reading code sees the same clicks. Unity's touch list comes only
            // from touch input. A release shows as Ended in the frame after the button goes up.
            if (downEdge || upEdge || mouseDown)
            {
                var delta = new Vector2(mousePos.x - prevPos.x, mousePos.y - prevPos.y);
                var phase = downEdge ? TouchPhase.Began : upEdge ? TouchPhase.Ended
                    : (delta.x != 0 || delta.y != 0) ? TouchPhase.Moved : TouchPhase.Stationary;
                touchList = new[] { new Touch { position = new Vector2(mousePos.x, mousePos.y), phase = phase } };
            }
            else touchList = new Touch[0];
        }

        internal static void EndFrame()
        {
            prevDown = mouseDown;
            prevPos = mousePos;
        }

        internal static void Clear()
        {
            mouseDown = prevDown = downEdge = upEdge = false;
            mousePos = prevPos = new Vector3(0, 0, 0);
            pendingKeys = new HashSet<KeyCode>();
            keys = new HashSet<KeyCode>();
            touchList = new Touch[0];
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 720 by 1280 until SetResolution is called; Unity reports the real
        /// window or display size.
        /// </summary>
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution { get; internal set; } = new Resolution { width = 720, height = 1280, refreshRate = 60 };
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size is readable at once here; Unity applies a resolution change only when
            // the current frame finishes.
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    // ---- PlayerPrefs ----

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string path;

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();

        /// <summary>Writes the prefs to the file given to Load (host side; nothing if none).</summary>
        public static void Save()
        {
            // Without a file given to Load, Save keeps nothing beyond memory, so prefs last only
            // for this process. Unity writes them to the platform's storage on its own.
            if (path == null) return;
            var sb = new StringBuilder();
            foreach (var kv in values.OrderBy(k => k.Key, StringComparer.Ordinal))
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }

        /// <summary>Host side: reads the prefs file at path (if it exists) and makes Save() write there.</summary>
        public static void Load(string file)
        {
            path = file;
            values.Clear();
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[1]), val = Unescape(p[2]);
                if (p[0] == "int" && int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) values[key] = i;
                else if (p[0] == "float" && float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) values[key] = f;
                else if (p[0] == "string") values[key] = val;
            }
        }

        internal static void Clear() { values.Clear(); path = null; }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    // ---- Application, Debug ----

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This is always "1.0" here, while Unity returns the version set in Player Settings.
        /// UpdatePopup.Check compares its latest version against it: a latest of "1.1" opens the
        /// popup, since 1 &gt; 0 in the second part. A latest of "1.0.0" does not open it, because
        /// all parts are equal.
        /// </summary>
        public static string version => "1.0";

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        /// <summary>
        /// This only prints the address to Output; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Print("OpenURL: " + url);
        public static void Quit()
        {
            EngineHost.Print("Application.Quit");
            // The player keeps running here. After the current frame, Frame sends
            // OnApplicationQuit and saves prefs once, and later frames can still be run. Unity
            // closes the player instead.
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Print(message?.ToString() ?? "Null");
        public static void LogError(object message) => EngineHost.Print("Error: " + message);
    }

    // ---- Camera ----

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var g in EngineHost.objects.ToArray())
                    if (!g.destroyed && g.activeInHierarchy && g.tag == "MainCamera")
                        foreach (var c in g.components) if (c is Camera cam && !c.destroyed && cam.enabled) return cam;
                return null;
            }
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        /// <summary>
        /// This treats every camera as orthographic and unrotated, offsetting from its position by
        /// orthographicSize and aspect. Unity's conversion uses the camera's projection mode and
        /// rotation.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2f * orthographicSize) + 0.5f, w.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
    }

    // ---- WWW ----

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;
        byte[] data = new byte[0];

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    var r = await http.GetAsync(url);
                    data = await r.Content.ReadAsByteArrayAsync();
                }
                catch (Exception) { data = new byte[0]; }
                done = true;
            });
        }

        public bool isDone => done;
        public int bytesDownloaded => done ? data.Length : 0;
        public string text => done ? Encoding.UTF8.GetString(data) : "";
        public override bool keepWaiting => !done;
        public void Dispose() { }
    }

    // ---- attributes ----

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

// ---- value types, physics 2D, art, sound and lights ----
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public float sqrMagnitude => x * x + y * y;
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            if (m <= maxDelta || m == 0f) return target;
            return current + d / m * maxDelta;
        }
        // Angle in degrees (0..180) between two directions.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float den = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (den < 1e-15f) return 0f;
            return (float)(Math.Acos(Mathf.Clamp(Dot(from, to) / den, -1f, 1f)) * 180.0 / Math.PI);
        }
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        // Unity order: rotate about Z, then X, then Y (degrees).
        public static Quaternion Euler(float ex, float ey, float ez) =>
            AngleAxis(ey, Vector3.up) * AngleAxis(ex, Vector3.right) * AngleAxis(ez, Vector3.forward);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double h = angle * Mathf.Deg2Rad / 2;
            float s = (float)Math.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
        }

        public Vector3 eulerAngles
        {
            get
            {
                // Inverse of Euler above (ZXY), angles in 0..360.
                float sx = 2f * (w * x - y * z);
                float ex = Math.Abs(sx) >= 1f ? Math.Sign(sx) * 90f : (float)(Math.Asin(sx) * Mathf.Rad2Deg);
                float ey = (float)(Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * Mathf.Rad2Deg);
                float ez = (float)(Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * Mathf.Rad2Deg);
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
            set { this = Euler(value); }
        }

        static float Wrap(float a) { a %= 360f; if (a < 0) a += 360f; return a >= 360f ? 0f : a + 0f; }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public override string ToString() => $"({x:F3}, {y:F3}, {z:F3}, {w:F3})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        // Float range includes max, int range excludes max (as Unity).
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        [Obsolete("Use Random.Range")] public static float RandomRange(float min, float max) => Range(min, max);
        [Obsolete("Use Random.Range")] public static int RandomRange(int min, int max) => Range(min, max);
        public static Vector2 insideUnitCircle
        {
            get { while (true) { var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Vector3 insideUnitSphere
        {
            get { while (true) { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
    }

    public struct LayerMask
    {
        // The layers src names, at fixed indices (0..7 are Unity's built-ins).
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Wall" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
    }
}

// ---- 2D physics ----
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public RigidbodyConstraints2D constraints { get; set; }
        Vector2 force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // Degrees about Z, as the object's Z rotation.
        public float rotation
        {
            get => transform.eulerAngles.z;
            set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }

        // Linear part as AddForce; the lever arm spins the body (unit inertia per mass).
        public void AddForceAtPosition(Vector2 f, Vector2 point, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(f, mode);
            Vector2 arm = point - position;
            float torque = arm.x * f.y - arm.y * f.x;
            angularVelocity += torque / mass * Mathf.Rad2Deg * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }


        // One fixed step: gravity, pending force, constraints, then move by velocity.
        internal void Step(float dt)
        {
            // A Kinematic body stands still here even when a velocity is set. In Unity a Kinematic
            // Rigidbody2D still moves by its velocity; only forces and gravity leave it alone.
            if (!simulated || !gameObject.activeInHierarchy || bodyType != RigidbodyType2D.Dynamic) { force = Vector2.zero; return; }
            Vector2 v = velocity + Physics2D.gravity * gravityScale * dt + force / mass * dt;
            force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angularVelocity = 0;
            velocity = v;
            // The body moves straight by its velocity: colliders never stop it and never send
            // collision or trigger messages, unlike Unity's 2D physics.
            position = position + v * dt;
            if (angularVelocity != 0) rotation = rotation + angularVelocity * dt;
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        // Ray in world space; returns hit distance along the unit direction, or -1.
        internal virtual float Cast(Vector2 origin, Vector2 dir) { return -1f; }

        internal Vector2 WorldScale()
        {
            Vector2 s = Vector2.one;
            for (Transform t = transform; t != null; t = t.parent) { s.x *= t.localScale.x; s.y *= t.localScale.y; }
            return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override float Cast(Vector2 origin, Vector2 dir)
        {
            Vector2 s = WorldScale();
            Quaternion rot = Quaternion.Euler(0, 0, transform.eulerAngles.z), inv = Quaternion.Inverse(rot);
            Vector2 center = (Vector2)transform.position + (Vector2)(rot * new Vector3(offset.x * s.x, offset.y * s.y));
            Vector2 o = inv * (Vector3)(origin - center), d = inv * (Vector3)dir;
            float hx = size.x * s.x / 2, hy = size.y * s.y / 2;
            if (Mathf.Abs(o.x) <= hx && Mathf.Abs(o.y) <= hy) return 0f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            if (!Slab(o.x, d.x, hx, ref tmin, ref tmax)) return -1f;
            if (!Slab(o.y, d.y, hy, ref tmin, ref tmax)) return -1f;
            if (tmin < 0 || tmin > tmax) return -1f;
            return tmin;
        }

        static bool Slab(float o, float d, float h, ref float tmin, ref float tmax)
        {
            if (Mathf.Abs(d) < 1e-8f) return Mathf.Abs(o) <= h;
            float t1 = (-h - o) / d, t2 = (h - o) / d;
            if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
            if (t1 > tmin) tmin = t1;
            if (t2 < tmax) tmax = t2;
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Cast(Vector2 origin, Vector2 dir)
        {
            Vector2 s = WorldScale();
            Quaternion rot = Quaternion.Euler(0, 0, transform.eulerAngles.z);
            Vector2 center = (Vector2)transform.position + (Vector2)(rot * new Vector3(offset.x * s.x, offset.y * s.y));
            float r = radius * Mathf.Max(s.x, s.y);
            Vector2 m = origin - center;
            float c = m.sqrMagnitude - r * r;
            if (c <= 0) return 0f;
            float b = Vector2.Dot(m, dir), disc = b * b - c;
            if (b > 0 || disc < 0) return -1f;
            return -b - Mathf.Sqrt(disc);
        }
    }

    // Shape is not tested by Raycast; kept for enabled/isTrigger.
    public class PolygonCollider2D : Collider2D
    {
    }

    // Joints are not simulated; the joint only keeps its enabled flag.
    public class HingeJoint2D : Behaviour
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
    }

    // What the host hands to OnCollisionEnter2D/Exit2D: the other object's collider.
    public class Collision2D
    {
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Collision2D(Collider2D other, Collider2D self = null) { collider = other; otherCollider = self; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Called by the engine loop once per fixed step.
        public static void Simulate(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.Step(dt);
        }

        // Nearest box or circle collider of an active object on the mask; colliders the origin is inside hit at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return best;
            float bestT = distance;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Cast(origin, dir);
                if (t < 0 || t > bestT) continue;
                if (best.collider != null && t == bestT) continue;
                bestT = t;
                best = new RaycastHit2D { collider = c };
            }
            return best;
        }
    }
}

// ---- art, sound, lights ----
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        // Every clip given to PlayOneShot, in order (for runs and tests).
        public List<AudioClip> oneShots = new List<AudioClip>();

        /// <summary>
        /// Once started, a clip stays playing until Stop is called, even without loop. Unity sets
        /// isPlaying back to false when a non-looping clip reaches its end.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        /// <summary>
        /// The delay is ignored and the clip counts as playing at once; Unity starts it only after
        /// the given seconds.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { oneShots.Add(c); }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class Sprite : Object
    {
        public Sprite() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        // Every SetTrigger name in order, and the last one; Play's state name.
        public List<string> triggers = new List<string>();
        public string lastTrigger;
        public string currentState;
        List<string> names = new List<string>();
        List<object> values = new List<object>();

        void Set(string name, object v) { int i = names.IndexOf(name); if (i < 0) { names.Add(name); values.Add(v); } else values[i] = v; }

        public void SetTrigger(string name) { triggers.Add(name); lastTrigger = name; }
        public void SetBool(string name, bool value) => Set(name, value);
        /// <summary>
        /// This only records the name: no state plays or changes afterwards. A state name the
        /// controller lacks is kept as given, whereas Unity warns that the state could not be
        /// found.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { currentState = stateName; }
    }

    public class ParticleSystem : Component
    {
        // A non-looping system counts as playing for `duration` seconds of game time after Play.
        public float duration = 1f;
        public bool loop;
        bool playing;
        float startTime;

        public bool isPlaying => playing && (loop || Time.time - startTime < duration);
        public void Play(bool withChildren = true) { playing = true; startTime = Time.time; }
        public void Stop(bool withChildren = true) { playing = false; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
    }

    public class Canvas : Behaviour
    {
    }

    // The per-graphic alpha that UI CrossFadeAlpha drives (separate from color.a, as in Unity); kept on the Graphic.
    public class CanvasRenderer
    {
        readonly UI.Graphic graphic;
        internal CanvasRenderer(UI.Graphic g) { graphic = g; }
        public float GetAlpha() => graphic.fadeAlpha;
        public void SetAlpha(float a) { graphic.fadeAlpha = a; }
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
    }
}
