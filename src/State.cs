/*
 * Base for game states with lifecycle hooks. InitState and DeInitState forward to the overridable
 * DoInitState and DoDeInitState, and every other hook does nothing unless a subclass overrides it.
 */
using UnityEngine;

public abstract class State
{
    protected State() {}

    public void InitState()
    {
        this.DoInitState();
    }

    public void DeInitState()
    {
        this.DoDeInitState();
    }

    public virtual void Update() { }

    public virtual void FixedUpdate() { }

    public virtual void OnGUI() { }

    public virtual void DoInitState()
    {
    }

    public virtual void DoDeInitState()
    {
    }

    public virtual void OnLoadLevel()
    {
    }

    public virtual void OnPauseGame()
    {
    }

    public virtual void OnQuitGame()
    {
    }

    public virtual void OnResume()
    {
    }

    public virtual void OnBackKey()
    {
    }    
}
