/// <summary>
/// Priorities for TimeManager.SetMyTimeScale; the highest priority wins.
/// </summary>
public static class TimeRequest
{
    public const int NORMAL = 200;
    public const int PAUSED = 255;
}
