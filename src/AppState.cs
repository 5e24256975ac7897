using System;

/// <summary>
/// What AppStateManager saves to the app state file. A file whose version differs from the
/// manager's is discarded on load.
/// </summary>
[Serializable]
public class AppState
{
    public int version;
    public StateUser user;
    public StateLevelPlayList levelPlayList;
    public StateInventory inventory;
    public StateArenaList arenas;
    public StateUserSkinList skinList;

    public AppState(StateUser inUser, StateLevelPlayList inLevelPlayList, StateInventory inInventory, StateArenaList inArenas, StateUserSkinList inSkinList)
    {
        user = inUser;
        levelPlayList = inLevelPlayList;
        inventory = inInventory;
        arenas = inArenas;
        skinList = inSkinList;
    }
}
