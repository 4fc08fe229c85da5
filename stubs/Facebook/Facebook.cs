// Stand-in for the Facebook SDK for Unity (FB, FBResult, Facebook.HttpMethod and its MiniJSON helper).
// Nobody is logged in and the Graph API cannot be reached: every call answers with an error.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod { GET, POST }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // Objects become Dictionary<string, object>, arrays List<object>, numbers long or double.
        // Text that is not JSON gives null.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                return Read(JsonDocument.Parse(json).RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(Read(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    if (e.TryGetInt64(out n)) return n;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
            }
            return null;
        }
    }
}

public class FBResult
{
    public string Text;
    public string Error;

    public FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }
}

public static class FB
{
    const string UNREACHABLE = "Facebook unreachable";

    public static string AccessToken { get { return string.Empty; } }
    public static bool IsLoggedIn { get { return false; } }
    public static string UserId { get { return string.Empty; } }

    public static void Init(System.Action onInitComplete)
    {
        // The callback runs at once, inside Init. The real SDK calls it later, once initialization
        // has finished.
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope, Facebook.FacebookDelegate callback)
    {
        // The failed login comes back at once, inside Login, with no dialog shown. The real SDK
        // shows its login screen first.
        if (callback != null) callback(new FBResult(string.Empty, UNREACHABLE));
    }

    public static void Logout()
    {
    }

    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback, WWWForm formData)
    {
        if (callback != null) callback(new FBResult(string.Empty, UNREACHABLE));
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
        string picture, string mediaSource, string actionName, string actionLink, string reference,
        Dictionary<string, string[]> properties, Facebook.FacebookDelegate callback)
    {
        if (callback != null) callback(new FBResult(string.Empty, UNREACHABLE));
    }
}
