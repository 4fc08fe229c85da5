/// <summary>
/// What a friend request asks for.
/// </summary>
public enum AskFrinedType
{
    heart,
    key
}
