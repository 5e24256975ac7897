/// <summary>
/// Axes along which an elevator's image is mirrored at the end of each direction.
/// </summary>
public enum FlipFacing
{
    None,
    X,
    Y,
    Both
}
