// Answer to a reward code.
public enum RewardState
{
    GetRewardSuccess,
    CodeNotExist,
    CodeHasBeenUsed
}
