/*
 * Pause screen for a daily challenge run. It fills the same challenge texts as the fail panel and,
 * like that panel, lets the player restart the challenge level. It can also resume play. Init runs
 * once on Start and reads the currently active challenge from the app state. Resuming asks the
 * level to unpause and then routes to the play panel.
 */
using UnityEngine;
using TMPro;

public class DailyChallengePausePanel : UIPanelBase
{
    public TextMeshProUGUI questTitle;
    public TextMeshProUGUI questDescription;
    public TextMeshProUGUI questType;
    public TextMeshProUGUI rewardAmmount;

    StateUserChallenge challenge;
    LevelDataEntry levelData;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        challenge = SingletonBase<AppStateManager>.Instance.GetChallengeList().GetActiveChallenge();
        levelData = Data.GetLevelDataEntry(challenge.level.name);
        questTitle.text = levelData.displayName;
        switch (challenge.type)
        {
            case StateChallengeType.AllCoins:
                questDescription.text = string.Format(DailyChallengesPanel.allCoinsText, levelData.displayName, challenge.level.allCoinsParTime);
                questType.text = "All coins challenge";
                break;
            case StateChallengeType.SuperParTime:
                // Rounds the scaled par time up, e.g. 40 s times a 0.75 multiplier gives exactly
                // 30.
                questDescription.text = string.Format(DailyChallengesPanel.superParTimeText, levelData.displayName, (int)Mathf.Ceil(challenge.level.parTime * SingletonBase<AppStateManager>.Instance.GetSettingsList().GetParTimeMultiplier()));
                questType.text = "Speed run challenge";
                break;
        }
    }

    public void RestartLevel()
    {
        // Ignores input until the panel is fully shown.
        if (!panelShownAndReady) return;

        SingletonBase<LoadManager>.Instance.RestartCurrentLevel(PlayMode.Solo, true, true, LevelPlayMode.DailyChallenge);
    }

    /// <summary>
    /// Sends the unpause request before the route change, so the level runs again when the play
    /// panel appears.
    /// </summary>
    public virtual void UnpauseLevelAndGoBackOneRoute()
    {
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.UnpauseRequest));
        SingletonBase<Router>.Instance.StartRoute("PLAY_PANEL", null, null);
    }
}
