/// <summary>
/// Reward triggers, including video-watch variants. Undefined is the default.
/// </summary>
public enum StateRewardType
{
    Undefined,
    LevelFinish,
    LevelFinishVideoWatch,
    DailyRewardVideoWatch,
    FirstTimeReward,
    ArenaRefundVideoWatch
}
