/// <summary>
/// Kinds of achievement trigger; unlocking every level is the only one.
/// </summary>
public enum AchievementTriggerType
{
    UnlockAllLevels
}
