/// <summary>
/// Which scene a NewLevelRequest loads.
/// </summary>
public enum NewScene
{
    Current,
    ThisLevel,
    NextLevel,
    SpecificLevel,
    MainMenu
}
