/// <summary>
/// The social platforms; the number is what PlayerPrefs "socialplateform" keeps.
/// </summary>
public enum SocialPlatformEnum
{
    Default,
    Facebook,
    KTPlay,
    Twitter,
    Wechat
}
