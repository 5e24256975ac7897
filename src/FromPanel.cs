/// <summary>
/// The panel a level info or reward screen was opened from.
/// </summary>
public enum FromPanel
{
    LevelSelectPanel,
    LevelInfoPanel,
    DeathPanel,
    WinPanel,
    PausePanel,
    ReplayPanel
}
