/// <summary>
/// The shop products that sell one skin, one slot per currency; a slot is null when the skin is not
/// sold for that currency.
/// </summary>
public class StateProductSkinGroup
{
    public int skinId;
    public StateProduct soft;
    public StateProduct hard;
    public StateProduct arenaTicket;

    public StateProductSkinGroup(int inSkinId, StateProduct inSoft, StateProduct inHard, StateProduct inArenaTicket)
    {
        skinId = inSkinId;
        soft = inSoft;
        hard = inHard;
        arenaTicket = inArenaTicket;
    }

    /// <summary>
    /// The skin of the first product present, checked soft, hard, then arena ticket.
    /// </summary>
    public StateSkin GetSkin()
    {
        if (soft != null)
        {
            return soft.skin;
        }
        if (hard != null)
        {
            return hard.skin;
        }
        if (arenaTicket != null)
        {
            return arenaTicket.skin;
        }
        return null;
    }
}
