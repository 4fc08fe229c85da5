/*
 * Singleton holder for localized text kept in a ConfigOperator. The first instance becomes
 * Singleton and a second construction throws. Text files load through ResourceManager and merge
 * into the key-value map that GetString reads, and Write changes values only in memory.
 */
using System;
using System.Collections.Generic;
using Webgame.Utility;
public class TextTable
{

    public TextTable()
    {
        if (Singleton == null)
        {
            Singleton = this;
            _textConfig = new ConfigOperator();
        }
        else
        {
            throw new Exception();
        }
    }

    public string GetString(string key)
    {
        return _textConfig.GetStringValue(key);
    }

    public List<string[]> GetList(string fileName)
    {
        // Parses a file loaded through ResourceManager into rows of fields, passing tab and space
        // as separators.
        return _textConfig.ReadTextTable(ResourceManager.Singleton.LoadTextFile(fileName),new string[]{"\t"," "});
    }

    /// <summary>
    /// 即时改变数据内容，不写入本地（正在编辑本地化文本时自动启用）
    /// </summary>
    public void Write(string name, string value)
    {
        _textConfig.Write(name, value, String.Empty);
    }

    public static TextTable Singleton { get; private set; }
    /// <param name="fileName">文本内容</param>
    public void AddTextMap(string fileName)
    {
        _textConfig.Read(ResourceManager.Singleton.LoadTextFile(fileName), false);
    }

    /// <summary>
    /// 还原程序时清除单件映射
    /// </summary>
    public void Clear()
    {
        // Disposes the ConfigOperator but leaves Singleton set, so constructing a new TextTable
        // afterwards still throws.
        _textConfig.Dispose();
    }
    private ConfigOperator _textConfig;



}
