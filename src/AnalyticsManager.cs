/// <summary>
/// The analytics service object, created at start and kept across scenes. The events themselves
/// are queued and sent by ApiAnalytic.
/// </summary>
public class AnalyticsManager : SingletonBase<AnalyticsManager>
{
}
