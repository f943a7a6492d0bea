// Stand-in for the Unity engine: the player loop, coroutines, scenes, prefabs, cloning and serialized-field placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    // What a scene (or a prefab) holds: an object with a name, a tag, component types, children,
    // the length of the array/List fields of its components (elements are placeholders),
    // and inspector values of other fields (Values: field name -> value, arrays are copied);
    // OnClick: what the scene wires to its Button's onClick, "Component.Method" of a scene object, called when pressed.
    public class SceneObject
    {
        public string Name;
        public string Tag = "Untagged";
        public bool Active = true;
        public Type[] Components;
        public Dictionary<string, int> Arrays = new Dictionary<string, int>();
        public Dictionary<string, object> Values = new Dictionary<string, object>();
        public List<SceneObject> Children = new List<SceneObject>();
        public string OnClick;
        public string Field; // the field (or array element, "ListPlayers[0]") of an enclosing object's script that this object fills, when its name differs
        public Vector3 Scale = Vector3.one; // its local scale (a window that zooms in when opened starts at zero)
        public Vector3 Position; // its local position (a seat where the scene puts it)
        public SceneObject(string name, string tag, params Type[] components) { Name = name; Tag = tag ?? "Untagged"; Components = components ?? Type.EmptyTypes; }
    }

    public static class Time
    {
        public static float time => Engine.now;
        public static float deltaTime => Engine.dt;
        public static int frameCount => Engine.frame;
        /// <summary>
        /// This restarts at zero whenever Engine.Reset restarts the clock; in Unity it only grows
        /// from the moment the player starts.
        /// </summary>
        public static float realtimeSinceStartup => (float)Engine.clock.Elapsed.TotalSeconds;
    }

    // The player loop. Single-threaded: call Frame/Run/RunUntil only from the thread that owns the loop.
    public static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> mbs = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(Object o, float t)> doomed = new List<(Object, float)>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static int hold, frame, depth;
        internal static float now, dt;
        internal static bool endOfFrame; // while a coroutine resumes from WaitForEndOfFrame: the frame is drawn
        static bool inFrame, loading;
        static string pending;
        static readonly List<Type> fillPath = new List<Type>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static string ActiveScene { get; private set; }
        public static IEnumerable<GameObject> Roots => all.Where(g => g.transform.p is null).ToArray();

        // One frame: Start (first time), Update, FixedUpdate, LateUpdate, coroutines, Destroy, then a scene load asked for during the frame.
        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("Engine.Frame called inside a frame");
            inFrame = true;
            try
            {
                frame++; float t = (float)clock.Elapsed.TotalSeconds; dt = t - now; now = t;
                var list = mbs.ToArray();
                foreach (var m in list)
                    if (Ok(m) && !m.started) { m.started = true; if (Call(m, "Start") is IEnumerator e && Ok(m)) m.StartCoroutine(e); }
                // FixedUpdate runs exactly once per frame here, after Update; in Unity it runs on
                // a fixed timestep, zero or more times a frame, before Update.
                foreach (var msg in new[] { "Update", "FixedUpdate", "LateUpdate" })
                    foreach (var m in list) if (Ok(m) && m.started) Call(m, msg);
                foreach (var c in routines.ToArray())
                {
                    if (c.done) continue;
                    if (c.owner.dead || !c.owner.go.activeInHierarchy) c.done = true;
                    else if (Ready(c)) { endOfFrame = c.wait is WaitForEndOfFrame; Step(c); endOfFrame = false; }
                }
                routines.RemoveAll(c => c.done);
                var due = doomed.Where(d => d.t <= now).ToList();
                doomed.RemoveAll(d => d.t <= now);
                foreach (var d in due) Kill(d.o);
                if (pending != null) { var s = pending; pending = null; Load(s); }
            }
            finally { inFrame = false; }
        }

        public static void Run(float seconds)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            do { Frame(); Thread.Sleep(10); } while (clock.Elapsed.TotalSeconds < end);
        }

        public static bool RunUntil(Func<bool> cond, float timeoutSeconds)
        {
            var end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!cond())
            {
                if (clock.Elapsed.TotalSeconds >= end) return false;
                Frame(); Thread.Sleep(10);
            }
            return true;
        }

        // Destroys every object (DontDestroyOnLoad ones too) and clears the engine's state; registrations are kept.
        public static void Reset()
        {
            foreach (var g in Roots) Kill(g);
            all.Clear(); mbs.Clear(); routines.Clear(); doomed.Clear(); methods.Clear(); fillPath.Clear();
            Resources.cache.Clear(); Resources.lists.Clear(); Camera.cam = null;
            pending = null; loading = false; ActiveScene = null; hold = depth = frame = 0; now = dt = 0; clock.Restart();
            Application.runInBackground = false; Input.Reset(); Screen.sleepTimeout = SleepTimeout.SystemSetting; GUIUtility.systemCopyBuffer = ""; Network.address = null;
        }

        static bool Ok(MonoBehaviour m) => !m.dead && m.awoken && m.enabled && m.go.activeInHierarchy;

        internal static object Call(MonoBehaviour m, string name)
        {
            var key = (m.GetType(), name);
            if (!methods.TryGetValue(key, out var mi))
            {
                for (var t = m.GetType(); mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = mi;
            }
            try { return mi?.Invoke(m, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // Coroutines: yield null / WaitForEndOfFrame / anything else = next frame; WaitForSeconds; a nested IEnumerator
        // runs at once inside the same coroutine; a Coroutine or WWW is waited for.
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var top = c.stack.Peek(); bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator ie) { c.stack.Push(ie); continue; }
                c.wait = y; c.frame = frame;
                if (y is WaitForSeconds w) c.until = now + w.s;
                if (y is Coroutine o && o.done) continue;
                return;
            }
        }

        static bool Ready(Coroutine c) => c.wait switch
        {
            WaitForSeconds _ => now >= c.until && frame > c.frame,
            Coroutine o => o.done,
            WWW w => w.isDone,
            _ => frame > c.frame,
        };

        internal static Component Add(GameObject g, Type t, bool fill)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) throw new ArgumentException("AddComponent: not a component type " + t);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = g; g.comps.Add(c);
            if (c is MonoBehaviour m && !g.asset) mbs.Add(m);
            if (fill) Fill(c, null);
            if (hold == 0 && !g.asset && g.activeInHierarchy && c is MonoBehaviour mb) Awaken(mb);
            return c;
        }

        static void Awaken(MonoBehaviour m)
        {
            if (m.awoken || m.dead) return;
            m.awoken = true; Call(m, "Awake");
            if (!m.dead && m.enabled && m.go.activeInHierarchy) Call(m, "OnEnable");
        }

        static void AwakenTree(GameObject g)
        {
            if (g.dead || g.asset || !g.activeInHierarchy) return;
            foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray()) Awaken(m);
            foreach (var k in g.transform.kids.ToArray()) AwakenTree(k.go);
        }

        internal static void ActiveChanged(GameObject g, bool on)
        {
            if (g.asset || hold > 0 || g.dead) return;
            foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray())
            {
                if (on) { if (!m.awoken) Awaken(m); else if (m.enabled) Call(m, "OnEnable"); }
                else
                {
                    if (m.awoken && m.enabled) Call(m, "OnDisable");
                    foreach (var c in routines) if (c.owner == m) c.done = true;
                }
            }
            foreach (var k in g.transform.kids.ToArray()) if (k.go.self) ActiveChanged(k.go, on);
        }

        internal static void Kill(Object o)
        {
            if (o is GameObject g)
            {
                if (g.dead) return;
                bool act = g.activeInHierarchy;
                foreach (var c in g.comps.ToArray()) KillComp(c, act);
                foreach (var k in g.transform.kids.ToArray()) Kill(k.go);
                g.dead = true; g.transform.p?.kids.Remove(g.transform); g.transform.p = null; all.Remove(g);
            }
            else if (o is Component c) { if (!(c is Transform)) { KillComp(c, c.go.activeInHierarchy); c.go.comps.Remove(c); } }
            else o.dead = true;
        }

        static void KillComp(Component c, bool active)
        {
            if (c.dead) return;
            if (c is MonoBehaviour m)
            {
                if (m.awoken) { if (active && m.enabled) Call(m, "OnDisable"); Call(m, "OnDestroy"); }
                mbs.Remove(m);
                foreach (var r in routines) if (r.owner == m) r.done = true;
            }
            c.dead = true;
        }

        internal static Transform NewChild(Transform parent, string name)
        {
            var g = new GameObject(name, parent.go.asset, true);
            g.transform.p = parent; parent.kids.Add(g.transform);
            return g.transform;
        }

        // Serialized fields: null public/[SerializeField] fields of Object types get placeholders (child objects or blank assets).
        static IEnumerable<FieldInfo> Serialized(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))) yield return f;
        }

        static bool Eng(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        static bool IsObj(Type t) => typeof(Object).IsAssignableFrom(t);

        internal static void Fill(Component c, Dictionary<string, int> arrays)
        {
            var t = c.GetType();
            if (Eng(t) || depth >= 3 || fillPath.Contains(t)) return;
            depth++; fillPath.Add(t);
            try
            {
                foreach (var f in Serialized(t)) try
                {
                    var ft = f.FieldType; var v = f.GetValue(c);
                    int n = arrays != null && arrays.TryGetValue(f.Name, out var k) ? k : 0;
                    // In Unity a serialized field left empty stays null at runtime; here it gets a
                    // placeholder child or blank asset instead.
                    if (IsObj(ft)) { if (v == null) f.SetValue(c, Blank(ft, f.Name, c.go)); }
                    else if (ft.IsArray && ft.GetArrayRank() == 1 && IsObj(ft.GetElementType()))
                    {
                        if (v is Array a && (a.Length > 0 || n == 0)) continue;
                        var r = Array.CreateInstance(ft.GetElementType(), n);
                        for (int i = 0; i < n; i++) r.SetValue(Blank(ft.GetElementType(), $"{f.Name}[{i}]", c.go), i);
                        f.SetValue(c, r);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObj(ft.GetGenericArguments()[0]))
                    {
                        var l = (IList)v ?? (IList)Activator.CreateInstance(ft);
                        if (l.Count == 0) for (int i = 0; i < n; i++) l.Add(Blank(ft.GetGenericArguments()[0], $"{f.Name}[{i}]", c.go));
                        f.SetValue(c, l);
                    }
                    // other serialized arrays and lists start empty, as in Unity
                    else if (v == null && (ft.IsArray || ft.IsGenericType) && Ser(ft)) f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                }
                catch (Exception e) { Debug.LogWarning($"placeholder for {t.Name}.{f.Name}: {e.GetBaseException().Message}"); }
            }
            finally { depth--; fillPath.RemoveAt(fillPath.Count - 1); }
        }

        // A placeholder for a field: a child named after it (a declared child of that name, or a declared object below that fills it, is used), or a blank asset.
        static Object Blank(Type t, string name, GameObject owner)
        {
            if (t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract) return null;
                var k = owner.transform.kids.FirstOrDefault(x => x.go.name == name) ?? owner.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.go.field == name)
                    ?? NewChild(owner.transform, name);
                return typeof(Component).IsAssignableFrom(t) ? k.go.GetComponent(t) : k.go;
            }
            return t.IsAbstract ? null : Asset(t, name);
        }

        internal static Object Asset(Type t, string name) { var a = (Object)Activator.CreateInstance(t, true); a.name = name; return a; }

        // Builds a scene or prefab object; placeholders; Awake is held back until the whole tree exists.
        internal static GameObject Build(SceneObject so, Transform parent, bool asset)
        {
            var g = new GameObject(so.Name, asset, true) { tg = so.Tag ?? "Untagged", self = so.Active, field = so.Field };
            if (parent != null) { g.transform.p = parent; parent.kids.Add(g.transform); }
            g.transform.localScale = so.Scale;
            g.transform.localPosition = so.Position;
            var added = (so.Components ?? Type.EmptyTypes).Select(t => Add(g, t, false)).ToList();
            foreach (var k in so.Children) Build(k, g.transform, asset);
            foreach (var c in added) Fill(c, so.Arrays);
            foreach (var c in added)
                foreach (var kv in so.Values) c.GetType().GetField(kv.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(c, kv.Value is Array a ? a.Clone() : kv.Value);
            if (so.OnClick != null) g.GetComponent<UI.Button>().onClick.AddListener(() => Press(so.OnClick));
            return g;
        }

        // A scene's onClick call: the method of the live component named "Type.Method".
        static void Press(string call)
        {
            int dot = call.IndexOf('.');
            // The first live script whose type name matches is called, whatever object it sits on,
            // and no argument is passed; a Unity persistent listener targets one chosen object.
            var m = mbs.FirstOrDefault(x => Ok(x) && x.GetType().Name == call.Substring(0, dot));
            if (m != null) Call(m, call.Substring(dot + 1));
        }

        internal static GameObject BuildAsset(Func<GameObject> make) { hold++; try { return make(); } finally { hold--; } }

        // LoadScene: at once when called outside a frame (host, tests); at the end of the frame when called from a script
        // (or after the current load when called while a scene is loading).
        internal static void LoadScene(string name)
        {
            // An unregistered name throws here; Unity only logs an error and loads nothing.
            if (!SceneManagement.SceneManager.table.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' is not registered");
            // In Unity LoadScene never completes at once: the new scene is there only from the
            // next frame.
            if (inFrame || loading) pending = name; else Load(name);
        }

        static void Load(string name)
        {
            foreach (var g in Roots) if (!g.ddol) Kill(g);
            ActiveScene = name;
            hold++; loading = true;
            try
            {
                List<GameObject> built;
                try { built = SceneManagement.SceneManager.table[name].Select(so => Build(so, null, false)).ToList(); }
                finally { hold--; }
                foreach (var g in built) AwakenTree(g);
                SceneManagement.SceneManager.Loaded(name);
            }
            finally { loading = false; }
            if (!inFrame && pending != null) { var s = pending; pending = null; Load(s); }
        }

        // Instantiate: copies the hierarchy (components, serialized fields; references inside the copy are remapped).
        internal static Object Clone(Object orig, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (orig is null || orig.dead) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = orig as GameObject ?? (orig as Component)?.go;
            if (src is null) return orig.Copy();
            var map = new Dictionary<Object, Object>();
            GameObject dst;
            hold++;
            try
            {
                dst = CloneTree(src, map);
                dst.nm = src.nm + "(Clone)";
                foreach (var kv in map) if (kv.Key is Component s) CopyFields(s, (Component)kv.Value, map);
                if (parent != null) dst.transform.SetParent(parent, worldStays);
                if (at is var (pos, rot)) { dst.transform.position = pos; dst.transform.rotation = rot; }
            }
            finally { hold--; }
            AwakenTree(dst);
            return orig is GameObject ? dst : map[orig];
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.nm, false, s.ph) { tg = s.tg, self = s.self, layer = s.layer };
            map[s] = d; map[s.transform] = d.transform;
            foreach (var c in s.comps.Skip(1)) if (!c.dead) map[c] = Add(d, c.GetType(), false);
            foreach (var k in s.transform.kids) if (!k.go.dead)
                {
                    var kd = CloneTree(k.go, map).transform;
                    kd.p = d.transform; d.transform.kids.Add(kd);
                }
            return d;
        }

        // Engine types copy all their state but events; project types copy their serialized fields (as Unity does).
        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            for (var t = s.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = Eng(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(UnityEventBase).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Ser(f.FieldType))) continue;
                    f.SetValue(d, Map(f.GetValue(s), map));
                }
            }
        }

        /// <summary>
        /// Every value type counts here, and so do nested arrays and lists; Unity copies only
        /// primitives, enums, its own structs and [Serializable] structs, and no collection of
        /// collections.
        /// </summary>
        static bool Ser(Type t) => t.IsValueType || t == typeof(string) || IsObj(t)
            || (t.IsArray && t.GetArrayRank() == 1 && Ser(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Ser(t.GetGenericArguments()[0]))
            || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));

        static object Map(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a && a.Rank == 1)
            {
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Map(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) r.Add(Map(x, map));
                return r;
            }
            // A [Serializable] class value is shared by reference between original and clone, and
            // references inside it are not remapped; Unity's Instantiate gives the clone its own
            // copy.
            return v;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, SceneObject> prefabs = new Dictionary<string, SceneObject>();
        internal static readonly Dictionary<string, string[]> names = new Dictionary<string, string[]>();
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Array> lists = new Dictionary<string, Array>();

        public static void Register(string path, SceneObject root) => prefabs[path] = root;
        // The names of the sprites a sheet (LoadAll path) holds.
        public static void RegisterNames(string path, params string[] spriteNames) { names[path] = spriteNames; lists.Remove(path + "|Sprite"); }

        public static Object Load(string path) => Load(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        // Registered prefab -> its template; other GameObject/Component loads -> a placeholder template; art -> a blank asset.
        public static Object Load(string path, Type t)
        {
            var last = path.Substring(path.LastIndexOf('/') + 1);
            if (t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (!cache.TryGetValue(path, out var o) || o.dead)
                    cache[path] = o = Engine.BuildAsset(() => prefabs.TryGetValue(path, out var so) ? Engine.Build(so, null, true) : new GameObject(last, true, true));
                return typeof(Component).IsAssignableFrom(t) ? ((GameObject)o).GetComponent(t) : o;
            }
            var key = path + "|" + t.Name;
            if (!cache.TryGetValue(key, out var a)) cache[key] = a = Engine.Asset(t, last);
            return a;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var key = path + "|" + typeof(T).Name;
            if (!names.TryGetValue(path, out var n)) return new T[0];
            if (!lists.TryGetValue(key, out var r)) lists[key] = r = n.Select(x => (T)Engine.Asset(typeof(T), x)).ToArray();
            return (T[])r.Clone();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, SceneObject[]> table = new Dictionary<string, SceneObject[]>();
        public static void Register(string sceneName, params SceneObject[] roots) => table[sceneName] = roots;
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded; // after the scene's Awake, before its Start
        internal static void Loaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
    }
}
