/// <summary>
/// The legacy highscore tabs. Saved as an int in PlayerPrefs "HighscoreActiveType" and cast from
/// tab numbers, so the values are fixed; world is 0, the default.
/// </summary>
public enum HighscoreType
{
    world = 0,
    region = 1,
    friends = 2
}
