/// <summary>
/// Enumeration containing all the current types of boxes obtainable
/// </summary>
public enum StateBoxType
{
    /// <summary>
    /// Undefined is 0, the value of any field that was never set.
    /// </summary>
    Undefined,
    DailyReward,
    Level2Box,
    NormalBox,
    EpicBox,
    FirstYellow,
    FirstRed,
    FirstGreen,
    FirstBlue,
    ArenaTier1,
    ArenaTier2,
    ArenaTier3,
    ArenaTier4,
    ArenaTier5
}
