using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// The game's save store. Ints, strings and anti-cheat values belong to the file "ArkEncodingData",
/// int arrays to "ArkEncodingIntArrayData". Both are plain JSON files under
/// Application.persistentDataPath; they are read back when the store is first used and written
/// only by SaveFile.
/// </summary>
public class SaveDataInJson
{
    const string DATA_FILE = "ArkEncodingData";
    const string ARRAY_FILE = "ArkEncodingIntArrayData";

    static SaveDataInJson m_instance = null;

    Hashtable m_data;       // key -> int or string
    Hashtable m_antiCheat;  // key -> AntiCheat.toList()
    Hashtable m_arrays;     // key -> list of ints

    public static SaveDataInJson Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new SaveDataInJson();
            }
            return m_instance;
        }
    }

    SaveDataInJson()
    {
        Hashtable root = ReadFile(DATA_FILE);
        m_data = root["data"] as Hashtable;
        m_antiCheat = root["antiCheat"] as Hashtable;
        m_arrays = ReadFile(ARRAY_FILE);
        if (m_data == null) m_data = new Hashtable();
        if (m_antiCheat == null) m_antiCheat = new Hashtable();
    }

    Hashtable ReadFile(string name)
    {
        string path = Path.Combine(Application.persistentDataPath, name);
        Hashtable table = null;
        if (File.Exists(path))
        {
            table = JSON.JsonDecode(File.ReadAllText(path)) as Hashtable;
        }
        return table != null ? table : new Hashtable();
    }

    public void SaveFile(string name)
    {
        Hashtable root = m_arrays;
        if (name == DATA_FILE)
        {
            root = new Hashtable();
            root["data"] = m_data;
            root["antiCheat"] = m_antiCheat;
        }
        File.WriteAllText(Path.Combine(Application.persistentDataPath, name), JSON.JsonEncode(root));
    }

    // Callers test string keys with this too, so it covers every int and string key.
    public bool HasKeyInt(string key)
    {
        return m_data.ContainsKey(key);
    }

    public int GetInt(string key)
    {
        object v = m_data[key];
        return v is int ? (int)v : 0;
    }

    public void SetInt(string key, int value)
    {
        m_data[key] = value;
    }

    public string GetString(string key)
    {
        object v = m_data[key];
        return v != null ? v.ToString() : string.Empty;
    }

    public void SetString(string key, string value)
    {
        m_data[key] = value;
    }

    /// <param name="antiCheat">true for a key written by saveAntiCheat</param>
    public void DeleteKey(string key, bool antiCheat = false)
    {
        if (antiCheat)
        {
            m_antiCheat.Remove(key);
        }
        else
        {
            m_data.Remove(key);
        }
    }

    public void SetIntArray(string key, int[] values)
    {
        m_arrays[key] = new ArrayList(values);
    }

    /// <summary>
    /// null for a missing key.
    /// </summary>
    public int[] GetIntArray(string key)
    {
        ArrayList l = m_arrays[key] as ArrayList;
        if (l == null)
        {
            return null;
        }
        int[] values = new int[l.Count];
        for (int i = 0; i < l.Count; i++)
        {
            values[i] = (int)l[i];
        }
        return values;
    }

    public void saveAntiCheat(string key, AntiCheat value)
    {
        m_antiCheat[key] = value.toList();
    }

    /// <summary>
    /// Fills c from the stored value; a missing key sets defaultValue, so a reused AntiCheat never
    /// keeps an earlier key's value.
    /// </summary>
    public void readAntiCheat(string key, AntiCheat c, int defaultValue = 0)
    {
        ArrayList l = m_antiCheat[key] as ArrayList;
        if (l != null)
        {
            c.fromArrayList(l);
        }
        else
        {
            c.RealValue = defaultValue;
        }
    }

    public int getAntiCheatValue(string key, int defaultValue)
    {
        AntiCheat c = new AntiCheat(defaultValue);
        readAntiCheat(key, c, defaultValue);
        return c.RealValue;
    }

    /// <summary>
    /// Runs after each save sync: orders that the payment service holds but has not delivered
    /// are asked for again.
    /// </summary>
    public void restoreIap()
    {
        if (PayVerification.IsEnable())
        {
            PayVerification.Singleton.RestoreOrder();
        }
    }

    /// <summary>
    /// Forgets every key; the caller writes the emptied files with SaveFile.
    /// </summary>
    public void clearData()
    {
        m_data.Clear();
        m_antiCheat.Clear();
        m_arrays.Clear();
    }
}
