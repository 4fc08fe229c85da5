using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delayed calls on real time. CapsApplication.Update ticks it once a frame; clear drops every
/// pending call when a scene is unloaded.
/// </summary>
public static class Timer
{
    private class DelayFunc
    {
        public float m_time;
        public Action m_func;
    }

    private static List<DelayFunc> m_funcs = new List<DelayFunc>();

    public static float GetRealTimeSinceStartUp()
    {
        return Time.realtimeSinceStartup;
    }

    public static void AddDelayFunc(float delay, Action func)
    {
        DelayFunc f = new DelayFunc();
        f.m_time = GetRealTimeSinceStartUp() + delay;
        f.m_func = func;
        m_funcs.Add(f);
    }

    public static void clear()
    {
        m_funcs.Clear();
    }

    public static void Update()
    {
        float now = GetRealTimeSinceStartUp();
        // Calls added while running wait for a later frame; a clear from inside a call also
        // drops the rest of this frame's due calls, and a throw leaves them for the next frame.
        List<DelayFunc> due = new List<DelayFunc>();
        foreach (DelayFunc f in m_funcs)
        {
            if (f.m_time <= now)
                due.Add(f);
        }
        foreach (DelayFunc f in due)
        {
            if (m_funcs.Remove(f))
                f.m_func();
        }
    }
}
