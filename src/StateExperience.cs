/// <summary>
/// An experience award the server knows by id; the client reports earned awards by these ids.
/// Boosts exist once per level sequence, e.g. "boost_3" is Boost with boostNumber 3.
/// </summary>
public class StateExperience
{
    private const string boostPrefix = "boost_";

    public int id;
    public int points;
    public StateExperienceType type;
    public int boostNumber;

    public StateExperience()
    {
    }

    /// <summary>
    /// Unknown strings come back as Undefined.
    /// </summary>
    public static StateExperienceType GetTypeFromString(string type)
    {
        switch (type)
        {
            case "test_exp": return StateExperienceType.TestExp;
            case "coin_quest": return StateExperienceType.CoinQuest;
            case "respawn_quest": return StateExperienceType.RespawnQuest;
            case "time_quest": return StateExperienceType.TimeQuest;
            case "all_quest": return StateExperienceType.AllQuest;
            case "level_finish": return StateExperienceType.LevelFinish;
            case "arena_finish": return StateExperienceType.ArenaFinish;
            case "death": return StateExperienceType.Death;
            case "rabbit_rush_finish": return StateExperienceType.RabbitRushFinish;
            case "exp_test": return StateExperienceType.ExpTest;
        }
        if (type != null && type.StartsWith(boostPrefix))
        {
            return StateExperienceType.Boost;
        }
        return StateExperienceType.Undefined;
    }

    public void Fill(ApiStructures.Experience e)
    {
        id = e.id;
        points = e.points;
        type = GetTypeFromString(e.type);
        boostNumber = 0;
        if (type == StateExperienceType.Boost)
        {
            int.TryParse(e.type.Substring(boostPrefix.Length), out boostNumber);
        }
    }

    public static StateExperience CreateFromExperience(ApiStructures.Experience e)
    {
        StateExperience s = new StateExperience();
        s.Fill(e);
        return s;
    }
}
