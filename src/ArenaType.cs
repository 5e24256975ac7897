/// <summary>
/// Kinds of arena; Speedrun is the only real kind, and Undefined, as 0, is the default.
/// </summary>
public enum ArenaType
{
    Undefined,
    Speedrun
}
