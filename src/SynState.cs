using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A queue of steps run one after another. Each step calls moveNext itself, at once or from its
/// SDK callback. An error (m_error set before moveNext) or the end of the queue finishes the run
/// with onSynFinish; stop() ends it with no finish call.
/// </summary>
public class SynState
{
    protected string m_error = string.Empty;

    private List<Action> m_ops = new List<Action>();
    private int m_index = 0;
    private string m_synId = string.Empty;
    private bool m_running = false;   // between beginSyn and the finish or stop
    private bool m_stepping = false;  // a moveNext loop is on the stack
    private bool m_pending = false;   // a step asked to go on while the loop was busy

    // LoginManager hands on its coroutine runner; no step here needs it.
    public SynState(MonoBehaviour runner)
    {
    }

    public bool IsError
    {
        get { return !string.IsNullOrEmpty(m_error); }
    }

    public string Error
    {
        get { return m_error; }
    }

    protected void clearOp()
    {
        m_ops.Clear();
        m_index = 0;
    }

    // Steps added while a run is going on are appended to it.
    protected void addOp(Action op)
    {
        m_ops.Add(op);
    }

    protected void beginSyn(string id)
    {
        m_synId = id;
        m_error = string.Empty;
        m_index = 0;
        m_running = true;
        moveNext();
    }

    /// <summary>
    /// Runs the next step. A step that calls moveNext at once does not nest: the loop below takes
    /// it, so long queues of quick steps keep a flat stack.
    /// </summary>
    protected void moveNext()
    {
        if (!m_running)
            return;
        m_pending = true;
        if (m_stepping)
            return;
        m_stepping = true;
        while (m_pending && m_running)
        {
            m_pending = false;
            if (IsError || m_index >= m_ops.Count)
            {
                m_running = false;
                try
                {
                    onSynFinish(m_synId);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                continue;
            }
            Action op = m_ops[m_index];
            m_index++;
            try
            {
                op();
            }
            catch (Exception e)
            {
                // A step that throws ends the run as an error instead of leaving it hanging.
                Debug.LogException(e);
                m_error = e.Message;
                m_pending = true;
            }
        }
        m_stepping = false;
    }

    public virtual void stop()
    {
        m_running = false;
        m_pending = false;
    }

    protected virtual void onSynFinish(string id)
    {
    }
}
