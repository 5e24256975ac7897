using System;

/// <summary>
/// Client copy of a server level. Par times come from the server as whole seconds.
/// </summary>
[Serializable]
public class StateLevel
{
    public int id;
    public string name;
    public int coins;
    public float parTime;
    public float allCoinsParTime;
    public StateLevelType type;

    public StateLevel()
    {
    }

    public StateLevel(string inName, int inCoins)
    {
        name = inName;
        coins = inCoins;
    }

    /// <summary>
    /// Server name for a level type. Undefined gives an empty string, and unknown strings come back
    /// as Undefined.
    /// </summary>
    public static string GetStringFromType(StateLevelType type)
    {
        switch (type)
        {
            case StateLevelType.Normal:
                return "normal";
            case StateLevelType.Filler:
                return "filler";
            default:
                return string.Empty;
        }
    }

    public static StateLevelType GetTypeFromString(string type)
    {
        switch (type)
        {
            case "normal":
                return StateLevelType.Normal;
            case "filler":
                return StateLevelType.Filler;
            default:
                return StateLevelType.Undefined;
        }
    }

    public void Fill(ApiStructures.Level l)
    {
        id = l.id;
        name = l.name;
        coins = l.coins;
        parTime = l.par_time;
        allCoinsParTime = l.all_coins_par_time;
        type = GetTypeFromString(l.type);
    }

    /// <summary>
    /// Par times are rounded to whole seconds, the unit the server keeps them in.
    /// </summary>
    public ApiStructures.Level GetApiLevel()
    {
        ApiStructures.Level l = new ApiStructures.Level();
        l.id = id;
        l.name = name;
        l.coins = coins;
        l.par_time = (int)Math.Round(parTime);
        l.all_coins_par_time = (int)Math.Round(allCoinsParTime);
        l.type = GetStringFromType(type);
        return l;
    }

    public static StateLevel CreateFromLevel(ApiStructures.Level l)
    {
        StateLevel e = new StateLevel();
        e.Fill(l);
        return e;
    }
}
