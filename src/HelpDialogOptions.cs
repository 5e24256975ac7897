/// <summary>
/// Topics the help dialog can show: daily rewards, story mode or the space arena.
/// </summary>
public enum HelpDialogOptions
{
    DailyRewards,
    StoryMode,
    SpaceArena
}
