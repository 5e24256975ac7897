/// <summary>
/// Play modes of a level; Undefined is zero, the default value.
/// </summary>
public enum LevelPlayMode
{
    Undefined,
    Rehearsal,
    RabbitRush,
    DailyChallenge
}
