/// <summary>
/// Experience shown by the xp overlay: the limits of the current and next levels, the points held
/// before the gain and the points gained.
/// </summary>
public class XPParams
{
    public int currentLevelLimit;
    public int nextLevelLimit;
    public int nextNextLevelLimit;
    public int xpCurrent;
    public int xpGained;
    public int nextLevelNumber;

    public XPParams()
    {
    }
}
