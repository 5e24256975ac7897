/// <summary>
/// Calling our new UI Panels Enums
/// </summary>
public enum UIPanelTags
{
    /// <summary>
    /// MainMenu is 0, so an unset tag means MainMenu, not None, which is 4.
    /// </summary>
    MainMenu,
    Middle,
    PlayMode,
    AlwaysLoaded,
    None
}
