/// <summary>
/// Kinds of fly effect; opening the ball container is the only one.
/// </summary>
public enum FlyEffectCase
{
    OPEN_BALL_CONTAINER
}
