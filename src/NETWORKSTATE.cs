/// <summary>
/// Sign-in state of the legacy leaderboard account.
/// </summary>
public enum NETWORKSTATE
{
    /// <summary>
    /// Before the account is looked up.
    /// </summary>
    INIT,
    /// <summary>
    /// No account yet.
    /// </summary>
    NOUSER,
    /// <summary>
    /// An account was read from PlayerPrefs and is not yet checked with the server.
    /// </summary>
    PREFUSER,
    /// <summary>
    /// An account made while offline, kept only on the device.
    /// </summary>
    LOCALLOGGEDIN,
    LOGGEDIN
}
