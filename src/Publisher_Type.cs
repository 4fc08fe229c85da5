// Publisher ids as ArkConfig.GetPublisher returns them (int), so they serve as case labels:
// 3 is Leo (LeoPublisher), 4 the Zalsarix Middle East publisher.
public static class Publisher_Type
{
    public const int LEO = 3;
    public const int MI = 4;
}
