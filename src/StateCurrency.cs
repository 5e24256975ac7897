using System;

/// <summary>
/// One of the player's currencies: soft (gold), hard (helium) or arena tickets. Listeners hear of
/// every Fill, so amount widgets follow the server's totals.
/// </summary>
[Serializable]
public class StateCurrency
{
    public int id;
    public StateCurrencyType type;
    public int amount;

    [field: NonSerialized]
    private event Action OnUpdate;

    public StateCurrency()
    {
    }

    public StateCurrency(StateCurrencyType inType)
    {
        type = inType;
    }

    /// <summary>
    /// Server name for a currency type. Undefined gives an empty string, and unknown strings come
    /// back as Undefined.
    /// </summary>
    public static string GetStringFromType(StateCurrencyType type)
    {
        switch (type)
        {
            case StateCurrencyType.Soft:
                return "soft";
            case StateCurrencyType.Hard:
                return "hard";
            case StateCurrencyType.ArenaTicket:
                return "arena_ticket";
            default:
                return string.Empty;
        }
    }

    public static StateCurrencyType GetTypeFromString(string type)
    {
        switch (type)
        {
            case "soft":
                return StateCurrencyType.Soft;
            case "hard":
                return StateCurrencyType.Hard;
            case "arena_ticket":
                return StateCurrencyType.ArenaTicket;
            default:
                return StateCurrencyType.Undefined;
        }
    }

    public void AddUpdateListener(Action listener)
    {
        OnUpdate += listener;
    }

    public void RemoveUpdateListener(Action listener)
    {
        OnUpdate -= listener;
    }

    public void Fill(ApiStructures.Currency c)
    {
        id = c.id;
        type = GetTypeFromString(c.type);
        amount = c.amount;

        Action handler = OnUpdate;
        if (handler != null)
        {
            handler();
        }
    }

    public ApiStructures.Currency GetApiCurrency()
    {
        ApiStructures.Currency c = new ApiStructures.Currency();
        c.id = id;
        c.type = GetStringFromType(type);
        c.amount = amount;
        return c;
    }

    public static StateCurrency CreateFromCurrency(ApiStructures.Currency c)
    {
        StateCurrency e = new StateCurrency();
        e.Fill(c);
        return e;
    }
}
