using System;
using UnityEngine;

/// <summary>
/// Loads text data shipped in Resources.
/// </summary>
public class ResourceManager
{
    private static ResourceManager m_instance;

    public static ResourceManager Singleton
    {
        get
        {
            if (m_instance == null)
                m_instance = new ResourceManager();
            return m_instance;
        }
    }

    /// <summary>
    /// The text of Resources/&lt;name&gt;, or string.Empty when there is none.
    /// </summary>
    public string LoadTextFile(string name)
    {
        TextAsset ta = Resources.Load(name) as TextAsset;
        if (ta == null)
            return string.Empty;
        return ta.text;
    }

    /// <summary>
    /// One data line split on tabs, e.g. "3\tsome story text" gives {"3", "some story text"}.
    /// </summary>
    public static string[] loadTextDataFromString(string line)
    {
        return line.TrimEnd('\r').Split('\t');
    }
}
