using UnityEngine;
using TMPro;

/// <summary>
/// One level in the legacy level select list: number, name, lock, stars and the player's rank.
/// Cutscenes take no number.
/// </summary>
public class LevelResultEntryBetter : MonoBehaviour
{
    public TextMeshProUGUI levelNumber;
    public TextMeshProUGUI levelName;
    public TextMeshProUGUI ranking;
    public GameObject lockedGroup;
    public QuestsWidget questsWidget;

    private LevelDataEntry myLevelData;
    private StateLevelPlay myStateLevelPlay;
    private LevelSelectPanel levelSelectPanel;
    private int sequenceNumber;

    /// <summary>
    /// Advances linearSequenceNumber for a playable level and keeps the result as this level's
    /// number.
    /// </summary>
    public void Init(LevelDataEntry levelData, StateLevelPlay levelPlay, ref int linearSequenceNumber, LevelSelectPanel inLevelSelectPanel)
    {
        myLevelData = levelData;
        myStateLevelPlay = levelPlay;
        levelSelectPanel = inLevelSelectPanel;

        if (!levelPlay.isCutscene)
        {
            linearSequenceNumber++;
        }
        sequenceNumber = linearSequenceNumber;

        UpdateEntry();
    }

    /// <summary>
    /// Redraws from the current play state, which is read again by the level's name.
    /// </summary>
    public void UpdateEntry()
    {
        myStateLevelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(myLevelData.levelName);

        levelName.text = myLevelData.displayName;
        levelNumber.text = myStateLevelPlay.isCutscene ? string.Empty : sequenceNumber.ToString();
        lockedGroup.SetActive(!myStateLevelPlay.unlocked);
        questsWidget.SetLevelStars(myStateLevelPlay.GetLevelStars(), myStateLevelPlay.GetLevelStars());
    }

    public void UpdateRanking(int rank)
    {
        ranking.text = "no." + rank;
    }

    public string GetLevelName()
    {
        return myLevelData.levelName;
    }

    public LevelDataEntry getMyLevelDataEntry()
    {
        return myLevelData;
    }

    /// <summary>
    /// Locked levels ignore the press; input stays off until the level info panel takes over.
    /// </summary>
    public void LevelSelectedButtonPressed()
    {
        if (InputManager.uiInputDisabled || !myStateLevelPlay.unlocked)
            return;

        InputManager.uiInputDisabled = true;
        SoundManager.Play(SoundEventType.Click);

        levelSelectPanel.GoToLevelInfo(new ParamUILevelInfo(myLevelData, FromPanel.LevelSelectPanel));
    }
}
