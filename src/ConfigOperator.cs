using System;
using System.Collections.Generic;
using System.IO;

namespace Webgame.Utility
{
    /// <summary>
    /// A key/value table read from "key=value" lines. Keys keep the order of the file; blank lines
    /// and lines with no '=' are skipped. Key and value are trimmed. There is no comment syntax:
    /// readers skip "//" keys themselves.
    /// </summary>
    public class ConfigOperator : IDisposable
    {
        private string m_file;
        private List<string> m_keys = new List<string>();
        private Dictionary<string, string> m_values = new Dictionary<string, string>();

        public ConfigOperator()
        {
        }

        // file: a text in Resources, read by Read().
        public ConfigOperator(string file)
        {
            m_file = file;
        }

        public void Read()
        {
            Read(ResourceManager.Singleton.LoadTextFile(m_file), true);
        }

        /// <summary>
        /// Reads the lines of text. With clear false they are added to what is loaded; a key read
        /// again keeps its place and takes the new value.
        /// </summary>
        public void Read(string text, bool clear)
        {
            if (clear)
                Dispose();
            StringReader reader = new StringReader(text);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                Write(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim(), string.Empty);
            }
        }

        public string[] GetKeys()
        {
            return m_keys.ToArray();
        }

        // string.Empty for a key that is not loaded.
        public string GetStringValue(string key)
        {
            string value;
            if (m_values.TryGetValue(key, out value))
                return value;
            return string.Empty;
        }

        /// <summary>
        /// Sets a value in memory only. The comment is not kept: a read table has none.
        /// </summary>
        public void Write(string key, string value, string comment)
        {
            if (!m_values.ContainsKey(key))
                m_keys.Add(key);
            m_values[key] = value;
        }

        /// <summary>
        /// Splits each non-empty line of text on the separators, dropping empty fields, e.g.
        /// "1\t2  3" with {"\t", " "} gives {"1", "2", "3"}.
        /// </summary>
        public List<string[]> ReadTextTable(string text, string[] separators)
        {
            List<string[]> rows = new List<string[]>();
            StringReader reader = new StringReader(text);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] fields = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length > 0)
                    rows.Add(fields);
            }
            return rows;
        }

        public void Dispose()
        {
            m_keys.Clear();
            m_values.Clear();
        }
    }
}
