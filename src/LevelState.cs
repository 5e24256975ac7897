/// <summary>
/// The states a level passes through; INVALID is the default value.
/// </summary>
public enum LevelState
{
    INVALID,
    MainMenu,
    PreIntro,
    Intro,
    ReadyToStart,
    Playing,
    Paused,
    Outro,
    Stopped
}
