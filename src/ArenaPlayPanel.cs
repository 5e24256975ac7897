using DG.Tweening;
using UnityEngine;

public class ArenaPlayPanel : PlayPanel
{
    protected override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
#if UNITY_ANDROID && !UNITY_EDITOR
            && CanProcessEscape()
#endif
            )
        {
            
        }

        if (Input.GetMouseButtonDown(2))
        {
            if (panelShownAndReady)
            {
                RestartLevel();
            }
        }
    }

    public override void RestartLevel()
    {
        MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.OnArenaRestart();
        MultipleObjectsOnSingleton<SoundManager, MusicManager>.Instance.StartMusicSwitch(false);
        SingletonBase<LoadManager>.Instance.RestartCurrentLevel(PlayMode.Arena, true, true, SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode);
    }
}
