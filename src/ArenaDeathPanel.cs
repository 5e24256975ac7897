/*
 * Adds arena actions to the death panel: restarting the current level as an arena run, or watching
 * its replay, with both calls passing true.
 */
using DG.Tweening;
using UnityEngine;

public class ArenaDeathPanel : DeathPanel
{

    public void RestartArenaLevel()
    {
        LoadManager.Instance.RestartCurrentLevel(PlayMode.Arena, true);
    }
    
    public void DoArenaReplay()
    {
        LoadManager.Instance.WatchReplayOnCurrentLevel(PlayMode.ArenaReplay, true);
    }
}
