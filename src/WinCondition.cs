/// <summary>
/// Level win conditions. CarrotPickup is 0 and thus the default.
/// </summary>
public enum WinCondition
{
    CarrotPickup, CoinRun, CrossFinishLine, TOUCH_WIN, CollectAll, Touch
}
