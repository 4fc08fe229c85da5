/// <summary>
/// What the map is doing; while it animates or moves the head, input and camera easing wait.
/// </summary>
public enum MapState
{
    idle,
    animation,
    headMove
}
