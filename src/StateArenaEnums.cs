public enum StateArenaType
{
    /// <summary>
    /// Undefined is 0, so an unset field reads as Undefined.
    /// </summary>
    Undefined,
    Speedrun
}

/// <summary>
/// This is mainly used by our client
/// </summary>
public enum StateArenaState
{
    /// <summary>
    /// NotStarted is 0, so a value never assigned starts as NotStarted.
    /// </summary>
    NotStarted,
    Open,
    Closed
}
