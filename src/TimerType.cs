/// <summary>
/// Timer direction, CountDown or CountUp. CountDown is the default.
/// </summary>
public enum TimerType
{
    CountDown, CountUp
}
