/*
 * Buffers completion when the same checkpoint is activated respawnsMax times in a row, outside
 * replays and cutscenes; the streak is kept only in memory and is lost on restart.
 */
using UnityEngine;

public class RespawnOnSameChekpointAchievement : AchievementBase
{
    public int respawnsMax = 30;
    public string inID;
    private Checkpoint lastCheckpointActivated;
    private int respawns = 0;
    public override void Init()
    {
        iD = inID;
        CheckIfCompleted();
    }

    public override void PlayerEvent(object sender, PlayerEvent e)
    {
        // && binds tighter than ||, so the cutscene test applies only when levelSettings is not
        // null.
        if (Completed() || 
            LevelLifecycleManager.IsReplay() ||
            LoadManager.Instance.currentSceneData.levelSettings != null &&
            LoadManager.Instance.currentSceneData.levelSettings.isCutscene)
        {
            return;
        }
        if (e.type == global::PlayerEvent.Type.CheckPointActivated)
        {
            if(e.param == null ||
                !(e.param is Checkpoint))
            {
                return;
            }
            Checkpoint cp = e.param as Checkpoint;
            // Example: activations A, A, B give a streak of 1, 2, then 1, because a different
            // checkpoint restarts the count.
            if(lastCheckpointActivated != cp || 
                lastCheckpointActivated == null)
            {
                lastCheckpointActivated = cp;
                respawns = 1;
            }
            else
            {
                respawns++;
                if(respawns >= respawnsMax)
                {
                    CompleteTheAchievementBuffered();
                }
            }
        }
    }
}
