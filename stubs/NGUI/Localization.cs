// Stand-in for NGUI (UI toolkit): a small working replacement of its localization.
using System.Collections.Generic;
using UnityEngine;

// Sets the label on its object to the localized text of key.
public class UILocalize : MonoBehaviour
{
    [SerializeField] string m_key;

    public string key
    {
        set { m_key = value; Localize(); }
    }

    void OnEnable()
    {
        Localize();
    }

    void Localize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(m_key))
            label.text = Localization.Get(m_key);
    }
}

public static class Localization
{
    static Dictionary<string, string> m_table;

    // A key the table lacks comes back as itself.
    public static string Get(string key)
    {
        if (m_table == null)
            Load();
        string value;
        if (key != null && m_table.TryGetValue(key, out value))
            return value;
        return key;
    }

    // Resources/Localization.txt: one "key = value" a line; "\n" in a value is a line break.
    static void Load()
    {
        m_table = new Dictionary<string, string>();
        TextAsset asset = Resources.Load("Localization") as TextAsset;
        if (asset == null)
            return;
        string[] lines = asset.text.Split('\n');
        for (int i = 0; i < lines.Length; ++i)
        {
            int eq = lines[i].IndexOf('=');
            if (eq > 0)
                m_table[lines[i].Substring(0, eq).Trim()] = lines[i].Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
    }
}
