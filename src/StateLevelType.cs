/// <summary>
/// Level kinds Normal and Filler. Undefined is the zero default.
/// </summary>
public enum StateLevelType
{
    Undefined,
    Normal,
    Filler
}
