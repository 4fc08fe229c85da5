// The items a player buys and uses. The names double as sprite names and as the SMS goods keys.
public enum PurchasedItem
{
    None,
    ItemInGame_Resort,
    ItemInGame_Hammer,
    ItemInGame_HammerBig,
    ItemInGame_TimeStoper,
    ItemInGame_ChocoStoper,
    ItemAfterGame_PlusStep,
    ItemAfterGame_PlusTime,
    ItemAfterGame_AddCountDownNumber,
    ItemPreGame_AddEatColor,
    ItemPreGame_AddStepLimit,
    ItemPreGame_PlusTime,
    ItemPreGame_ExtraScore
}
