/// <summary>
/// Tabs of the shop; inspector buttons pass them as ints, so the order is fixed.
/// </summary>
public enum ShopTabType
{
    Undefined,
    All,
    Bomb,
    Helium,
    Skins,
    Special,
    Tickets
}
