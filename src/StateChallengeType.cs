/// <summary>
/// Used for the challenge api calls.
/// </summary>
public enum StateChallengeType
{
    /// <summary>
    /// Undefined is 0, so an unset challenge type reads as Undefined.
    /// </summary>
    Undefined,
    
    AllCoins,
    SuperParTime
}
