/// <summary>
/// Quests widget of the level info and pause panels, which can draw the new stars at once.
/// </summary>
public class QuestsWidgetExtended : QuestsWidget
{
    public void SetLevelStars(LevelStars inOldStars, LevelStars inNewStars, bool showNewStars)
    {
        SetLevelStars(inOldStars, inNewStars);
        if (showNewStars)
        {
            DrawStars(newStars);
        }
    }
}
