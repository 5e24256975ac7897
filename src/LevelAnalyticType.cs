/// <summary>
/// The story level moments LevelManager.SendLevelAnalytic reports.
/// </summary>
public enum LevelAnalyticType
{
    Play,
    Checkpoint,
    Death,
    Paused,
    Exit,
    RegularExit,
    VideoWatchExit,
    Restart,
    Replay,
    Finish
}
