/// <summary>
/// Bundles the current arena with its level, the static level data and the player's play record for
/// that level, so AppStateManager can build them once per arena id and reuse the result.
/// </summary>
public class StateArenaDescriptor
{
    public StateArena arena;
    public StateLevel level;
    public LevelDataEntry levelData;
    public StateLevelPlay levelPlay;

    public StateArenaDescriptor(StateArena inStateArena, StateLevel inStateLevel, LevelDataEntry inLevelDataEntry, StateLevelPlay inLevelPlay)
    {
        arena = inStateArena;
        level = inStateLevel;
        levelData = inLevelDataEntry;
        levelPlay = inLevelPlay;
    }
}
