/// <summary>
/// The price of a product: an amount in one currency.
/// </summary>
public class StatePrice
{
    public int id;
    public int amount;
    public StateCurrencyType currencyType;

    public StatePrice()
    {
    }

    /// <summary>
    /// A currency name the server sends that is not known becomes Undefined.
    /// </summary>
    public void Fill(ApiStructures.Price p)
    {
        id = p.id;
        amount = p.amount;
        currencyType = StateCurrency.GetTypeFromString(p.currency_type);
    }

    /// <summary>
    /// The currency type goes back to its server name, and an Undefined type is sent as an empty
    /// string.
    /// </summary>
    public ApiStructures.Price GetApiPrice()
    {
        ApiStructures.Price p = new ApiStructures.Price();
        p.id = id;
        p.amount = amount;
        p.currency_type = StateCurrency.GetStringFromType(currencyType);
        return p;
    }

    /// <summary>
    /// Builds and fills a new price in one step.
    /// </summary>
    public static StatePrice CreateFromPrice(ApiStructures.Price p)
    {
        StatePrice e = new StatePrice();
        e.Fill(p);
        return e;
    }
}
