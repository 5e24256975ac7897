/// <summary>
/// Notification kinds for arena, daily and rank events. Undefined is 0.
/// </summary>
public enum StateNotificationType
{
    Undefined,
    ArenaRankChange,
    ArenaEnd,
    ArenaStart,
    ArenaPercentileChange,
    DailyChallenge,
    DailyReward,
    LevelRankChange,
}
