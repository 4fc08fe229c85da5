// Kind of a reward code's reward; the server sends it as a number.
public enum RewardType
{
    None
}
