/// <summary>
/// What a user sync asks of the server; the names are sent as the "action" value.
/// </summary>
public enum LoginAction
{
    login,
    change,
    bind,
    logout,
    force
}
