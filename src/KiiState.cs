/// <summary>
/// Result of an email account call. The names double as localization keys for the message
/// shown on failure.
/// </summary>
public enum KiiState
{
    Success,
    BindEmailSuccess,
    LoginFailed,
    BindEmailFailed,
    NetworkError,
    TimeOut
}
