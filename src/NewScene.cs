/// <summary>
/// Which scene a NewLevelRequest loads.
/// </summary>
public enum NewScene
{
    Current,
    ThisLevel = Current,
    NextLevel,
    SpecificLevel,
    MainMenu
}
