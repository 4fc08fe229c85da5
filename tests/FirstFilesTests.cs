using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class FirstFilesTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so the world is reset before each one.
    /// </summary>
    public FirstFilesTests() { TestWorld.Fresh(); }

    [Fact]
    public void PlatformMessagesSplitOnHash()
    {
        // A short message fills what it has and reports the rest missing.
        string result, productId;
        Assert.False(LeoHelper.ParseIAPListenerResponse("1", out result, out productId));
        Assert.Equal("1", result);
        Assert.Equal(string.Empty, productId);

        ExternalCallParameterParser parser = new ExternalCallParameterParser("2.9#x#1");
        int n; bool b;
        // The int read drops the fraction: "2.9" gives 2, not 3.
        Assert.True(parser.Parse(out n));
        Assert.Equal(2, n);
        Assert.False(parser.Parse(out b));   // "x" is no number and is not consumed
        string s;
        Assert.True(parser.Parse(out s));
        Assert.Equal("x", s);
        // "1" reads as true.
        Assert.True(parser.Parse(out b));
        Assert.True(b);
    }

    [Fact]
    public void AntiCheatValueReadsBackAndRefusesTampering()
    {
        AntiCheat gold = new AntiCheat(10, 5);
        gold.RealValue = 120;
        Assert.Equal(120, gold.RealValue);

        // A memory editor changes the value alone: the check fails and the default comes back.
        typeof(AntiCheat).GetField("m_value", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gold, 9999);
        // The tampered value comes back as 15, neither the stored 120 nor the 9999 written in.
        Assert.Equal(15, gold.RealValue);
    }

    // An int array kept in the prefs reads back as stored, an empty one too.
    [Fact]
    public void PrefsIntArraysReadBackAsStored()
    {
        Utils.SetPlayerPerfsIntArray("a", new[] { 1, 2 });
        Utils.SetPlayerPerfsIntArray("b", new int[0]);
        Assert.Equal(new[] { 1, 2 }, Utils.GetPlayerPrefsIntArray("a"));
        Assert.Empty(Utils.GetPlayerPrefsIntArray("b"));
    }

    [Fact]
    public void TacticListQueuesAndKeepsTheLast()
    {
        TacticList source = new TacticList();
        source.Add("ATestTactic");
        source.Add("BTestTactic");
        source.Add("CTestTactic");
        TacticList list = new TacticList();
        list.GenMoreTactic(source, 2);
        // Two taken from three keeps the last two, B and C; the string shows them without the
        // TestTactic suffix.
        Assert.Equal("B,C", list.ToString());

        // The copy is taken before the reads below, so it keeps both tactics.
        TacticList copy = list.Colon();
        Assert.Equal("BTestTactic", list.GetTactic());
        Assert.Equal("CTestTactic", list.GetTactic());
        // Once a single tactic is left, reading it returns it again without removing it, so the
        // count stays 1.
        Assert.Equal("CTestTactic", list.GetTactic());
        Assert.Equal(1, list.GetTacticCount());
        Assert.Equal(2, copy.GetTacticCount());
        Assert.Null(new TacticList().GetTactic());
    }

    [Fact]
    public void AutoLayoutArrangesActiveChildrenInTwoColumns()
    {
        GameObject root = new GameObject("Panel");
        AutoLayoutUI layout = root.AddComponent<AutoLayoutUI>();
        layout.m_Backgroud = new GameObject("Bg").AddComponent<UISprite>();
        List<GameObject> items = new List<GameObject>();
        for (int i = 0; i < 4; i++)
            items.Add(new GameObject("Item" + i));
        items[1].SetActive(false);
        layout.m_Items = items.ToArray();

        Engine.Step();

        // 3 active items: two in the first row, the third centred below; 10 + 10 + 10 + 2 * 100 high.
        Assert.Equal(230, layout.m_Backgroud.width);
        Assert.Equal(230, layout.m_Backgroud.height);
        // Column centres sit 55 from the middle: half an item of 100 plus half the gap of 10.
        Assert.Equal(new Vector3(-55, 55, 0), items[0].transform.localPosition);
        Assert.Equal(new Vector3(55, 55, 0), items[2].transform.localPosition);
        Assert.Equal(new Vector3(0, -55, 0), items[3].transform.localPosition);
    }

    [Fact]
    public void AdjustPosDataKeepsOnePositionForEachAspect()
    {
        AdjustPosData data = new AdjustPosData();
        data.savePos("16:9", new Vector3(1, 2, 0));
        data.savePos("4:3", new Vector3(3, 4, 0));
        // Saving the same aspect again replaces its position.
        data.savePos("16:9", new Vector3(5, 6, 0));
        Assert.Equal(new Vector3(5, 6, 0), data.getPos("16:9"));
        Assert.Equal(new Vector3(3, 4, 0), data.getPos("4:3"));
        // An aspect never saved gives zero.
        Assert.Equal(Vector3.zero, data.getPos("3:2"));
    }
}
