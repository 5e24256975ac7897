/// <summary>
/// Buffers completion when a replay finishes in a level that is neither a cutscene nor a tutorial,
/// and skips the check when scene data or level settings are missing; the manager flushes it right
/// after dispatching ReplayFinished.
/// </summary>
public class CheatersAchievement : AchievementBase
{
    public override void Init()
    {
        iD = "WatchAReplay";
        CheckIfCompleted();
    }

    public override void LevelEvent(object sender, LevelEvent e)
    {
        if (Completed())
        {
            return;
        }
        if (LoadManager.Instance.currentSceneData == null ||
            LoadManager.Instance.currentSceneData.levelSettings == null ||
            LoadManager.Instance.currentSceneData.levelDynamicData.isCutscene ||
            LoadManager.Instance.currentSceneData.levelData.isTutorial)
        {
            return;
        }

        if (e.type == global::LevelEvent.Type.ReplayFinished)
        {
            CompleteTheAchievementBuffered();
        }
    }
}
