/// <summary>
/// The arena moments ArenaLevelManager.SendArenaAnalytic reports. Finish is one run ending,
/// FullFinish the arena summary showing after the runs of an entry.
/// </summary>
public enum ArenaAnalyticType
{
    Play,
    Death,
    Paused,
    Exit,
    RegularExit,
    VideoWatchExit,
    Restart,
    Replay,
    Finish,
    FullFinish
}
