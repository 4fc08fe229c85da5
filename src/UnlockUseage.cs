// How the current stage was unlocked: normally, or with the unlock search's items.
public enum UnlockUseage
{
    none,
    item
}
