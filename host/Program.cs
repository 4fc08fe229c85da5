// The start: does the engine host's part and no more. It makes the launch scene's object
// GlobalObject, with CapsAppLaugher and its KiiInitializeBehaviour, and runs the frame loop.
using UnityEngine;
using KiiCorp.Cloud.Unity;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 150;
        Engine.Reset();
        Engine.LevelLoaded = Scenes.Build;
        CreateGlobalObject();
        Engine.RunFrames(frames);
        Debug.Log("Host: ran " + Time.frameCount + " frames, level '" + Application.loadedLevelName + "'");
        return 0;
    }

    // The launch scene as the engine would load it: fields are set before Awake runs.
    public static CapsAppLaugher CreateGlobalObject()
    {
        GameObject global = new GameObject("GlobalObject");
        global.SetActive(false);
        CapsAppLaugher launcher = global.AddComponent<CapsAppLaugher>();
        launcher.m_kiiInit = global.AddComponent<KiiInitializeBehaviour>();
        launcher.m_runner = launcher;
        launcher.m_atlas = new AtlasSwitch[0];
        // The launch scene's settings and debug switches, kept with the launcher across loads.
        Scenes.Child(global, "cheat").AddComponent<CheatManager>();
        Scenes.Child(global, "ReleaseSetting").AddComponent<ReleaseSetting>();
        global.SetActive(true);
        return launcher;
    }
}
