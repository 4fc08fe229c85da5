// Stand-in for UnityEngine (engine): Application, Debug, SystemInfo and the web requests (no network here).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { Android }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English }
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback s_logCallback;

        /// <summary>
        /// These are plain fields that start fixed and can be set. In Unity they are read-only
        /// properties that report the running device.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.NotReachable;
        public static string persistentDataPath = Engine.TempDir();
        public static string loadedLevelName = "";

        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        public static void Quit()
        {
            if (Engine.s_quit) return;
            Engine.SendAll("OnApplicationQuit", null);
            Engine.s_quit = true;
        }

        public static void LoadLevel(string name) { Load(name, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Load(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Load(name, true); }

        // the load happens at the end of the frame; the operation is done for the next one
        static AsyncOperation Load(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_level = name;
            op.m_additive = additive;
            Engine.s_loads.Add(op);
            return op;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild;

        static void Write(object message, LogType type)
        {
            string s = message == null ? "Null" : message.ToString();
            if (type == LogType.Error || type == LogType.Exception) Engine.Errors.Add(s);
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + s);
            Application.LogCallback cb = Application.s_logCallback;
            // The callback gets an empty stack trace, where Unity passes the stack trace of the
            // logged call.
            if (cb != null) cb(s, "", type);
        }
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogException(Exception e) { Write(e, LogType.Exception); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fixed value that can be set. In Unity it is a read-only property that gives an
        /// id for the running device.
        /// </summary>
        public static string deviceUniqueIdentifier = "0123456789abcdef";
    }

    // nothing is sent, so the fields are not kept
    public class WWWForm
    {
        public void AddField(string fieldName, string value) { }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { }
    }

    // no network: the request fails one frame after it is made
    public class WWW
    {
        int m_frame;
        public WWW(string url) { m_frame = Time.frameCount; }
        public bool isDone { get { return Time.frameCount > m_frame; } }
        public string error { get { return isDone ? "Could not resolve host" : null; } }
        public string text { get { return ""; } }
        public Texture2D texture { get { return new Texture2D(8, 8); } }
    }

    // the absent Android device: calls do nothing and return default values
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
