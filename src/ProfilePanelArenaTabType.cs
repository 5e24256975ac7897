/// <summary>
/// Arena tabs of the profile panel; Undefined is the default value.
/// </summary>
public enum ProfilePanelArenaTabType
{
    Undefined,
    History,
    Points
}
