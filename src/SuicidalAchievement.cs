/// <summary>
/// Buffers completion the first time the player dies in a tutorial level outside Arena play mode
/// and outside replays; missing scene data or level settings mean no completion.
/// </summary>
public class SuicidalAchievement : AchievementBase
{
    public override void Init()
    {
        iD = "SuicidalTendencies";
        CheckIfCompleted();
    }

    public override void PlayerEvent(object sender, PlayerEvent e)
    {
        if(Completed() || LevelLifecycleManager.IsReplay())
        {
            return;
        }
        if (e.type == global::PlayerEvent.Type.PlayerDied)
        {
            if (LoadManager.Instance.currentSceneData != null &&
                LoadManager.Instance.currentSceneData.levelSettings != null &&
                LoadManager.Instance.currentSceneData.levelSettings.isTutorial &&
                LoadManager.Instance.currentSceneData.playMode != PlayMode.Arena)
            {
                CompleteTheAchievementBuffered();
            }
        }
    }
}
