/*
 * Shows the coins earned at the end of a level, with a rewarded video that multiplies them. In
 * rush mode it also shows the best and last run times and the player's rank in the global, country
 * and friends scopes. PreShow resets state, reads the GoldRecievedParams, computes
 * rewardMultiplier and fills the text arguments. In rush mode it draws ranks from cached rankings
 * and starts WaitForLevelSave, which requests fresh rankings. Those rankings arrive through
 * OnRankingsUpdate and are redrawn with animation. ProceedToLevelInfo and RestartLevel write the
 * coin count and exit type into levelFinishInfo before leaving the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Route parameter that is received in PreShow and passed on to the next route.
/// </summary>
public class GoldRecievedParams : ParamUILevelInfo
{
    /// <summary>
    /// Gold earned in the level. ProceedToLevelInfo overwrites it with the multiplied amount when a
    /// video was watched.
    /// </summary>
    public int ammountRecieved;
    /// <summary>
    /// Set from the soft currency amount just before routing onward.
    /// </summary>
    public int goldCurrent;
}

public class GoldRecieved : UIPanelBase
{
    public GameObject questGroup;
    public GameObject rushGroup;

    /// <summary>
    /// Both widgets are reset to 0 in PreShow and count up in PostShow, even though only one of
    /// their groups is active.
    /// </summary>
    public CountUpWidget questCountUpWidget;
    public CountUpWidget rushCountUpWidget;
    /// <summary>
    /// PreShow sets its alpha to rushCGStartAlpha, and it fades with rushCGTween when refreshed
    /// rankings arrive.
    /// </summary>
    public CanvasGroup rushCanvasGroup;
    public TweenParameters rushCGTween;
    public float rushCGStartAlpha = 0.5f;
    private GoldRecievedParams myParams;

    public TranslationTextFormat adText;
    public TranslationTextFormat adBottomText;
    /// <summary>
    /// Which of these two keys is used depends on whether the gold earned is zero.
    /// </summary>
    public string adBottomTextDefaultFormat = "gold_recieved_under_ad_text";
    public string adBottomTextZeroFormat = "gold_recieved_under_ad_text_zero";
    public TranslationTextFormat backText;

    public GameObject buttons;
    public GameObject restartButton;
    public GameObject globalPositions;
    public GameObject friendPositions;
    public GameObject countryPositions;
    public TextMeshProUGUI positionText;
    public TextMeshProUGUI positionText2;
    public TextMeshProUGUI positionText3;
    public TextMeshProUGUI friendPositionText;
    public TextMeshProUGUI countryPositionText;

    public TimeText bestRunFull;
    /// <summary>
    /// The Diff fields compare a run's time with the top global entry's time, or with positive
    /// infinity when there are no rankings.
    /// </summary>
    public TimeText bestRunDiff;
    public TimeText lastRunFull;
    public TimeText lastRunDiff;

    public TweenParameters positionPop;
    [Space]
    public float prePopScale = 0.5f;
    /// <summary>
    /// These effect objects are hidden in Awake and PreGameObjectEnable; only ShowFXForRank turns
    /// them on.
    /// </summary>
    public GameObject top10;
    public GameObject top3;
    public GameObject top1;
    public GameObject beatOwnTime;

    private LevelDataEntry level;
    private StateLevelPlay levelPlay;

    public float countDuration = 1f;
    
    /// <summary>
    /// PreShow recomputes this, so 5 only applies before the first show.
    /// </summary>
    private int rewardMultiplier = 5;

    private RankScope currentRankScope;

    /// <summary>
    /// A value of 0 means no rank has been recorded yet. It is set once per show and is the
    /// baseline for improvement checks.
    /// </summary>
    private int lastRank;

    /// <summary>
    /// Set once the player leaves, which suppresses rank effects from rankings that arrive late.
    /// </summary>
    private bool goingToNextPanel;

    public override void Awake()
    {
        base.Awake();
        top10.SetActive(false);
        top3.SetActive(false);
        top1.SetActive(false);
        beatOwnTime.SetActive(false);
    }

    /// <summary>
    /// The listener is registered only while the panel is enabled and removed in OnDisable, so a
    /// disabled panel gets no ranking callbacks.
    /// </summary>
    void OnEnable()
    {
        AppStateManager.Instance.GetStateTemporary().AddRankingsUpdateListener(OnRankingsUpdate);
    }

    void OnDisable()
    {
        AppStateManager.Instance.GetStateTemporary().RemoveRankingsUpdateListener(OnRankingsUpdate);
    }

    /// <summary>
    /// levelPlay is null outside rush mode, so those updates are ignored.
    /// </summary>
    void OnRankingsUpdate (string levelName, StateLevelPlayRankLists ranks)
    {
        if (levelPlay != null && levelName == levelPlay.level.name)
        {
            UpdateRankBasedItems(ranks, true);
        }
    }

    public override void PreGameObjectEnable(RouteParams returnValue, object param = null)
    {
        base.PreGameObjectEnable(returnValue, param);
        top10.SetActive(false);
        top3.SetActive(false);
        top1.SetActive(false);
        beatOwnTime.SetActive(false);
    }
    
    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        // Stops coroutines left over from an earlier show, such as WaitAndProceed, before the
        // state is reset.
        StopAllCoroutines();
        PreShowStaticStuff();

        var reward = AppStateManager.Instance.GetRewardList().GetRewardByRewardType(StateRewardType.LevelFinishVideoWatch);
        // Example: a reward quantity of 2 and 3 unlocked skins give a multiplier of 5.
        rewardMultiplier = reward.quantity + AppStateManager.Instance.GetSkinList().GetUnlockedSkinCount();
        
        level = null;
        levelPlay = null;
        myParams = null;

        lastRank = 0;

        goingToNextPanel = false;

        if (param is GoldRecievedParams)
        {
            myParams = (GoldRecievedParams)param;
            CheckRestartButtonEnabled();
        }
        ShowButtons();
        
        ZenririoNetworkManager.Instance.apiAnalytic.AddAdEvent("level_finish");

        // Zero gold shows the multiplier alone, which is 1 times the multiplier. Otherwise the
        // text shows gold times the multiplier, for example 12 × 5 = 60.
        if (myParams.ammountRecieved == 0)
        {
            adBottomText.SetTranslationKey(adBottomTextZeroFormat);
            adText.SetFormatArguments(new List<string> { rewardMultiplier.ToString() });
        }
        else
        {
            adBottomText.SetTranslationKey(adBottomTextDefaultFormat);
            adText.SetFormatArguments(new List<string> { (myParams.ammountRecieved * rewardMultiplier).ToString() });
        }

        adBottomText.SetFormatArguments(new List<string> { rewardMultiplier.ToString() });
        backText.SetFormatArguments(new List <string> { myParams.ammountRecieved.ToString() });

        if (LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.RabbitRush)
        {
            rushGroup.SetActive(true);
            questGroup.SetActive(false);

            rushCanvasGroup.alpha = rushCGStartAlpha;

            // Restores the scope saved through Data and shows its group.
            currentRankScope = Data.rankScope;
            SetupRankScopes(currentRankScope);

            if (myParams.level != null && !string.IsNullOrEmpty(myParams.level.levelName))
            {
                level = myParams.level;
            }

            levelPlay = AppStateManager.Instance.GetLevelPlayList().GetLevelPlayByName(level.levelName);

            var rankings = AppStateManager.Instance.GetStateTemporary().GetRankingsForLevel(levelPlay.level.name);
            // The first draw uses cached rankings without animation; WaitForLevelSave later
            // requests fresh ones.
            UpdateRankBasedItems(rankings);

            StartCoroutine(WaitForLevelSave());
        }
        else
        {
            rushGroup.SetActive(false);
            questGroup.SetActive(true);
        }
        
        questCountUpWidget.SetInitialValue(0);
        rushCountUpWidget.SetInitialValue(0);
        yield break;
    }

    public override void PostHide(RouteParams returnValue, object param = null)
    {
        base.PostHide(returnValue, param);
        StopAllCoroutines();
    }
    
    /// <summary>
    /// Checks every frame until levelFinishInfo has a levelPlay, then requests rankings. The result
    /// returns through OnRankingsUpdate.
    /// </summary>
    private IEnumerator WaitForLevelSave()
    {
        var finishInfo = ZenririoNetworkManager.Instance.levelFinishInfo;

        yield return new WaitUntil(() => finishInfo.levelPlay != null);

        AppStateManager.Instance.GetStateTemporary().UpdateRankingsForLevel(levelPlay.level.name);
    }

    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);

        if (myParams != null)
        {
            questCountUpWidget.StartCounting(myParams.ammountRecieved, countDuration, Ease.InOutCubic, 1, 0);
            rushCountUpWidget.StartCounting(myParams.ammountRecieved, countDuration, Ease.InOutCubic, 1, 0);
        }
    }

    private void CheckRestartButtonEnabled()
    {
        // Restart is hidden only in Rehearsal mode when the new stars are all finished and differ
        // from the old stars. In every other case it is shown.
        if (myParams.newStars != null && myParams.newStars.AllFinished() && LoadManager.Instance.currentSceneData != null && LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.Rehearsal && myParams.oldStars != null && !myParams.newStars.Equals(myParams.oldStars))
        {
            restartButton.SetActive(false);
        }
        else
        {
            restartButton.SetActive(true);
        }
    }

    private void UpdateRankBasedItems (StateLevelPlayRankLists ranks, bool animation = false)
    {
        // The animation flag is passed on as fadeIn.
        SetupTimesAndPosition(ranks, animation);
    }

    /// <summary>
    /// Saves the scope through Data.SetRankScope and shows exactly one position group. An unknown
    /// scope falls back to global.
    /// </summary>
    public void SetupRankScopes (RankScope newScope)
    {
        currentRankScope = newScope;
        Data.SetRankScope(newScope);
        globalPositions.SetActive(false);
        friendPositions.SetActive(false);
        countryPositions.SetActive(false);

        switch (newScope)
        {
            case RankScope.Global:
                globalPositions.SetActive(true);
                break;
            case RankScope.Friends:
                friendPositions.SetActive(true);
                break;
            case RankScope.Country:
                countryPositions.SetActive(true);
                break;
            default:
                globalPositions.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Example: with no earlier rank, rank 7 animates and rank 15 does not; if lastRank is 15, a
    /// later rank of 12 animates.
    /// </summary>
    private bool NeedToAnimatePosition (StateLevelPlayRank rank)
    {
        if (rank == null) return false;
        if (lastRank == 0 && rank.rank <= 10)
        {
            return true;
        }
        else if(rank.rank < lastRank)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the best matching tier is shown. beatOwnTime needs a rank outside the top 10 that beats
    /// a recorded lastRank, so it never shows while lastRank is 0.
    /// </summary>
    private void ShowFXForRank (StateLevelPlayRank rank)
    {
        if (rank == null) return;
        if(rank.rank == 1)
        {
            top1.SetActive(true);
            return;
        }
        if(rank.rank <= 3)
        {
            top3.SetActive(true);
            return;
        }
        if(rank.rank <= 10)
        {
            top10.SetActive(true);
            return;
        }
        if(rank.rank < lastRank)
        {
            beatOwnTime.SetActive(true);
        }
    }

    private void SetupTimesAndPosition(StateLevelPlayRankLists ranks = null, bool fadeIn = false)
    {
        // Nothing is drawn for a level play that is not finished.
        if (!levelPlay.finished) return;

        // With no rankings, the diffs compare against positive infinity and the global texts show
        // "#". The country and friend texts keep their previous values.
        if (ranks == null || ranks.global.Count == 0)
        {
            bestRunFull.SetTime(levelPlay.time);
            bestRunDiff.SetTimes(levelPlay.time, float.PositiveInfinity);

            var lastStateLevelPlay = AppStateManager.Instance.GetStateTemporary().GetLastPlayedLevel(levelPlay.level.name);

            if (lastStateLevelPlay != null)
            {
                lastRunFull.SetTime(lastStateLevelPlay.time);
                lastRunDiff.SetTimes(lastStateLevelPlay.time, float.PositiveInfinity);
            }
            else 
            {
                lastRunFull.SetTime(float.PositiveInfinity);
                lastRunDiff.SetTimes(float.PositiveInfinity, float.PositiveInfinity);
            }

            positionText.text = "#";
            positionText2.text = "#";
            positionText3.text = "#";
        }
        else
        {
            // The first global entry supplies the time that the diffs compare against.
            var firstEntry = ranks.global.FirstOrDefault();
            var entry = ranks.GetPlayRankForScope(RankScope.Global);
            var countryEntry = ranks.GetPlayRankForScope(RankScope.Country);
            var friendsEntry = ranks.GetPlayRankForScope(RankScope.Friends);

            bestRunFull.SetTime(levelPlay.time);
            bestRunDiff.SetTimes(levelPlay.time, firstEntry.time);

            var lastStateLevelPlay = AppStateManager.Instance.GetStateTemporary().GetLastPlayedLevel(levelPlay.level.name);
            if (lastStateLevelPlay != null)
            {
                lastRunFull.SetTime(lastStateLevelPlay.time);
                lastRunDiff.SetTimes(lastStateLevelPlay.time, firstEntry.time);
            }
            else
            {
                lastRunFull.SetTime(float.PositiveInfinity);
                lastRunDiff.SetTimes(float.PositiveInfinity, float.PositiveInfinity);
            }

            if (entry != null)
            {
                positionText.text = entry.rank.ToString();
                positionText2.text = entry.rank.ToString();
                positionText3.text = entry.rank.ToString();
            }
            else
            {
                positionText.text = "#";
                positionText2.text = "#";
                positionText3.text = "#";
            }

            if (countryEntry != null)
            {
                countryPositionText.text = countryEntry.rank.ToString();
            }
            else
            {
                countryPositionText.text = "#";
            }

            if (friendsEntry != null)
            {
                friendPositionText.text = friendsEntry.rank.ToString();
            }
            else
            {
                friendPositionText.text = "#";
            }

            if (fadeIn) {
                // Switches the canvas to screen-space mode before the fade.
                UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
                rushCanvasGroup.DOFade(rushCGTween);

                if (NeedToAnimatePosition(entry))
                {
                    positionText.rectTransform.localScale = new Vector3(prePopScale, prePopScale, prePopScale);
                    positionText.rectTransform.DOScale(positionPop);

                    // Effects play only in the global scope and only while the player has not
                    // left. The params record that they were shown.
                    if (!goingToNextPanel && currentRankScope == RankScope.Global)
                    {
                        ShowFXForRank(entry);
                        myParams.shownPositionAnimation = true;
                    }
                }
            }
            else
            {
                // Without animation the scale goes back to 1, so an earlier pop cannot leave the
                // text shrunk.
                positionText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
            }

            // The rank from the cached rankings in PreShow, when it exists, becomes the baseline
            // that the refreshed rank is compared with.
            if (entry != null && lastRank == 0)
            {
                lastRank = entry.rank;
            }
        }
    }

    public void ProceedToLevelInfo(bool withVideo = false)
    {
        // panelShownAndReady is cleared further down, so repeated calls from Escape, the timer or
        // buttons run only once.
        if (!panelShownAndReady) return;

        goingToNextPanel = true;

        var finishInfo = ZenririoNetworkManager.Instance.levelFinishInfo;
        finishInfo.coinCount = myParams.ammountRecieved;

        if (withVideo)
        {
            LevelManager.Instance.SendLevelAnalytic(LevelAnalyticType.VideoWatchExit);
            finishInfo.type = ApiEvent.EventType.LevelFinishVideoWatch;
            // The server pays the coins times the multiplier, so zero gold is sent as 1, as WatchAd shows.
            if (finishInfo.coinCount == 0) finishInfo.coinCount = 1;
        }
        else
        {
            LevelManager.Instance.SendLevelAnalytic(LevelAnalyticType.RegularExit);
            finishInfo.type = ApiEvent.EventType.LevelFinish;
        }

        // Marks the coin count as filled; RestartLevel sets the same flag.
        finishInfo.filledCoinCount = true;

        panelShownAndReady = false;
        InputManager.uiInputDisabled = true;

        // The camera and stop-level events are sent before routing to the next panel.
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelEndCameraRequest));
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StopLevel));
        
        if (myParams == null)
        {
            myParams = new GoldRecievedParams()
            {
                fromPanel = FromPanel.WinPanel
            };
        }

        // The balance is read at this point, after the level's finish info has been filled in.
        int goldCurrent = AppStateManager.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.Soft).amount;
        int ammountRecieved = myParams.ammountRecieved;

        if (withVideo)
        {
            // With a video, the passed amount is the earned gold times the multiplier. Zero gold
            // counts as 1 here, matching WatchAd, which displays 1 * multiplier.
            ammountRecieved = (ammountRecieved == 0 ? 1 : ammountRecieved) * rewardMultiplier;
        }

        myParams.goldCurrent = goldCurrent;
        myParams.ammountRecieved = ammountRecieved;

        // The arena-unlock route is taken once enough levels are finished and the unlock screen
        // has not been shown yet; otherwise LEVEL_INFO is used.
        if (AppStateManager.Instance.GetLevelPlayList().FinishedLevelAmount(MainPanel.levelNumberToUnlockArena) && !Data.GetArenaUnlockedShown())
        {
            Router.Instance.StartRoute("ARENA_UNLOCKED", myParams);
        }
        else
        {
            Router.Instance.StartRoute("LEVEL_INFO", myParams);
        }
    }

    private IEnumerator WaitAndProceed(bool withVideo = false)
    {
        // Realtime wait, so the game's time scale does not stretch the delay; timerDuration comes
        // from the base class.
        yield return new WaitForSecondsRealtime(timerDuration);
        ProceedToLevelInfo(withVideo);
    }

    /// <summary>
    /// Reports the plain amount under the LevelFinish type, then restarts in the scene's current
    /// play mode.
    /// </summary>
    public void RestartLevel()
    {
        if (!panelShownAndReady) return;

        goingToNextPanel = true;

        ZenririoNetworkManager.LevelFinishInformation finishInfo = ZenririoNetworkManager.Instance.levelFinishInfo;
        finishInfo.coinCount = myParams.ammountRecieved;
        finishInfo.type = ApiEvent.EventType.LevelFinish;
        finishInfo.filledCoinCount = true;

        panelShownAndReady = false;
        InputManager.uiInputDisabled = true;

        var playMode = PlayMode.Solo;
        // Uses WithFriends when the level settings ask for it, and Solo otherwise.
        if (LoadManager.Instance.currentSceneData.levelSettings.playWithFriends) playMode = PlayMode.WithFriends;

        LevelManager.Instance.SendLevelAnalytic(LevelAnalyticType.Restart);
        LoadManager.Instance.RestartCurrentLevel(playMode, true, true, LoadManager.Instance.currentSceneData.levelPlayMode);
    }

    private void ShowButtons()
    {
        buttons.SetActive(true);
    }

    private void HideButtons()
    {
        buttons.SetActive(false);
    }

    public void WatchAd()
    {
        // The callback runs whether or not the video succeeded. It always hides the buttons,
        // animates the counters and proceeds, and success decides whether the video multiplier is
        // applied. Example: 12 gold and a multiplier of 5 count from 12 up to 60.
        AdsManager.Instance.ShowVideo((bool success) =>
        {
            HideButtons();
            questCountUpWidget.SetInitialValue(myParams.ammountRecieved);
            rushCountUpWidget.SetInitialValue(myParams.ammountRecieved);

            if(myParams.ammountRecieved == 0)
            {
                questCountUpWidget.StartCounting(1 * rewardMultiplier, countDuration, Ease.InOutCubic, 1, 0);
                rushCountUpWidget.StartCounting(1 * rewardMultiplier, countDuration, Ease.InOutCubic, 1, 0);
            }
            else
            {
                questCountUpWidget.StartCounting(myParams.ammountRecieved * rewardMultiplier, countDuration, Ease.InOutCubic, 1, 0);
                rushCountUpWidget.StartCounting(myParams.ammountRecieved * rewardMultiplier, countDuration, Ease.InOutCubic, 1, 0);
            }

            StartCoroutine(WaitAndProceed(success));
        }, "level_finish");
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            // Escape leaves without applying the video multiplier.
            ProceedToLevelInfo();
        }
    }
}
