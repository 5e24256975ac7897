/*
 * Counts player deaths outside replays and cutscenes in a PlayerPrefs integer keyed by iD, and
 * buffers completion once the count reaches playerDeathsMax.
 */
using UnityEngine;

class PlayerDeathsAchievement : AchievementBase
{
    private string prefsKey = "PlayerDeaths.";
    public string inID;
    private int playerDeathsCurrent;
    public int playerDeathsMax = 50;

    public override void Init()
    {
        iD = inID;
        CheckIfCompleted();
    }

    protected override void CheckIfCompleted(bool showNotificationIfCompleted = false)
    {
        if (PlayerPrefs.GetInt(prefsPrefix + iD, 0) == 2)
        {
            completed = true;
            bufferDone = true;
            AchievementsManager.Instance.UpdateCount();
            return;
        }
        // Reloads the count from storage, so the field only mirrors PlayerPrefs.
        playerDeathsCurrent = PlayerPrefs.GetInt(prefsKey + iD, 0);
        if (playerDeathsCurrent >= playerDeathsMax)
        {
            CompleteTheAchievementBuffered();
        }
    }

    public override void PlayerEvent(object sender, PlayerEvent e)
    {
        if (LoadManager.Instance.currentSceneData == null ||
            LoadManager.Instance.currentSceneData.levelSettings == null)
        {
            return;
        }

        if (Completed() ||
            LevelLifecycleManager.IsReplay() || 
            LoadManager.Instance.currentSceneData.levelSettings.isCutscene)
        {
            return;
        }

        if (e.type == global::PlayerEvent.Type.PlayerDied)
        {
            // Example with the default max of 50: a stored 49 becomes 50 here, and the check below
            // buffers completion.
            PlayerPrefs.SetInt(prefsKey + iD, PlayerPrefs.GetInt(prefsKey + iD, 0) + 1);
            CheckIfCompleted(true);
        }
    }

    public override void ResetProgress()
    {
        base.ResetProgress();
        playerDeathsCurrent = 0;
        // Deleting the counter key makes the next read start from 0.
        PlayerPrefs.DeleteKey(prefsKey+iD);
    }
}
