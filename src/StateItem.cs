using System;

/// <summary>
/// An item in the player's inventory. No item type is defined yet, so every item reads as
/// Undefined.
/// </summary>
[Serializable]
public class StateItem
{
    public int id;
    public StateItemType type;
    public string expiresAt;
    public int amount;

    public StateItem()
    {
    }

    /// <summary>
    /// Undefined, the only type, has no server name.
    /// </summary>
    public static string GetStringFromType(StateItemType type)
    {
        return string.Empty;
    }

    public static StateItemType GetTypeFromString(string type)
    {
        return StateItemType.Undefined;
    }

    public void Fill(ApiStructures.Item i)
    {
        id = i.id;
        type = GetTypeFromString(i.type);
        expiresAt = i.expires_at;
        amount = i.amount;
    }

    public static StateItem CreateFromItem(ApiStructures.Item i)
    {
        StateItem e = new StateItem();
        e.Fill(i);
        return e;
    }
}
