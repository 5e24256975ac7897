/// <summary>
/// Currency kinds. Undefined is 0, the default for unset values.
/// </summary>
public enum StateCurrencyType
{
    Undefined,
    Soft,
    Hard,
    ArenaTicket
}
