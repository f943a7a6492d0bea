// Stand-in for the Unity engine: Object, GameObject, Component, Transform, RectTransform, RectTransformUtility, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool dead;
        [NonSerialized] internal string nm = "";
        public virtual string name { get => nm; set => nm = value; }
        public override string ToString() => $"{name} ({GetType().Name})";
        internal Object Copy() => (Object)MemberwiseClone();
        /// <summary>
        /// Unity gives each live object its own instance ID, but this stub returns the runtime
        /// identity hash, which two objects can share.
        /// </summary>
        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        static bool Gone(Object o) => o is null || o.dead;
        // Unity's "fake null": a destroyed object equals null.
        public static implicit operator bool(Object o) => !Gone(o);
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Equals here is plain reference equality, so a destroyed object's Equals(null) is false,
        /// while Unity's Equals applies the same fake-null rule as ==.
        /// </summary>
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o) => Destroy(o, 0);
        public static void Destroy(Object o, float t) { if (!Gone(o)) Engine.doomed.Add((o, Time.time + t)); }
        public static void DestroyImmediate(Object o) { if (!Gone(o)) Engine.Kill(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.go;
            if (g != null) g.transform.root.go.ddol = true;
        }
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool worldStays) => Engine.Clone(original, parent, worldStays, null);
        public static Object Instantiate(Object original, Vector3 pos, Quaternion rot) => Engine.Clone(original, null, true, (pos, rot));
        public static Object Instantiate(Object original, Vector3 pos, Quaternion rot, Transform parent) => Engine.Clone(original, parent, true, (pos, rot));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldStays) where T : Object => (T)Instantiate((Object)original, parent, worldStays);
        public static T Instantiate<T>(T original, Vector3 pos, Quaternion rot) where T : Object => (T)Instantiate((Object)original, pos, rot);
        public static T Instantiate<T>(T original, Vector3 pos, Quaternion rot, Transform parent) where T : Object => (T)Instantiate((Object)original, pos, rot, parent);

        /// <summary>
        /// Only components are searched, so asking for GameObject returns an empty array here,
        /// while Unity's FindObjectsOfType can return GameObjects themselves.
        /// </summary>
        public static Object[] FindObjectsOfType(Type t) =>
            Engine.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).Where(c => !c.dead && t.IsInstanceOfType(c)).ToArray<Object>();
        public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        // self: activeSelf; ph: placeholder (answers GetComponent/Find by adding); asset: a prefab template, not in the scene.
        [NonSerialized] internal bool self = true, ph, asset, ddol;
        [NonSerialized] internal string tg = "Untagged";
        [NonSerialized] internal string field; // the field it fills (SceneObject.Field)
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool asset, bool ph)
        {
            nm = name; this.asset = asset; this.ph = ph;
            comps.Add(new RectTransform { go = this });
            if (!asset) Engine.all.Add(this);
        }
        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.p is null || transform.p.go.activeInHierarchy);
        public string tag { get => tg; set => tg = value; }
        public int layer { get; set; }
        public bool CompareTag(string t) => tg == t;
        // Calls the method (public or not, no arguments) on every script of the object.
        public void SendMessage(string methodName) { foreach (var m in comps.OfType<MonoBehaviour>().ToArray()) if (!m.dead) Engine.Call(m, methodName); }
        public void SetActive(bool v)
        {
            if (v == self) return;
            bool was = activeInHierarchy; self = v;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t) => Engine.Add(this, t, ph);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t)
        {
            var c = comps.FirstOrDefault(x => !x.dead && t.IsInstanceOfType(x));
            if (c is null && ph && !dead && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) c = AddComponent(t);
            return c;
        }
        public T[] GetComponents<T>() => comps.Where(x => !x.dead && x is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type t) => comps.Where(x => !x.dead && t.IsInstanceOfType(x)).ToArray();
        IEnumerable<GameObject> Tree(bool inactive)
        {
            if (!inactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var k in transform.kids.ToArray()) foreach (var g in k.go.Tree(inactive)) yield return g;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
            if (r.Length == 0 && ph && GetComponent<T>() is T c) r = new[] { c };
            return r;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var c = Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();
            return c is null && ph ? GetComponent<T>() : c;
        }
        /// <summary>
        /// Parents are searched whether they are active or not, while Unity's GetComponentInParent
        /// without an includeInactive argument returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.p) if (t.go.GetComponents<T>().FirstOrDefault() is T c) return c;
            return ph ? GetComponent<T>() : default;
        }
        static IEnumerable<GameObject> Live => Engine.all.Where(g => !g.dead && g.activeInHierarchy).ToArray();
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                return Live.Where(g => g.name == parts[0]).Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null && t.go.activeInHierarchy)?.go;
            }
            return Live.FirstOrDefault(g => g.name == name);
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Live.FirstOrDefault(g => g.tg == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Live.Where(g => g.tg == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform p;
        [NonSerialized] internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        public Transform parent { get => p; set => SetParent(value); }
        public void SetParent(Transform np) => SetParent(np, true);
        public void SetParent(Transform np, bool worldPositionStays)
        {
            if (np is null ? p is null : np == p) return;
            for (var t = np; t != null; t = t.p) if (t == this) return;
            Vector3 wp = position, sc = lossyScale; var wr = rotation;
            bool was = go.activeInHierarchy;
            p?.kids.Remove(this); p = np; np?.kids.Add(this);
            if (worldPositionStays) { position = wp; rotation = wr; ls = np is null ? sc : Div(sc, np.lossyScale); }
            if (was != go.activeInHierarchy) Engine.ActiveChanged(go, !was);
        }
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);
        // World values follow the parent chain (position and scale; rotation is not applied to positions).
        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        /// <summary>
        /// Scales multiply per axis along the chain, so a parent of scale (2,1,1) and a child of
        /// (3,3,1) give (6,3,1); Unity's lossyScale also takes rotated parents into account, so
        /// under a rotated, unevenly scaled parent the two differ.
        /// </summary>
        public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);
        public Vector3 position
        {
            get => p is null ? lp : p.position + Vector3.Scale(p.lossyScale, lp);
            set => lp = p is null ? value : Div(value - p.position, p.lossyScale);
        }
        public Quaternion rotation
        {
            get => p is null ? lr : p.rotation * lr;
            set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public void Rotate(float x, float y, float z) => lr = lr * Quaternion.Euler(x, y, z);
        public void Rotate(Vector3 e) => Rotate(e.x, e.y, e.z);
        public Transform root => p is null ? this : p.root;
        public int childCount => kids.Count;
        public Transform GetChild(int i)
        {
            if (go.ph) while (kids.Count <= i) Engine.NewChild(this, "Child" + kids.Count);
            if (i < 0 || i >= kids.Count) throw new UnityException("Transform child out of bounds");
            return kids[i];
        }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var n in path.Split('/'))
            {
                var k = t.kids.FirstOrDefault(c => c.go.name == n && !c.go.dead);
                if (k is null && t.go.ph) k = Engine.NewChild(t, n);
                if (k is null) return null;
                t = k;
            }
            return t;
        }
        public bool IsChildOf(Transform t) { for (var x = this; x != null; x = x.p) if (x == t) return true; return false; }
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
        /// <summary>
        /// A root transform always reports sibling index 0 and ignores SetSiblingIndex in this
        /// stub, while Unity orders root objects within their scene and lets them be moved.
        /// </summary>
        public int GetSiblingIndex() => p is null ? 0 : p.kids.IndexOf(this);
        public void SetSiblingIndex(int i) { if (p is null) return; p.kids.Remove(this); p.kids.Insert(Math.Clamp(i, 0, p.kids.Count), this); }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var k in kids.ToArray()) k.SetParent(null); }
    }

    // Every GameObject's transform is a RectTransform (so GetComponent<RectTransform>() always answers).
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100), pivot = new Vector2(.5f, .5f), anchorMin = new Vector2(.5f, .5f), anchorMax = new Vector2(.5f, .5f);
        /// <summary>
        /// Unity measures anchoredPosition from the anchor reference point to the pivot; this stub
        /// reads and writes the x and y of localPosition and keeps its z.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, lp.z); }
        /// <summary>
        /// The rect comes only from sizeDelta and pivot, so the defaults of 100 by 100 with pivot
        /// 0.5 give x and y of -50 and width and height of 100; Unity also adds the anchor span
        /// times the parent's size, so stretched anchors give a different rect there.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void GetWorldCorners(Vector3[] c)
        {
            var r = rect; var s = lossyScale; var o = position; var q = rotation;
            Vector3 W(float x, float y) => o + q * new Vector3(x * s.x, y * s.y, 0);
            c[0] = W(r.xMin, r.yMin); c[1] = W(r.xMin, r.yMax); c[2] = W(r.xMax, r.yMax); c[3] = W(r.xMax, r.yMin);
        }
    }

    // Screen and world points are the same here; a rect lies around its pivot and turns with its object.
    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera argument is ignored here; Unity uses it to project the screen point into the
        /// rect's plane.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 d = Quaternion.Inverse(rect.rotation) * ((Vector3)screenPoint - rect.position), s = rect.lossyScale;
            return s.x != 0 && s.y != 0 && rect.rect.Contains(new Vector2(d.x / s.x, d.y / s.y));
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool en = true;
        public bool enabled
        {
            get => en;
            set { if (en == value) return; en = value; if (this is MonoBehaviour m && m.awoken && go.activeInHierarchy) Engine.Call(m, value ? "OnEnable" : "OnDisable"); }
        }
        public bool isActiveAndEnabled => en && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null) throw new ArgumentNullException(nameof(routine));
            if (!go.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!"); return null; }
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine); Engine.routines.Add(c); Engine.Step(c);
            return c;
        }
        public void StopCoroutine(Coroutine c) { if (c is null) throw new NullReferenceException("routine is null"); c.done = true; }
        public void StopCoroutine(IEnumerator e) { foreach (var c in Engine.routines) if (c.owner == this && c.root == e) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.routines) if (c.owner == this) c.done = true; }
        public static void print(object message) => Debug.Log(message);
    }

    public class UnityException : Exception { public UnityException(string m) : base(m) { } }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait; internal float until; internal int frame; internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
    public sealed class ExecuteInEditMode : Attribute { }

    public static class Debug
    {
        /// <summary>
        /// All output goes to standard error and the context object is dropped; warnings and errors
        /// differ only by a text prefix, where Unity records a log type and can highlight the
        /// context object.
        /// </summary>
        public static void Log(object m) => Console.Error.WriteLine(m);
        public static void Log(object m, Object context) => Log(m);
        public static void LogFormat(string f, params object[] a) => Log(string.Format(f, a));
        public static void LogWarning(object m) => Console.Error.WriteLine("Warning: " + m);
        public static void LogWarning(object m, Object context) => LogWarning(m);
        public static void LogError(object m) => Console.Error.WriteLine("Error: " + m);
        public static void LogError(object m, Object context) => LogError(m);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
        public static void LogException(Exception e, Object context) => LogException(e);
    }
}
