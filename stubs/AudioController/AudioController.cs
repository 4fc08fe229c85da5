// Stand-in for the AudioToolkit's AudioController: nothing is heard; it keeps the names it was given.
using UnityEngine;

public static class AudioController
{
    public static string m_musicName;
    public static string m_soundName;

    public static void PlayMusic(string audioID)
    {
        m_musicName = audioID;
    }

    public static void Play(string audioID)
    {
        m_soundName = audioID;
    }
}
