using System;

/// <summary>
/// A Facebook friend who also plays, as the server reports them. Saved with the user.
/// </summary>
[Serializable]
public class StateFriend
{
    public int id;
    public string name;
    public string fbId;
    public string country;
    public int xpLevel;

    public StateFriend()
    {
    }

    public void Fill(ApiStructures.User u)
    {
        id = u.id;
        name = u.name;
        fbId = u.fb_id;
        country = u.country_code;
        xpLevel = u.xp_level;
    }

    public static StateFriend CreateFromUser(ApiStructures.User u)
    {
        StateFriend e = new StateFriend();
        e.Fill(u);
        return e;
    }
}
