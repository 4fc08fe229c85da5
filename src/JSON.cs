using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// Reads JSON text: objects become Hashtable, arrays ArrayList, and strings, true/false and null
/// stay as they are. A whole number is an int (a long when it does not fit, as server times in
/// ms do); any other number is a double. Bad text gives null. JsonEncode writes such values
/// (any IDictionary or IList) back as text.
/// </summary>
public class JSON
{
    private string m_text;
    private int m_pos;

    private JSON(string text)
    {
        m_text = text;
    }

    public static object JsonDecode(string json)
    {
        if (json == null)
            return null;
        JSON reader = new JSON(json);
        try
        {
            object value = reader.ReadValue();
            reader.SkipSpace();
            if (reader.m_pos != json.Length)
                return null;
            return value;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    public static string JsonEncode(object value)
    {
        StringBuilder sb = new StringBuilder();
        WriteValue(sb, value);
        return sb.ToString();
    }

    private static void WriteValue(StringBuilder sb, object value)
    {
        if (value == null)
        {
            sb.Append("null");
        }
        else if (value is string)
        {
            WriteString(sb, (string)value);
        }
        else if (value is bool)
        {
            sb.Append((bool)value ? "true" : "false");
        }
        else if (value is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry e in (IDictionary)value)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                WriteString(sb, e.Key.ToString());
                sb.Append(':');
                WriteValue(sb, e.Value);
            }
            sb.Append('}');
        }
        else if (value is IList)
        {
            sb.Append('[');
            bool first = true;
            foreach (object o in (IList)value)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                WriteValue(sb, o);
            }
            sb.Append(']');
        }
        else if (value is IFormattable)
        {
            // "R" keeps a float or double exact when read back.
            string format = value is float || value is double ? "R" : null;
            sb.Append(((IFormattable)value).ToString(format, CultureInfo.InvariantCulture));
        }
        else
        {
            WriteString(sb, value.ToString());
        }
    }

    private static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ')
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else
                        sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    private void SkipSpace()
    {
        while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
            m_pos++;
    }

    private char Next()
    {
        SkipSpace();
        if (m_pos >= m_text.Length)
            throw new FormatException("unexpected end of JSON");
        return m_text[m_pos];
    }

    private void Expect(char c)
    {
        if (Next() != c)
            throw new FormatException("expected " + c + " at " + m_pos);
        m_pos++;
    }

    private object ReadValue()
    {
        char c = Next();
        if (c == '{')
            return ReadObject();
        if (c == '[')
            return ReadArray();
        if (c == '"')
            return ReadString();
        if (ReadWord("true"))
            return true;
        if (ReadWord("false"))
            return false;
        if (ReadWord("null"))
            return null;
        return ReadNumber();
    }

    private bool ReadWord(string word)
    {
        if (string.CompareOrdinal(m_text, m_pos, word, 0, word.Length) != 0)
            return false;
        m_pos += word.Length;
        return true;
    }

    private Hashtable ReadObject()
    {
        Hashtable table = new Hashtable();
        Expect('{');
        if (Next() == '}')
        {
            m_pos++;
            return table;
        }
        while (true)
        {
            if (Next() != '"')
                throw new FormatException("expected a key at " + m_pos);
            string key = ReadString();
            Expect(':');
            table[key] = ReadValue();
            if (Next() == ',')
            {
                m_pos++;
                continue;
            }
            Expect('}');
            return table;
        }
    }

    private ArrayList ReadArray()
    {
        ArrayList list = new ArrayList();
        Expect('[');
        if (Next() == ']')
        {
            m_pos++;
            return list;
        }
        while (true)
        {
            list.Add(ReadValue());
            if (Next() == ',')
            {
                m_pos++;
                continue;
            }
            Expect(']');
            return list;
        }
    }

    private string ReadString()
    {
        Expect('"');
        StringBuilder sb = new StringBuilder();
        while (m_pos < m_text.Length)
        {
            char c = m_text[m_pos++];
            if (c == '"')
                return sb.ToString();
            if (c != '\\')
            {
                sb.Append(c);
                continue;
            }
            if (m_pos >= m_text.Length)
                break;
            c = m_text[m_pos++];
            switch (c)
            {
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'u':
                    if (m_pos + 4 > m_text.Length)
                        throw new FormatException("bad \\u escape");
                    sb.Append((char)int.Parse(m_text.Substring(m_pos, 4), NumberStyles.HexNumber));
                    m_pos += 4;
                    break;
                default: sb.Append(c); break;
            }
        }
        throw new FormatException("unterminated string");
    }

    private object ReadNumber()
    {
        int start = m_pos;
        while (m_pos < m_text.Length && "+-0123456789.eE".IndexOf(m_text[m_pos]) >= 0)
            m_pos++;
        string s = m_text.Substring(start, m_pos - start);
        int i;
        if (int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
            return i;
        long l;
        if (long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
            return l;
        double d;
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            return d;
        throw new FormatException("bad number at " + start);
    }
}
