/*
 * Buffers completion when the won level's name equals targetLevelName, ignoring replays, cutscenes
 * and missing scene data; the manager flushes it right after the LevelWon event.
 */
using UnityEngine;

public class LevelFinishedAchievement : AchievementBase
{
    [HideInInspector]
    public string targetLevelName;
    public string inID;
    public override void Init()
    {
        iD = inID;
        CheckIfCompleted();
    }

    public override void LevelEvent(object sender, LevelEvent e)
    {
        if (Completed() || LevelLifecycleManager.IsReplay())
        {
            return;
        }
        if (LoadManager.Instance.currentSceneData == null ||
            LoadManager.Instance.currentSceneData.levelSettings == null ||
            LoadManager.Instance.currentSceneData.levelDynamicData.isCutscene)
        {
            return;
        }
        if (e.type == global::LevelEvent.Type.LevelWon)
        {
            // A win in any other level is ignored.
            if(targetLevelName != LoadManager.Instance.currentSceneData.levelSettings.levelName)
            {
                return;
            }
            CompleteTheAchievementBuffered();
        }
    }
}
