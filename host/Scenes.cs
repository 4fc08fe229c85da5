// The scenes' own objects, made as the engine would when a level loads (no scene files exist):
// scene objects that the code finds by name, and the panels that sat in a scene's UI root.
using UnityEngine;

public static class Scenes
{
    static readonly string[] LoginPanels = { "FacebookPanel", "UICheckTime", "UIChangeDevice", "UITip", "UIPopup", "UIFacebookBind" };

    public static void Build(string level)
    {
        if (level == "login")
        {
            new GameObject("FlowerPartilce").AddComponent<ParticleSystem>();
            AddPanels(LoginPanels);
        }
    }

    static void AddPanels(string[] names)
    {
        foreach (string name in names)
            Object.Instantiate(Resources.Load("UI/" + name));
    }
}
