/// <summary>
/// The players a ranking compares with. Saved as an int in PlayerPrefs "RankScope" and cast from
/// ints sent by UI buttons, so the values are fixed; Global is 0, the default.
/// </summary>
public enum RankScope
{
    Global = 0,
    Country = 1,
    Friends = 2
}
