// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour): only what the game's scripts call, behaving as Unity 4
// does where the scripts rely on it. The life cycle itself runs in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static Object Instantiate(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (var copy in map.Values.OfType<Component>().ToList()) Repoint(copy, map);
            Engine.Register(clone);
            return map[original];
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var o = Instantiate(original);
            var t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
            t.position = position;
            t.rotation = rotation;
            return o;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag };
            go.activeSelf = source.activeSelf;
            map[source] = go;
            var t = go.transform;
            map[source.transform] = t;
            t.localPosition = source.transform.localPosition;
            t.localScale = source.transform.localScale;
            t.localEulerAngles = source.transform.localEulerAngles;
            if (parent != null) t.parent = parent;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                // Copies every field, private and non-serialized ones included, whereas Unity's
                // Instantiate copies only serialized fields and leaves the rest at their defaults.
                var copy = (Component)c.MemberwiseClone();
                copy.go = go;
                copy.destroyed = false;
                if (copy is MonoBehaviour) ((MonoBehaviour)copy).state = new MonoBehaviour.State();
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, t, map);
            return go;
        }

        static void Repoint(Component copy, Dictionary<Object, Object> map)
        {
            for (var type = copy.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                if (type == typeof(Behaviour) || type == typeof(MonoBehaviour)) continue;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(copy);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                        f.SetValue(copy, mapped);
                    else if (value is Array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                            if (array.GetValue(i) is Object && map.TryGetValue((Object)array.GetValue(i), out mapped)) array.SetValue(mapped, i);
                        f.SetValue(copy, array);
                    }
                    else if (value is IList && f.FieldType.IsGenericType)
                    {
                        var list = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (var item in (IList)value)
                            list.Add(item is Object && map.TryGetValue((Object)item, out mapped) ? mapped : item);
                        f.SetValue(copy, list);
                    }
                }
            }
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj != null) Engine.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.keep = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, asset;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; }
        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true) { Engine.Register(this); }

        internal GameObject(string name, bool unused)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform { go = this };
            components.Add(transform);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Engine.Activated(this);
            if (was && !activeInHierarchy) Engine.Deactivated(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // Components named by RequireComponent on the type are not added here, whereas Unity
            // adds them along with the requested one.
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(c => c != null); }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                if (b != null) Engine.Call(b, methodName, value);
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split(new[] { '/' }, 2);
            foreach (var go in Engine.SceneObjects())
                if (go.name == parts[0] && go.activeInHierarchy)
                {
                    if (parts.Length == 1) return go;
                    var t = go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Engine.SceneObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public AudioSource audio { get { return go.audio; } }
        public Animation animation { get { return go.animation; } }
        public Renderer renderer { get { return go.renderer; } }
        public Camera camera { get { return go.camera; } }
    }

    public class Transform : Component, IEnumerable
    {
        Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                // Setting the parent keeps localPosition as it was, so the world position moves;
                // Unity keeps the world position and recomputes the local values.
                if (m_parent != null) m_parent.children.Remove(this);
                m_parent = value;
                if (value != null) value.children.Add(this);
            }
        }

        public Vector3 position
        {
            // World position here only sums local positions up the chain, while Unity also applies
            // each parent's rotation and scale.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public Quaternion localRotation { get { return Quaternion.Euler(localEulerAngles); } set { localEulerAngles = value.eulerAngles; } }
        /// <summary>
        /// Returns and sets the local rotation and ignores parents, whereas Unity's rotation is in
        /// world space.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Transform FindChild(string name) { return Find(name); }

        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        /// <summary>
        /// Toggling only flips the flag, while Unity also calls OnEnable or OnDisable when the
        /// value changes.
        /// </summary>
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal class State
        {
            public bool awoken, started, onEnabled;
            public readonly List<Coroutine> coroutines = new List<Coroutine>();
            public readonly List<Engine.Invocation> invokes = new List<Engine.Invocation>();
        }
        internal State state = new State();

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in state.coroutines.Where(c => c.method == methodName).ToList()) c.Stop();
        }

        public void StopAllCoroutines() { foreach (var c in state.coroutines.ToList()) c.Stop(); }

        public void Invoke(string methodName, float time) { state.invokes.Add(new Engine.Invocation(methodName, Engine.time + time, -1)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { state.invokes.Add(new Engine.Invocation(methodName, Engine.time + time, repeatRate)); }
        public void CancelInvoke() { state.invokes.Clear(); }
        public void CancelInvoke(string methodName) { state.invokes.RemoveAll(i => i.method == methodName); }
        public static void print(object message) { Debug.Log(message); }
    }
}
