// Stand-in for UnityEngine (engine): the frame loop, messages by reflection, coroutines, level loads and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        public static List<string> Errors = new List<string>();
        // No scene files exist: a host or test sets this to create a level's objects once it has loaded.
        public static Action<string> LevelLoaded;

        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static bool s_loadingAsset, s_quit;
        static List<Object> s_toDestroy = new List<Object>();
        static List<Coroutine> s_coroutines = new List<Coroutine>();
        static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static float s_fixedTime;
        internal static List<AsyncOperation> s_loads = new List<AsyncOperation>();

        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            s_objects.Clear(); s_toDestroy.Clear(); s_coroutines.Clear();
            PlayerPrefs.DeleteAll();
            Input.Reset(); GUI.Reset();
            Resources.s_cache.Clear();
            Application.loadedLevelName = ""; s_loads.Clear(); s_quit = false;
            Application.internetReachability = NetworkReachability.NotReachable;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = s_fixedTime = 0f;
            Time.timeScale = 1f; Time.frameCount = 0;
            // the last run's folder goes, if it is one of ours
            string old = Application.persistentDataPath;
            if (old.StartsWith(Path.Combine(Path.GetTempPath(), "engine-")) && Directory.Exists(old)) Directory.Delete(old, true);
            Application.persistentDataPath = TempDir();
            Errors.Clear();
            LevelLoaded = null;
        }

        internal static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void RunFrames(int n) { for (int i = 0; i < n && !s_quit; i++) Step(); }

        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;
            for (s_fixedTime += Time.deltaTime; s_fixedTime >= FrameTime * 0.999f; s_fixedTime -= FrameTime)
                Broadcast("FixedUpdate", null, true);
            Broadcast("Update", null, true);
            RunCoroutines(false);
            Broadcast("LateUpdate", null, true);
            Broadcast("OnGUI", null, true);
            GUI.Reset();
            RunCoroutines(true);
            Object[] dead = s_toDestroy.ToArray();
            s_toDestroy.Clear();
            foreach (Object o in dead) Destroy(o, true);
            // level loads asked for in this frame take place after it
            AsyncOperation[] loads = s_loads.ToArray();
            s_loads.Clear();
            foreach (AsyncOperation op in loads) LoadLevelNow(op);
            // a key goes down or up for one frame
            Input.keysDown.Clear(); Input.keysUp.Clear();
        }

        // scene objects alive now
        internal static GameObject[] Objects() { return s_objects.ToArray(); }

        internal static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split(new char[] { '/' }, 2);
            foreach (GameObject go in s_objects)
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // ---- messages ----

        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (s_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
            s_methods[key] = m;
            return m;
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        // calls a method by name, returns what it returns (null when missing or failing)
        internal static object Call(Component c, string name, object arg)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
            catch (Exception e) { LogException(e); return null; }
        }

        // sends a message; a method returning IEnumerator starts as a coroutine
        internal static bool Send(Component c, string name, object arg)
        {
            if (Method(c.GetType(), name) == null) return false;
            IEnumerator r = Call(c, name, arg) as IEnumerator;
            if (r != null) StartCoroutine((MonoBehaviour)c, r, null);
            return true;
        }

        static bool Live(MonoBehaviour b) { return !b.m_destroyed && b.m_enabled && b.m_awoken && b.gameObject.activeInHierarchy; }

        static void Broadcast(string name, object arg, bool start)
        {
            foreach (GameObject go in Objects())
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || !Live(b)) continue;
                    if (start && !b.m_started) { b.m_started = true; Send(b, "Start", null); if (!Live(b)) continue; }
                    Send(b, name, arg);
                }
            }
        }

        internal static void SendAll(string name, object arg) { Broadcast(name, arg, false); }

        internal static void Awaken(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.m_awoken) return;
            b.m_awoken = true;
            Send(b, "Awake", null);
            if (b.m_enabled && !b.m_destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable", null);
        }

        internal static void EnabledChanged(Behaviour c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.m_awoken && !b.gameObject.m_asset && b.gameObject.activeInHierarchy)
                Send(b, b.m_enabled ? "OnEnable" : "OnDisable", null);
        }

        // the object's active state in the hierarchy turned to 'on'
        internal static void ActiveChanged(GameObject go, bool on)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_destroyed) continue;
                if (on && !b.m_awoken) Awaken(b);
                else if (b.m_awoken && b.m_enabled) Send(b, on ? "OnEnable" : "OnDisable", null);
            }
            foreach (Transform t in go.transform.m_children.ToArray())
                if (t.gameObject.m_activeSelf) ActiveChanged(t.gameObject, on);
        }

        // ---- destroy ----

        internal static void Destroy(Object o, bool now)
        {
            if (o == null) return;
            if (!now) { if (!s_toDestroy.Contains(o)) s_toDestroy.Add(o); return; }
            GameObject go = o as GameObject;
            if (go != null)
            {
                go.transform.Unlink();
                Kill(go, go.activeInHierarchy);
                return;
            }
            Component c = o as Component;
            if (c != null)
            {
                if (c is Transform) return;
                Quit(c, c.gameObject.activeInHierarchy);
                c.gameObject.m_components.Remove(c);
            }
            o.m_destroyed = true;
        }

        static void Kill(GameObject go, bool active)
        {
            active = active && go.m_activeSelf;
            foreach (Transform t in go.transform.m_children.ToArray()) Kill(t.gameObject, active);
            foreach (Component c in go.m_components.ToArray()) Quit(c, active);
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        static void Quit(Component c, bool active)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.m_awoken && !c.gameObject.m_asset)
            {
                if (active && b.m_enabled) Send(b, "OnDisable", null);
                Send(b, "OnDestroy", null);
            }
            c.m_destroyed = true;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            GameObject src = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (src == null) return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> made = new List<GameObject>();
            GameObject copy = CloneTree(src, map, made);
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
            foreach (GameObject go in made)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray()) if (!c.m_destroyed && !go.m_destroyed) Awaken(c);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject go = new GameObject(src.name);
            made.Add(go);
            go.m_activeSelf = src.m_activeSelf;
            Transform t = go.transform, st = src.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[src] = go; map[st] = t;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = go;
                if (c is Behaviour) ((Behaviour)nc).m_enabled = ((Behaviour)c).m_enabled;
                go.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_children)
                CloneTree(child.gameObject, map, made).transform.SetParent(t, false);
            return go;
        }

        // copies the fields: values, strings, objects and lists; other private class instances stay the copy's own
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object v = f.GetValue(from);
                    if (v == null || v is Object || v is string || v is IList || v.GetType().IsValueType || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        f.SetValue(to, Remap(v, map));
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (o != null) { Object r; return map.TryGetValue(o, out r) ? r : v; }
            Array a = v as Array;
            if (a != null)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            IList l = v as IList;
            if (l != null && v.GetType().IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) nl.Add(Remap(e, map));
                return nl;
            }
            // a [Serializable] class is copied with its fields, as the engine serializes it; delegates are not kept
            if (v != null && v.GetType().IsClass && v.GetType().IsSerializable && !(v is string) && !(v is Delegate))
            {
                object nv = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
                for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsNotSerialized)
                            f.SetValue(nv, Remap(f.GetValue(v), map));
                return nv;
            }
            return v;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine();
            c.m_owner = owner; c.m_name = name; c.m_routine = routine;
            if (routine == null) { c.m_done = true; return c; }
            c.m_frame = Time.frameCount;
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        // all of the owner's coroutines when name is null
        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in s_coroutines)
                if (c.m_owner == owner && (name == null || name == c.m_name))
                    c.m_done = true;
        }

        // runs the routine to its next yield
        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception ex) { LogException(ex); more = false; }
            if (!more) { c.m_done = true; return; }
            object y = c.m_routine.Current;
            c.m_wait = y;
            if (y is WaitForSeconds) ((WaitForSeconds)y).m_until = Time.time + ((WaitForSeconds)y).m_seconds;
        }

        static bool Ready(object y, bool endOfFrame)
        {
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= ((WaitForSeconds)y).m_until;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            if (y is WWW) return ((WWW)y).isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy) c.m_done = true;
                if (!c.m_done && (endOfFrame || c.m_frame != Time.frameCount) && Ready(c.m_wait, endOfFrame))
                {
                    c.m_frame = Time.frameCount;
                    Advance(c);
                }
            }
            s_coroutines.RemoveAll(delegate(Coroutine c) { return c.m_done; });
        }

        // ---- level loads ----

        // no scene files: a level loads empty
        static void LoadLevelNow(AsyncOperation op)
        {
            if (!op.m_additive)
            {
                foreach (GameObject go in Objects())
                    if (!go.m_destroyed && go.transform.parent == null && !go.m_keep) Destroy(go, true);
            }
            Application.loadedLevelName = op.m_level;
            if (LevelLoaded != null) LevelLoaded(op.m_level);
            if (!op.m_additive) SendAll("OnLevelWasLoaded", 0);
            op.isDone = true;
        }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, realtimeSinceStartup;
        public static float timeScale = 1f;
        public static int frameCount;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_name;
        internal IEnumerator m_routine;
        internal object m_wait;
        internal bool m_done;
        internal int m_frame = -1;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds, m_until;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_level;
        internal bool m_additive;
        public bool isDone;
    }
}
