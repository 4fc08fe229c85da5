/*
 * Checks shared services one at a time: how the JSON codec types numbers and what it returns for
 * broken text, how the config reader orders keys, how the step queue ends on an error or a stop,
 * and the life cycle and timeout of message box and wait windows. Each test starts from a reset
 * world and asserts on returned values or on calls that a subclass records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Webgame.Utility;
using Xunit;

// The rules the other tests rest on: JSON numbers, config key order, the sync queue and the window life cycle.
public class ServicesTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test.
    /// </summary>
    public ServicesTests() { TestWorld.Fresh(); }

    [Fact]
    public void JsonWholeNumbersAreIntsAndBadTextIsNull()
    {
        // 120 fits an int, but 1700000000000 is above int.MaxValue (2147483647), so the decoder
        // has to widen it to long.
        Hashtable ht = (Hashtable)JSON.JsonDecode("{\"gold\":120,\"time\":1700000000000,\"rate\":1.5,\"ok\":true,\"list\":[\"a\",null]}");
        Assert.IsType<int>(ht["gold"]);
        Assert.IsType<long>(ht["time"]);
        Assert.Equal(1.5, ht["rate"]);
        Assert.Equal(true, ht["ok"]);
        Assert.Equal(new ArrayList { "a", null }, (ArrayList)ht["list"]);
        // Truncated text gives null rather than throwing.
        Assert.Null(JSON.JsonDecode("{\"gold\":"));
        // Encoding and then decoding again must keep the int and long types.
        Hashtable back = (Hashtable)JSON.JsonDecode(JSON.JsonEncode(ht));
        Assert.Equal(120, back["gold"]);
        Assert.Equal(1700000000000L, back["time"]);
    }

    [Fact]
    public void ConfigKeysKeepTheFileOrder()
    {
        ConfigOperator co = new ConfigOperator();
        // The line without '=' is skipped, and spaces around '=' are trimmed. The second Level2
        // replaces the value, but the key keeps its first position.
        co.Read("Level2 = x\nno value here\nLevel1=y\nLevel2=z", true);
        Assert.Equal(new[] { "Level2", "Level1" }, co.GetKeys());
        Assert.Equal("z", co.GetStringValue("Level2"));
        Assert.Equal(string.Empty, co.GetStringValue("Level3"));
    }

    /// <summary>
    /// Exposes the protected queue calls of SynState and logs when each run finishes.
    /// </summary>
    class Steps : SynState
    {
        public List<string> m_log = new List<string>();
        public Steps() : base(null) { }

        public void Run(string id, params Action<Steps>[] ops)
        {
            clearOp();
            foreach (Action<Steps> op in ops)
                addOp(() => op(this));
            beginSyn(id);
        }
        public void Next() { moveNext(); }
        /// <summary>
        /// The error has to be set before moveNext so that the queue ends the run instead of
        /// starting the next step.
        /// </summary>
        public void Fail(string error) { m_error = error; moveNext(); }
        protected override void onSynFinish(string id) { m_log.Add("finish " + id + " " + m_error); }
    }

    [Fact]
    public void SyncQueueEndsOnErrorAndStopsWithoutFinishing()
    {
        Steps s = new Steps();
        // Step 1 logs and advances. Step 2 fails with "net", which finishes run "a", so step 3
        // never runs.
        s.Run("a", x => { x.m_log.Add("1"); x.Next(); }, x => x.Fail("net"), x => x.m_log.Add("3"));
        Assert.Equal(new[] { "1", "finish a net" }, s.m_log);
        Assert.True(s.IsError);

        // A step waiting for its answer is stopped: the late answer goes nowhere.
        s.m_log.Clear();
        // Step 1 does not call Next, so the queue stays on it until stop.
        s.Run("b", x => x.m_log.Add("1"), x => x.m_log.Add("2"));
        s.stop();
        s.Next();
        Assert.Equal(new[] { "1" }, s.m_log);

        // A new run starts clean after a stop.
        s.Run("c", x => x.Next());
        // Index 0 still holds "1" from run "b". The empty error shows that the stop cleared "net".
        Assert.Equal("finish c ", s.m_log[1]);
        Assert.False(s.IsError);
    }

    class Probe : UIMessageBox
    {
        public static List<string> s_calls = new List<string>();
        public override void OnCreate() { s_calls.Add("create"); base.OnCreate(); }
        /// <summary>
        /// Records activeSelf, which shows whether the object is still inactive before showing and
        /// active once shown.
        /// </summary>
        public override void OnPreShow() { s_calls.Add("preshow " + mUIObject.activeSelf); }
        public override void OnShow() { s_calls.Add("show " + mUIObject.activeSelf); }
        public override void OnHide() { s_calls.Add("hide"); base.OnHide(); }
    }

    [Fact]
    public void WindowLifeCycleAndButtons()
    {
        Probe.s_calls.Clear();
        Probe box = UIWindowManager.Singleton.CreateWindow<Probe>("UIMessageBox", UIWindowManager.Anchor.Center, false, true);
        Assert.Same(box, UIWindowManager.Singleton.GetUIWindow("UIMessageBox"));
        Assert.False(box.Visible);

        bool ok = false;
        box.ShowWindow();
        box.SetFunc(() => ok = true, null);
        box.GetChildComponent<UIButton>("OKBtn").OnClick();
        Assert.True(ok);
        Assert.Equal(UIWindow.UIWindowState.Hided, box.uiWindowState);
        Assert.False(box.mUIObject.activeSelf);
        // Create comes first, PreShow sees the object inactive, Show sees it active, and OK leads
        // to hide.
        Assert.Equal(new[] { "create", "preshow False", "show True", "hide" }, Probe.s_calls);

        // A level load clears the windows.
        Application.LoadLevel("login");
        // The level load only takes effect on the next engine step.
        Engine.Step();
        Assert.Null(UIWindowManager.Singleton.GetUIWindow("UIMessageBox"));
    }

    [Fact]
    public void WaitRunsOutAfterItsSeconds()
    {
        UIWait wait = UIWindowManager.Singleton.CreateWindow<UIWait>(false, true);
        // Starting from Success proves that the callback really set TimeOut.
        KiiState got = KiiState.Success;
        wait.StartWaitWithParam(5, "wait", state => got = state, null);
        // With 5 seconds, the wait is still visible after 149 frames and hidden by frame 151, so
        // it runs out at about frame 150.
        Engine.RunFrames(149);
        Assert.True(wait.Visible);
        Engine.RunFrames(2);
        Assert.False(wait.Visible);
        Assert.Equal(KiiState.TimeOut, got);
    }
}
