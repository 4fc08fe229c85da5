/// <summary>
/// The three things UIBuff waits for before it flies the pre-game items in.
/// </summary>
public enum ShowBuffFlag
{
    TargetShown,
    BoardReady,
    HeadReady
}
