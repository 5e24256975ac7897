/*
 * Shows the details of the active daily challenge after a failed attempt and lets the player
 * restart it. Init runs on Start and fills the texts. It uses the format strings that
 * DailyChallengesPanel exposes, so all challenge panels word challenges the same way.
 */
using UnityEngine;
using TMPro;

public class DailyChallengeFailPanel : UIPanelBase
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
        // Challenge types other than these two leave the description and type texts unchanged.
        switch (challenge.type)
        {
            case StateChallengeType.AllCoins:
                questDescription.text = string.Format(DailyChallengesPanel.allCoinsText, levelData.displayName, challenge.level.allCoinsParTime);
                questType.text = "All coins challenge";
                break;
            case StateChallengeType.SuperParTime:
                // The shown limit is rounded up to whole seconds, e.g. parTime 41 with a 0.75
                // multiplier gives 30.75, which shows as 31.
                questDescription.text = string.Format(DailyChallengesPanel.superParTimeText, levelData.displayName, (int)Mathf.Ceil(challenge.level.parTime * SingletonBase<AppStateManager>.Instance.GetSettingsList().GetParTimeMultiplier()));
                questType.text = "Speed run challenge";
                break;
        }
    }

    public void RestartLevel()
    {
        // Ignores presses until the panel has finished showing, so a restart cannot start during
        // the transition.
        if (!panelShownAndReady) return;

        SingletonBase<LoadManager>.Instance.RestartCurrentLevel(PlayMode.Solo, true, true, LevelPlayMode.DailyChallenge);
    }
}
