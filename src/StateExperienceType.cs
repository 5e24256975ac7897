/// <summary>
/// Experience kinds. Boost is 10, so ExpTest's explicit 11 duplicates nothing.
/// </summary>
public enum StateExperienceType
{
    Undefined,
    TestExp,
    CoinQuest,
    RespawnQuest,
    TimeQuest,
    AllQuest,
    LevelFinish,
    ArenaFinish,
    Death,
    RabbitRushFinish,
    Boost,
    ExpTest = 11
}
