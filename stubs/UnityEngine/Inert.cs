// Stand-in for UnityEngine (engine): inert screen, input, camera, physics, GUI, rendering and animation parts.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 640 by 960 here and writable; in Unity these are read-only and report the
        /// actual screen or window size.
        /// </summary>
        public static int width = 640, height = 960;
    }

    public enum KeyCode { Escape, Mouse0 }

    // keys are set by a test; Engine.Reset clears them
    public static class Input
    {
        public static Vector3 mousePosition, acceleration;
        public static List<KeyCode> keys = new List<KeyCode>(), keysDown = new List<KeyCode>(), keysUp = new List<KeyCode>();

        internal static void Reset()
        {
            mousePosition = acceleration = Vector3.zero;
            keys.Clear(); keysDown.Clear(); keysUp.Clear();
        }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> l = new List<Camera>();
                foreach (GameObject go in Engine.Objects())
                    if (go.activeInHierarchy)
                        foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) l.Add(c);
                return l.ToArray();
            }
        }

        // a plain perspective camera looking down its forward axis
        float Scale(float z) { return 2f * z * (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            float h = Scale(l.z), w = h * Screen.width / Screen.height;
            return h == 0 ? new Vector3(0.5f, 0.5f, l.z) : new Vector3(0.5f + l.x / w, 0.5f + l.y / h, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = Scale(v.z), w = h * Screen.width / Screen.height;
            return transform.TransformPoint(new Vector3((v.x - 0.5f) * w, (v.y - 0.5f) * h, v.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 far = ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    // a ray hits the nearest enabled collider of an active object; a collider is its object's unit box
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.MaxValue); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            foreach (GameObject go in Engine.Objects())
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (!c.enabled || !go.activeInHierarchy) continue;
                    Vector3 o = go.transform.InverseTransformPoint(ray.origin);
                    Vector3 d = go.transform.InverseTransformPoint(ray.origin + ray.direction) - o;
                    float near = 0, far = distance;
                    if (Slab(o.x, d.x, ref near, ref far) && Slab(o.y, d.y, ref near, ref far) && Slab(o.z, d.z, ref near, ref far))
                    {
                        hit.collider = c;
                        distance = near;
                    }
                }
            return hit.collider != null;
        }
        // narrows [near, far] to where the ray is within -0.5..0.5 on one axis
        static bool Slab(float o, float d, ref float near, ref float far)
        {
            if (d == 0) return o >= -0.5f && o <= 0.5f;
            float a = (-0.5f - o) / d, b = (0.5f - o) / d;
            near = Mathf.Max(near, Mathf.Min(a, b));
            far = Mathf.Min(far, Mathf.Max(a, b));
            return near <= far;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }
    public class BoxCollider : Collider { }

    public class Material : Object
    {
        public Texture mainTexture;
        public int renderQueue = 3000;
        public Material() { }
        public Material(Material source) { mainTexture = source.mainTexture; renderQueue = source.renderQueue; }
        // nothing is drawn, so shader values are not kept
        public void SetColor(string name, Color value) { }
        public void SetVector(string name, Vector4 value) { }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        // the first read gives the renderer its own copy, as in Unity
        public Material material
        {
            get
            {
                if (m_own == null) m_own = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                sharedMaterial = m_own;
                return m_own;
            }
        }
        Material m_own;
    }

    public class MeshRenderer : Renderer { }

    // nothing is animated
    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        // nothing is animated; the state last played is kept
        public string state;
        public void Play(string stateName) { state = stateName; }
    }

    public class Animation : Behaviour
    {
        public void Play() { }
        public void Stop() { }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogStartDistance, fogEndDistance;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// The style passed in is ignored, so the copy starts with fontSize 0; Unity's copy
        /// constructor copies the other style's settings.
        /// </summary>
        public GUIStyle(GUIStyle other) { }
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle textArea = new GUIStyle();
    }

    // Nothing is drawn. As Input answers keys, a run sets for one frame's OnGUI the buttons pressed
    // and the toggles flipped (by their text) and the text typed into a field (by the label drawn
    // just before the field); Engine clears them after OnGUI.
    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static Color contentColor = Color.white;
        public static GUISkin skin = new GUISkin();
        public static List<string> pressed = new List<string>(), flipped = new List<string>();
        public static Dictionary<string, string> typed = new Dictionary<string, string>();
        static string s_label;

        internal static void Reset() { pressed.Clear(); flipped.Clear(); typed.Clear(); s_label = null; }
        public static bool Button(Rect position, string text) { return pressed.Contains(text); }
        public static void Label(Rect position, string text) { s_label = text; }
        public static string TextField(Rect position, string text)
        {
            string t;
            return s_label != null && typed.TryGetValue(s_label, out t) ? t : text;
        }
        /// <summary>
        /// Always returns the text passed in, so entries in typed never reach a text area; in Unity
        /// it returns the text as edited by the user.
        /// </summary>
        public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
        public static bool Toggle(Rect position, bool value, string text) { return flipped.Contains(text) ? !value : value; }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
        public static void DragWindow(Rect position) { }
    }
}
