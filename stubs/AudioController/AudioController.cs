// Stand-in for the AudioToolkit's AudioController: nothing is heard.
public static class AudioController
{
    public static void PlayMusic(string audioID)
    {
    }

    public static void Play(string audioID)
    {
    }
}
