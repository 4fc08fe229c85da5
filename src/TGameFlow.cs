// State of the running stage; items can be used only while it is Playing.
public enum TGameFlow
{
    EGameState_Ready,
    EGameState_Playing
}
