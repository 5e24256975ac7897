/// <summary>
/// Whose arena time is meant: the player's own, the best, a friend's or the country's.
/// </summary>
public enum ArenaTimeType
{
    Player,
    Best,
    Friend,
    Country
}
