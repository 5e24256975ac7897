/*
 * Adds up the time spent in non-replay, non-cutscene levels in a PlayerPrefs float and buffers
 * completion once the total reaches playedSecondsMax. A session runs from GameStart to the next
 * LevelLost, LevelWon or LevelExit in the same level. The total survives restarts, and
 * CheckIfCompleted reloads it from storage on every call.
 */
using UnityEngine;

public class GamePlayedAchievement : AchievementBase
{
    /// <summary>
    /// A fixed key without iD, so every instance of this class reads and writes the same total.
    /// </summary>
    private string prefsKey = "currentSeconds";
    private float playedSecondsCurrent;
    /// <summary>
    /// 7200 seconds is two hours of play.
    /// </summary>
    public float playedSecondsMax = 7200f;
    /// <summary>
    /// -1 marks that no session is running.
    /// </summary>
    private float lastGameStartedTime = -1f;
    private string lastLevelName = null;
    public override void Init()
    {
        iD = "GamePlayed2";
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
        playedSecondsCurrent = PlayerPrefs.GetFloat(prefsKey, 0);
        if (playedSecondsCurrent >= playedSecondsMax)
        {
            CompleteTheAchievementBuffered();
        }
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

        if (e.type == global::LevelEvent.Type.GameStart)
        {
            lastGameStartedTime = Time.time;
            lastLevelName = LoadManager.Instance.currentSceneData.levelSettings.levelName;
        }
        else if (e.type == global::LevelEvent.Type.LevelLost || e.type == global::LevelEvent.Type.LevelWon || e.type == global::LevelEvent.Type.LevelExit)
        {
            if (lastGameStartedTime == -1f)
            {
                return;
            }
            // If the level changed since GameStart, the session is discarded rather than counted.
            if(string.IsNullOrEmpty(lastLevelName) || lastLevelName != LoadManager.Instance.currentSceneData.levelSettings.levelName)
            {
                lastLevelName = null;
                lastGameStartedTime = -1f;
                return;
            }
            // Example: GameStart at Time.time 100 and LevelWon at 400 add 300 seconds. The clamp
            // keeps the added amount from going negative.
            float playedSoFar = Mathf.Clamp(Time.time - lastGameStartedTime, 0, float.MaxValue);
            playedSecondsCurrent += playedSoFar;
            PlayerPrefs.SetFloat(prefsKey, playedSecondsCurrent);
            PlayerPrefs.Save();
            lastLevelName = null;
            lastGameStartedTime = -1f;
            CheckIfCompleted(true);
        }
    }

    public override void ResetProgress()
    {
        base.ResetProgress();
        playedSecondsCurrent = 0f;
        PlayerPrefs.DeleteKey(prefsKey);
    }
}
