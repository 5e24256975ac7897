/// <summary>
/// Tabs of the profile panel; inspector buttons pass them as ints, so the order is fixed.
/// </summary>
public enum ProfilePanelTabType
{
    Bio,
    Bestest,
    Opera,
    Trophies,
    Arena
}
