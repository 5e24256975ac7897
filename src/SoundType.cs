/// <summary>
/// Splits sounds into Music and Sfx; Music is the zero default.
/// </summary>
public enum SoundType
{
    Music, Sfx
}
