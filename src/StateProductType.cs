/// <summary>
/// Purchasable product kinds. Undefined is the zero default.
/// </summary>
public enum StateProductType
{
    Undefined,
    Skin,
    ArenaTicketPack,
    ArenaRetries,
    LevelSkip,
    CurrencyPack
}
