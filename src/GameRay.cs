using UnityEngine;

/// <summary>
/// The level's touch input object in the main scene; StartGame turns it on and the map turns it
/// off.
/// </summary>
public class GameRay : MonoBehaviour
{
    public static GameRay Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
