/// <summary>
/// The Alipay channel build.
/// </summary>
public class AlipaySDK : ChannelPlugin<AlipaySDK>
{
}
