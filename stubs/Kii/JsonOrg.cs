// Stand-in for the Kii SDK's JSON classes (JsonOrg.JsonObject / JsonArray): a small real JSON object
// and array that print as JSON text and parse from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonOrg
{
    public class JsonObject
    {
        Dictionary<string, object> m_values = new Dictionary<string, object>();

        public JsonObject()
        {
        }

        public JsonObject(string json)
        {
            m_values = ((JsonObject)JsonText.Read(JsonDocument.Parse(json).RootElement)).m_values;
        }

        public JsonObject Put(string key, object value)
        {
            m_values[key] = value;
            return this;
        }

        // A value that is not a string comes back as its JSON text.
        public string GetString(string key)
        {
            object v = m_values[key];
            return v is string ? (string)v : JsonText.Write(v);
        }

        public int GetInt(string key) { return Convert.ToInt32(m_values[key], CultureInfo.InvariantCulture); }
        public JsonArray GetJsonArray(string key) { return (JsonArray)m_values[key]; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (KeyValuePair<string, object> kv in m_values)
            {
                if (sb.Length > 1) sb.Append(',');
                sb.Append(JsonText.Write(kv.Key)).Append(':').Append(JsonText.Write(kv.Value));
            }
            return sb.Append('}').ToString();
        }
    }

    public class JsonArray
    {
        List<object> m_values = new List<object>();

        public JsonArray Put(object value)
        {
            m_values.Add(value);
            return this;
        }

        public int Length() { return m_values.Count; }
        public string GetString(int index) { object v = m_values[index]; return v is string ? (string)v : JsonText.Write(v); }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < m_values.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(JsonText.Write(m_values[i]));
            }
            return sb.Append(']').ToString();
        }
    }

    static class JsonText
    {
        static JsonSerializerOptions s_options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Write(object v)
        {
            if (v == null) return "null";
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is JsonObject || v is JsonArray) return v.ToString();
            if (v is int || v is long || v is float || v is double || v is short || v is byte)
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            return JsonSerializer.Serialize(v.ToString(), s_options);
        }

        // Whole numbers come back as int, or long when they do not fit.
        public static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject o = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject()) o.Put(p.Name, Read(p.Value));
                    return o;
                case JsonValueKind.Array:
                    JsonArray a = new JsonArray();
                    foreach (JsonElement x in e.EnumerateArray()) a.Put(Read(x));
                    return a;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    int i; long l;
                    if (e.TryGetInt32(out i)) return i;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
            }
            return null;
        }
    }
}
