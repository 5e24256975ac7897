/// <summary>
/// Helium packs by their place in the price-sorted list; the cheapest is 0.
/// </summary>
public enum HeliumEntryType
{
    Smallest,
    Small,
    Medium,
    Large,
    Larger,
    Largest
}
