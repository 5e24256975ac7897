/// <summary>
/// Level info tabs; their names match two of the LevelPlayMode values.
/// </summary>
public enum LevelInfoTabType
{
    Rehearsal,
    RabbitRush
}
