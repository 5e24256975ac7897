/// <summary>
/// Priorities for TimeManager.SetMyTimeScale; the highest priority wins, so pausing (200) and the
/// outro (255) override the play panel's speed.
/// </summary>
public static class OverrideOrder
{
    public const int BasePlayPanel = 100;
}
