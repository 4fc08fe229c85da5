using System.Collections;
using System.Text.Json;

/// <summary>
/// JSON text to and from plain values: objects are Hashtable and arrays ArrayList; a whole number
/// is an int (a long when it does not fit, as server times in ms do), any other number a double;
/// strings, true/false and null stay as they are. Bad text gives null. The reading and writing
/// hand on to System.Text.Json.
/// </summary>
public class JSON
{
    public static object JsonDecode(string json)
    {
        if (json == null)
            return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Read(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string JsonEncode(object value)
    {
        return JsonSerializer.Serialize(value);
    }

    private static object Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject())
                    table[p.Name] = Read(p.Value);
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(Read(item));
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                int i;
                long l;
                if (e.TryGetInt32(out i))
                    return i;
                if (e.TryGetInt64(out l))
                    return l;
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
        }
        return null;
    }
}
