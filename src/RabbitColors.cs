/// <summary>
/// Named colors; Yellow, the first, is the default value.
/// </summary>
public enum RabbitColors
{
    Yellow,
    White,
    Blue,
    Orange,
    Red,
    Black,
    Grey,
    Transparent,
    TransparentWhite,
    Purple,
    Grey137,
    PurpleTweaked
}
