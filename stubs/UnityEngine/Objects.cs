// Stand-in for UnityEngine (engine): the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        // a destroyed object equals null, as in Unity
        static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return (object)a == (object)b;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return (object)this == o || (o == null && m_destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }

        public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (go != null) go.transform.root.gameObject.m_keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_asset;      // part of a loaded asset: not in the scene, gets no messages
        internal bool m_keep;       // DontDestroyOnLoad
        Transform m_transform;

        public GameObject(string name)
        {
            this.name = name;
            m_asset = Engine.s_loadingAsset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!m_asset) Engine.s_objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.parent)
                    if (!t.gameObject.m_activeSelf) return false;
                return true;
            }
        }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (!m_asset && was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (!m_asset && activeInHierarchy) Engine.Awaken(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component[] GetComponents(Type type)
        {
            List<Component> l = new List<Component>();
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }
        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

        public T GetComponentInChildren<T>()
        {
            T[] a = GetComponentsInChildren<T>(false);
            return a.Length > 0 ? a[0] : default(T);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> l = new List<Component>();
            Collect(type, includeInactive, l);
            return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

        void Collect(Type type, bool includeInactive, List<Component> l)
        {
            if (!includeInactive && !m_activeSelf) return;
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) l.Add(c);
            foreach (Transform t in m_transform.m_children) t.gameObject.Collect(type, includeInactive, l);
        }

        internal static T[] Cast<T>(Component[] a)
        {
            T[] r = new T[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i];
            return r;
        }

        public static GameObject Find(string name) { return Engine.Find(name); }
    }

    /// <summary>
    /// Only DontRequireReceiver exists in this stub; Unity's SendMessageOptions also has
    /// RequireReceiver.
    /// </summary>
    public enum SendMessageOptions { DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        // Unity 4 shortcuts
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        // a script without the method is passed over (DontRequireReceiver)
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            foreach (Component c in m_gameObject.m_components.ToArray())
                if (c is MonoBehaviour) Engine.Send(c, methodName, null);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started;
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, null), methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
    }

    /// <summary>
    /// Empty in this stub, so it can be made with new; Unity's ScriptableObject is made through its
    /// CreateInstance method.
    /// </summary>
    public class ScriptableObject : Object { }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
}
