/*
 * Drives the level info screen shown before and after a level is played. It picks the level, fills
 * the header, the quests, the best and last times, the rank positions and the ranking list, and
 * animates buttons and panels between a Rehearsal tab and a Rabbit Rush tab. The router calls
 * PreShow, PreGameObjectEnable, PostShow, PreHide and PostHide in turn. PreShow resolves the level
 * into level and levelPlay, which many later methods read without null checks, so it must run
 * first. PostShow starts DoAnimations, which counts up gold, brings in the bottom buttons, may
 * wait for the next level to unlock, and can end by switching to Rabbit Rush once all quests are
 * complete. Moving to a neighbouring level routes to the other of two route ids, so two instances
 * of this panel take turns on screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook.Unity;

public class LevelInfoPanelNew : UIPanelBase, ISwiperListener
{
    /// <summary>
    /// Disabled in PreShow and enabled in PreHide, so children are clipped to the panel's rect only
    /// while it is hiding or hidden.
    /// </summary>
    public RectMask2D myRectMask;

    [Space] public GameObject leftPanelForCutscenes;

    /// <summary>
    /// Resolved in PreShow: from the route parameter if it names a level, otherwise by
    /// CheckAndSetupLevel's fallbacks.
    /// </summary>
    private LevelDataEntry level;
    /// <summary>
    /// Looked up by the level's name in CheckAndSetupLevel. It supplies the finished flag, the
    /// cutscene flag, times, stars and the animation-played flag used throughout.
    /// </summary>
    private StateLevelPlay levelPlay;

    public LevelInfoHeaderInstantiator headerInstantiator;
    private HeaderWidget header;

    [Space] public LevelInfoQuestsInstantiator questsInstantiator;
    private QuestsWidgetExtended quests;
    
    [Space]
    public TranslationTextFormat rehearsalText;
    
    [Space]
    public QuestsWidget.QuestStuffHolder rabbitRushLock;

    public List<GameObject> lockAnimEnablers = new List<GameObject>();

    public GameObject rabbitRushHelp;
    
    [Space] public TweenParameters nextButtonAnim;
    public float nextButtonDefaultY;
    
    [Space] public TweenParameters watchBestAnim;
    public float watchBestButtonDefaultY;
    
    
	[Space]
    private ParamUILevelInfo myParam;

	// Buttons
	[Space]
	public GameObject MiddleWatchBest;
	public GameObject RightNextLevel;
	public GameObject nextLevelArrowButton;
    public GameObject prevLevelArrowButton;
    
    public int bestReplaysCount = 20;
    public int aroundPlayerReplaysCount = 4;
    
    private bool nextRightSide = true;
    
    /// <summary>
    /// True when this component's Route id is "LEVEL_INFO_D". GetNextLevelInfoRouteName uses it to
    /// target the other route id.
    /// </summary>
    private bool isDuplicate;

	// Tabs

	private LevelInfoTabType currentTab;
    
	// Info images
	
	public InfoImagesWidget infoImagesWidget;
	public InfoImageInstantiator infoImagesInstantiator;
    
	// Ranking
	
	public RankedListWidget listWidget;

    /// <summary>
    /// Stars before and after the run just finished, when the route parameter carries both;
    /// otherwise both hold the level's current stars. They decide the initial tab and the lock
    /// animation.
    /// </summary>
    private LevelStars oldStars;
    private LevelStars newStars;
    
    public string notificationsLevelName = "02 - Wall humping - TEST_1";

    [Space] 
    public TimeText bestRunFull;
    public TimeText bestRunDiff;
    public TimeText lastRunFull;
    public TimeText lastRunDiff;

    public TextMeshProUGUI positionText;
    public TextMeshProUGUI positionText2;
    public TextMeshProUGUI positionText3;
    public TextMeshProUGUI friendPositionText;
    public TextMeshProUGUI countryPositionText;
    
    public GameObject globalPositions;
    public GameObject friendPositions;
	public GameObject countryPositions;
	
	public GameObject globalButton;
    public GameObject friendsButton;
	public GameObject countryButton;

	// quests stuff
	[Space]
	public RectTransform questsPanel;

	public TweenParameters questsShow;
	public float questsAnimDelayAfterButtons = 0.5f;
	public float questsAnimDelayNoButtons = 0.5f;

    public TweenParameters questsHide;

	// Time panel
	[Space]
	public RectTransform timePanel;

	public TweenParameters timeShow;
    public TweenParameters timeHide;

    [Space]
    public CanvasGroup timeCanvasGroup;

    public TweenParameters timeCGTween;
    public float timeCGStartAlpha = 0.5f;

	// Score panel
	[Space]
	public RectTransform scoresPanel;
	public float scoresShow;
    public float scoresHide;
	
	[Space]
	public CountUpWidget goldCountWidget;
    public CurrencyAmountWidget goldWidget;

	public TweenParameters goldCountPop;
    public TweenParameters goldCountReturn;

    public float preGoldCountScale = 0.5f;

	// End of animation related stuff
	[Space]
	public RectTransform playFirstButton;
    public RectTransform playAgainButton;
	public RectTransform rabbitRushButton;

    public float playButtonsHideX;

	// finished animations

    public TweenParameters positionPop;
    
	public GameObject top10;
	public GameObject top3;
	public GameObject top1;
	public GameObject beatOwnTime;

	/// <summary>
	/// Designer-placed positions captured in Awake. Each play button is parked at playButtonsHideX
	/// and later restored or tweened back to these.
	/// </summary>
	private Vector2 origPlayFirstPos;
    private Vector2 origPlayAgainPos;
	private Vector2 origRabbitRushPos;

    /// <summary>
    /// Static, so it is shared by both panel instances. When the current level is the main menu,
    /// CheckAndSetupLevel reuses it.
    /// </summary>
    private static LevelDataEntry lastLevelDisplayed = null;

    private RankScope currentRankScope;

    /// <summary>
    /// The first global rank seen since PreShow reset it to 0. NeedToAnimatePosition and
    /// ShowFXForRank compare new ranks against it.
    /// </summary>
    private int lastRank;
    
    private bool goingToNextPanel;
    
	// Events
    private static event EventHandler<LevelInfoEvent> levelInfoEvents;
    
    // Failure dialog
    public GameObject failureDialog;
    public GameObject tryAgainButton;
    
    private bool inputWaitForLootboxOnce = false;
    /// <summary>
    /// Set while AnimateButtons waits for the next level to unlock. The OnComplete of the tween in
    /// NextLevelUnlocked clears it and ends that wait.
    /// </summary>
    private bool waitingForNextLevel = false;
    private bool sendTransitionEventQueued;

    public override void Awake()
    {
        base.Awake();
        
        // These must be read before any code moves the buttons, since every later hide or show
        // returns to these positions.
        origPlayFirstPos = playFirstButton.anchoredPosition;
        origPlayAgainPos = playAgainButton.anchoredPosition;
        origRabbitRushPos = rabbitRushButton.anchoredPosition;

        top10.SetActive(false);
        top3.SetActive(false);
        top1.SetActive(false);
        beatOwnTime.SetActive(false);
    }

    void Update()
    {
		// Escape leaves for level select only when the panel is fully shown (panelShownAndReady)
		// and the base class allows it.
		if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape() && CanDoInput())
		{
            GoToLevelSelect();
        }
	}

    private void OnEnable()
    {
        Debug.LogWarning("Enable:" + name);
        // Ranking results are taken only while the panel is enabled. OnRankingsUpdate ignores
        // results for any other level.
        SingletonBase<AppStateManager>.Instance.GetStateTemporary().AddRankingsUpdateListener(OnRankingsUpdate);
    }

    private void OnDisable()
    {
        Debug.LogWarning("Disable:" + name);
        SingletonBase<AppStateManager>.Instance.GetStateTemporary().RemoveRankingsUpdateListener(OnRankingsUpdate);
        // Also removes the unlock listeners that PreShow, AnimateButtons and LevelUnlockFailed
        // add, so a hidden panel no longer reacts to unlocks.
        SingletonBase<AppStateManager>.Instance.GetLevelPlayList().RemoveLevelUnlockListener(NextLevelUnlocked);
        SingletonBase<AppStateManager>.Instance.GetLevelPlayList().RemoveLevelUnlockFailListener(LevelUnlockFailed);
    }

    private void OnRankingsUpdate(string levelName, StateLevelPlayRankLists ranks)
    {
        if (levelPlay != null && levelName == levelPlay.level.name)
        {
            // The true is passed on as fadeIn, so rankings that arrive after showing fade the time
            // panel in and may pop the position text.
            UpdateRankBasedItems(ranks, true);
        }
    }

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        // Coroutines are stopped before state is reset, so a leftover DoAnimations or tab
        // coroutine from the last showing cannot touch the new level.
        PreShowStaticStuff();
        
        StopAllCoroutines();
        // The scope is restored from shared Data, so it carries over between levels and panel
        // instances.
        currentRankScope = Data.rankScope;
    	
        // Resetting lastRank to 0 means the first rank received in this showing becomes the
        // baseline for the position pop and rank effects.
        lastRank = 0;
        goingToNextPanel = false;
        waitingForNextLevel = false;
        
        CloseFailureDialog();

        timeCanvasGroup.alpha = timeCGStartAlpha;

        myRectMask.enabled = false;

        if (!LevelLifecycleManager.IsThisMainMenu())
        {
            // Opening this panel from inside a level stops that level first.
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StopLevel));
        }

        myParam = null;

        // Because of the "||", a null param never enters this branch. A param of another type
        // gives a null myParam, and the level then falls back in CheckAndSetupLevel.
        if (param != null || param is ParamUILevelInfo)
        {
            myParam = param as ParamUILevelInfo;
        }

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));

    	level = null;
        levelPlay = null;

        nextRightSide = true;
        
        // isDuplicate keeps its previous value when no Route component is present.
        var thisRoute = GetComponent<Route>();
        if (thisRoute != null)
        {
            if (thisRoute.id == "LEVEL_INFO_D")
            {
                isDuplicate = true;
            }
            else
            {
                isDuplicate = false;
            }
        }

        // A parameter counts only if its level has a non-empty name. Otherwise level stays null
        // and CheckAndSetupLevel picks a fallback.
        if (myParam != null && myParam.level != null && !string.IsNullOrEmpty(myParam.level.levelName))
        {
            level = myParam.level;
            nextRightSide = myParam.fromRight;
        }

        // CheckAndSetupLevel must come before SetupInitialStuff and the unlock checks below,
        // because they all dereference level and levelPlay.
        SetupRankScopes(currentRankScope);
        CheckAndSetupLevel();

        SetupInitialStuff();
        
        SingletonBase<AppStateManager>.Instance.GetLevelPlayList().AddLevelUnlockFailListener(LevelUnlockFailed);
        // An unlock that failed before this panel opened is replayed here if it concerns the level
        // after this one, so the failure dialog still shows.
        var lastFailedUnlock = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().lastFailedUnlock;
        
        if (lastFailedUnlock != null &&
            lastFailedUnlock.id == SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetNextLevelPlay(levelPlay).id)
        {
            LevelUnlockFailed(lastFailedUnlock);
        }

        // The screen is kept awake while the panel is open. PostHide restores the system setting
        // only when the main menu is loaded.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        StopAllCoroutines();

        // Mark this level's rankings for updating
        if (level != null)
        {
            OfflineData.SetNeedUpdatingCombinedRankingsLevel(level.levelName);
        }

        if (levelPlay.isCutscene)
        {
            SingletonBase<AppStateManager>.Instance.GetStateTemporary().SaveLastPlayedLevel(levelPlay);
            // Viewing a cutscene records it as won, with time 0, an empty replay and all three
            // stars set.
            SingletonBase<AppStateManager>.Instance.GetLevelPlayList().SaveWinOnLevel(levelPlay, 0f, "", new List<bool>{true, true, true}, true);
        }

        if (ShouldNextLevelBeShown())
        {
            nextLevelArrowButton.SetActive(true);
        }
        else
        {
            nextLevelArrowButton.SetActive(false);
        }

        if (SingletonBase<AppStateManager>.Instance.GetLevelPlayList().IsPrevLevelLocked(levelPlay))
        {
            prevLevelArrowButton.SetActive(false);
        }
        else
        {
            prevLevelArrowButton.SetActive(true);
        }

        // Cutscenes skip the gold setup. SetupInitialStuff has already set up their single play
        // button.
        if (levelPlay.isCutscene)
        {
            yield break;
        }

        if (param is GoldRecievedParams)
        {
            GoldRecievedParams goldRecieved = (GoldRecievedParams) param;

            // When gold was received, the live gold widget is turned off and the counter starts at
            // the old amount, shrunk to preGoldCountScale, ready for DoAnimations to count up and
            // pop it.
            if (goldRecieved.ammountRecieved > 0)
            {
                goldWidget.enabled = false;
                goldCountWidget.SetInitialValue(goldRecieved.goldCurrent);
                
                goldCountWidget.transform.GetComponent<RectTransform>().localScale = new Vector2(preGoldCountScale, preGoldCountScale);
            }
        }
        else
        {
            goldWidget.enabled = true;
        }

        Debug.LogWarning("Preshow - END:" + name + " param:" + param);
    }

    public override void PreGameObjectEnable(RouteParams returnValue, object param = null)
    {
        base.PreGameObjectEnable(returnValue, param);
        
        // The lock animation objects and rank effects start hidden on each show. LockAnimation and
        // ShowFXForRank turn them on.
        foreach (GameObject o in lockAnimEnablers)
        {
            o.SetActive(false);
        }

        top10.SetActive(false);
        top3.SetActive(false);
        top1.SetActive(false);
        beatOwnTime.SetActive(false);
    }

    public override IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        PreHideStaticStuff(); 
        myRectMask.enabled = true;

        // Forces layout to settle right away, with the mask now on, before the hide transition
        // starts.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

        yield break;
    }

    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);
    	
    	// Enable player input
        InputManager.uiInputDisabled = false;
    	
        // Cached rankings are shown right away without animation, then a refresh is requested; a
        // new list reaches OnRankingsUpdate through the listener from OnEnable.
        var rankList = SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetRankingsForLevel(levelPlay.level.name);
        UpdateRankBasedItems(rankList, false);

        SingletonBase<AppStateManager>.Instance.GetStateTemporary().UpdateRankingsForLevel(levelPlay.level.name);

        // DoAnimations starts here, and its coroutine goes to the fade-out transition event.
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut, StartCoroutine(DoAnimations())));

        Debug.LogWarning("PostShow END:" + name + " param:" + param);
    }

    private IEnumerator DoAnimations()
    {
        if (myParam is GoldRecievedParams)
        {
            // The received amount is set to 0 after counting, so if the same parameter object is
            // shown again the count-up does not replay.
            GoldRecievedParams goldRecieved = (GoldRecievedParams)(object)myParam;
            
            if (goldRecieved.ammountRecieved > 0)
            {
                goldCountWidget.SetInitialValue(goldRecieved.goldCurrent);
                (goldCountWidget.transform as RectTransform).DOScale(goldCountPop);
                // Counting lasts as long as the pop tween, and the scale only returns after the
                // count finishes.
                yield return goldCountWidget.StartCounting(goldRecieved.goldCurrent + goldRecieved.ammountRecieved, goldCountPop.duration).WaitForCompletion();
                (goldCountWidget.transform as RectTransform).DOScale(goldCountReturn);
                
                goldRecieved.ammountRecieved = 0;
            }

            goldWidget.enabled = true;
        }
        
        // This waits for AnimateButtons, which may block until the next level unlocks. The quest
        // check below runs only after that.
        yield return StartCoroutine(AnimateButtons());

        // Update Quests animated
        if (!levelPlay.isCutscene)
        {
            // The lock animation plays once, on the showing where the last quest was just
            // completed. For example, old stars with one unfinished quest and new stars with none
            // trigger it; if both are complete, nothing plays.
            if (currentTab == LevelInfoTabType.Rehearsal && newStars.AllFinished() && !oldStars.AllFinished())
            {
                QuestsAnimationsFinished();
            }
        }
    }

    /// <summary>
    /// Brings in the Watch Best and Next Level buttons and ends only when both are settled. The
    /// watch-best tween plays only on the Rabbit Rush tab with all stars done and before the
    /// level's one-time info animation has played.
    /// </summary>
    private IEnumerator AnimateButtons()
    {
        bool watchBestFinished = false;
        bool nextButtonFinished = false;
        
        if (!levelPlay.isCutscene)
        {
            if (currentTab == LevelInfoTabType.RabbitRush && levelPlay.GetLevelStars().AllFinished())
            {
                if (!levelPlay.levelInfoAnimationPlayed)
                {
                    // The button is moved to the tween's start offset (watchBestAnim.value) before
                    // it is shown, so it slides to watchBestButtonDefaultY rather than jumping.
                    MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition = 
                        new Vector2(MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition.x, watchBestAnim.value);
                    MiddleWatchBest.SetActive(true);

                    MiddleWatchBest.GetComponent<RectTransform>().DOAnchorPosY(watchBestButtonDefaultY, watchBestAnim.duration).SetEase(watchBestAnim.ease, watchBestAnim.overshoot).SetDelay(watchBestAnim.delay)
                        .OnComplete(() => watchBestFinished = true);
                    
                }
                else
                {
                    watchBestFinished = true;
                }
                
            }
            else
            {
                watchBestFinished = true;
            }
        }
        else
        {
            watchBestFinished = true;
        }
        
        if (ShouldNextLevelBeShown())
        {
            if (!levelPlay.levelInfoAnimationPlayed)
            {
                RightNextLevel.GetComponent<RectTransform>().anchoredPosition = 
                    new Vector2(RightNextLevel.GetComponent<RectTransform>().anchoredPosition.x, nextButtonAnim.value);
                RightNextLevel.SetActive(true);

                RightNextLevel.GetComponent<RectTransform>().DOAnchorPosY(nextButtonDefaultY, nextButtonAnim.duration).SetEase(nextButtonAnim.ease, nextButtonAnim.overshoot).SetDelay(nextButtonAnim.delay)
                    .OnComplete(() => nextButtonFinished = true);
                
                // This marks the one-time animation as played, so SetupBottomButtons places both
                // buttons directly at their rest positions next time.
                levelPlay.SetLevelInfoAnimationPlayed();
            }
            
            nextButtonFinished = true;
        }
        else
        {
            nextButtonFinished = false;
            // The next level is still locked, so the coroutine listens for an unlock and waits.
            // The wait ends when NextLevelUnlocked's tween completes and clears
            // waitingForNextLevel.
            SingletonBase<AppStateManager>.Instance.GetLevelPlayList().AddLevelUnlockListener(NextLevelUnlocked);
            waitingForNextLevel = true;
            yield return new WaitUntil(() => waitingForNextLevel == false);
            nextButtonFinished = true;
        }

        yield return new WaitUntil(() => watchBestFinished && nextButtonFinished);
    }

    /// <summary>
    /// Runs when some level unlocks. It acts only if the level after this one is now open, and it
    /// slides the Next Level button in only if the one-time animation has not played yet.
    /// </summary>
    private void NextLevelUnlocked(StateLevelPlay nextLevel)
    {
        Debug.Log("NextLevelUnlockedCalled");
        
        if (ShouldNextLevelBeShown())
        {
            CloseFailureDialog();
            
            if (!levelPlay.levelInfoAnimationPlayed)
            {
                RightNextLevel.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(RightNextLevel.GetComponent<RectTransform>().anchoredPosition.x,
                        nextButtonAnim.value);
                RightNextLevel.SetActive(true);

                RightNextLevel.GetComponent<RectTransform>().DOAnchorPosY(nextButtonDefaultY, nextButtonAnim.duration)
                    .SetEase(nextButtonAnim.ease, nextButtonAnim.overshoot).SetDelay(nextButtonAnim.delay)
                    .OnComplete(() =>
                    {
                        // Clearing the flag here releases the wait in AnimateButtons after the
                        // button arrives. The play buttons are then rebuilt, because
                        // ShouldNextLevelBeShown now changes their layout.
                        waitingForNextLevel = false;
                        nextLevelArrowButton.SetActive(true);
                        SetupPlayButtonsImmediate();
                    });

                levelPlay.SetLevelInfoAnimationPlayed();
            }
        }
    }

    /// <summary>
    /// Shows the failure dialog and Try Again button only while the next level is still locked, and
    /// starts listening for a later unlock.
    /// </summary>
    private void LevelUnlockFailed(StateLevelPlay failedUnlock)
    {
        if (!ShouldNextLevelBeShown())
        {
            SingletonBase<AppStateManager>.Instance.GetLevelPlayList().AddLevelUnlockListener(NextLevelUnlocked);
            failureDialog.SetActive(true);
            tryAgainButton.SetActive(true);
        }
    }

    public void TryAgain()
    {
        tryAgainButton.SetActive(false);
        // Saves this level's win again with its stored time, replay, stars and cutscene flag. The
        // dialog stays open until NextLevelUnlocked closes it once the next level is no longer
        // locked.
        SingletonBase<AppStateManager>.Instance.GetLevelPlayList().SaveWinOnLevel(levelPlay, levelPlay.time, levelPlay.replay, new List<bool>(levelPlay.stars), levelPlay.isCutscene);
    }

    public void CloseFailureDialog()
    {
        failureDialog.SetActive(false);
    }

	public void QuestsAnimationsFinished()
	{
        StartCoroutine(LockAnimation());
    }

    private IEnumerator LockAnimation()
    {
        // Both tab arguments are Rabbit Rush, so listeners see this as a move from Rabbit Rush to
        // Rabbit Rush.
        SendEvent(new LevelInfoEvent(LevelInfoTabType.RabbitRush, LevelInfoTabType.RabbitRush));
        foreach (GameObject o in lockAnimEnablers)
        {
            o.SetActive(true);
        }

        // A real-time wait, so the delay runs even when the game's time scale is changed. The tab
        // switch then plays its full hide-quests animation.
        yield return new WaitForSecondsRealtime(0.2f);
        ChangeTabToRabbitRush(true);
        
        yield break;
    }

    public override void OnGainFocus()
    {
        Debug.LogWarning("OnGainFocus:" + name);
        DoAnimations(ElementAnimationParam.Trigger.GainFocus);

    }

    private IEnumerator ShowLootboxWithDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        SingletonBase<Router>.Instance.StartRouteModal("LOOTBOX_RECIEVED");
    }

    [EnumAction(typeof(RankScope))]
    public void GoToRankScope(int argument)
    {
        // The int from the UI event is cast to RankScope. A value outside the known scopes reaches
        // the default branch and shows the global view.
        RankScope newScope = (RankScope) argument;
        SetupRankScopes(newScope);
    }

    public void SetupRankScopes(RankScope newScope)
    {
        currentRankScope = newScope;
        
        // The choice is stored in Data as well, so PreShow of the next panel starts in the same
        // scope.
        Data.SetRankScope(newScope);

        if (listWidget != null)
        {
            listWidget.SetScope(newScope);

            // Facebook callbacks
            listWidget.SetFacebookCallback(() =>
            {
                SingletonBase<AppStateManager>.Instance.GetStateTemporary().UpdateRankingsForLevel(levelPlay.level.name);
            }, () =>
            {
                listWidget.ResetList();
            });
        }

        // All three position panels and scope buttons are hidden first, so exactly one pair is
        // left visible after the switch.
        globalPositions.SetActive(false);
        friendPositions.SetActive(false);
		countryPositions.SetActive(false);
		
		globalButton.SetActive(false);
		friendsButton.SetActive(false);
		countryButton.SetActive(false);
		
        switch (newScope)
        {
            case RankScope.Global:
                globalPositions.SetActive(true);
				globalButton.SetActive(true);
                break;
            case RankScope.Friends:
                friendPositions.SetActive(true);
				friendsButton.SetActive(true);
                break;
            case RankScope.Country:
                countryPositions.SetActive(true);
				countryButton.SetActive(true);
                break;
            default:
                globalPositions.SetActive(true);
                globalButton.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Falls back when PreShow found no level in its parameter. It uses the level currently loaded,
    /// or the last one displayed if that is the main menu, or the first level in the list when
    /// nothing is loaded.
    /// </summary>
    private void CheckAndSetupLevel()
    {
        // Set corresponding level play
        if (level == null)
        {
            var currentLevel = Data.GetCurrentLevelData();

            if (currentLevel != null)
            {
                if (currentLevel.IsMainMenu())
                {
                    level = lastLevelDisplayed;
                }
                else
                {
                    level = currentLevel;
                }
            }
            else
            {
                level = Data.GetLevelDataList().FirstOrDefault();
            }
        }

        // Whatever level was chosen is saved as the last played level and the last level shown,
        // for other screens to read.
        levelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(level.levelName);
        SingletonBase<AppStateManager>.Instance.GetStateTemporary().SetLastPlayedLevel(levelPlay);
        Data.SetLastLevelShownInLevelInfo(level);
    }

    public override void PostHide(RouteParams returnValue, object param = null)
    {
        base.PostHide(returnValue, param);

        StopAllCoroutines();

        // Only a real level is remembered, so a null level does not erase the last one displayed.
        if (level != null)
        {
            lastLevelDisplayed = level;
        }

        if (LevelLifecycleManager.IsThisMainMenu())
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        Debug.LogWarning("PostHide END:" + name + " param:" + param);
    }

    private bool AreThereNewStars()
    {
        return LevelStars.IsSomethingNew(oldStars, newStars);
    }

    private void SetupInitialStuff()
    {
    	// Setup info images
    	infoImagesWidget.Init();
        
    	// Info images, header and title are set up for every level, including cutscenes.
    	infoImagesInstantiator.StartInstantiation(level.levelName);
		
    	// Setup header and title
        header = headerInstantiator.myWidget.GetComponent<HeaderWidget>();
        header.SetLevel(level);
        header.SetHeaderTitle("story_header_title");

        // Cutscenes have no quests, times or tabs. They hide the left panel and score panel and
        // show only the play-again button.
        if (levelPlay.isCutscene)
        {
            leftPanelForCutscenes.SetActive(false);
            scoresPanel.gameObject.SetActive(false);
            SetupBottomButtons();
            SetupPlayButtonsImmediate();
            return;
        }

        leftPanelForCutscenes.SetActive(true);

        // Setup quests
        quests = questsInstantiator.myWidget.GetComponent<QuestsWidgetExtended>();

        if (myParam != null && myParam.oldStars != null && myParam.newStars != null)
        {
            oldStars = myParam.oldStars;
            newStars = myParam.newStars;

            // After the stars are read, the parameter's old stars are set to its new stars. If the
            // same parameter is shown again, AreThereNewStars is false and no lock animation can
            // replay.
            myParam.oldStars = myParam.newStars;
        }
        else
        {
            newStars = oldStars = levelPlay.GetLevelStars();
        }

        quests.SetLevelStars(newStars, newStars, true);
        quests.SetParTime(levelPlay.level.parTime);

        // The rehearsal text shows how many quests are still incomplete.
        rehearsalText.SetFormatArguments(new List<string>{newStars.GetAmountNotComplete().ToString()});
        
        listWidget.ResetList();

        var levelPlayRankList = SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetRankingsForLevel(levelPlay.level.name);

        SetupTimesAndPosition(levelPlayRankList);

        SetupTabsInitial();

        // Setup bottom buttons
        SetupBottomButtons();
    }

    private void UpdateRankBasedItems(StateLevelPlayRankLists ranks, bool noAnimation = false)
    {
        // UpdateRankBasedItems' noAnimation argument goes to SetupTimesAndPosition as fadeIn,
        // while listWidget receives it as noAnimation.
        SetupTimesAndPosition(ranks, noAnimation);

        listWidget.SetRanksByLevelRankList(ranks, noAnimation);
    }

    private void SetupTimesAndPosition(StateLevelPlayRankLists ranks = null, bool fadeIn = false)
    {
        // An unfinished level has no times to show: every time is set to infinity and every
        // position shows "#".
        if (!levelPlay.finished)
        {
            bestRunFull.SetTime(Mathf.Infinity);
            bestRunDiff.SetTime(Mathf.Infinity);
            lastRunFull.SetTime(Mathf.Infinity);
            lastRunDiff.SetTimes(Mathf.Infinity, Mathf.Infinity);
            
            positionText.text = "#";
            positionText2.text = "#";
            positionText3.text = "#";
            countryPositionText.text = "#";
            friendPositionText.text = "#";
            return;
        }

        // With no global list, best and last times are compared against infinity and the global
        // positions show "#". The country and friend texts keep their earlier values.
        if (ranks == null || ranks.global.Count == 0)
        {
            bestRunFull.SetTime(levelPlay.time);
            bestRunDiff.SetTimes(levelPlay.time, Mathf.Infinity);

            var lastPlayed =
                SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetLastPlayedLevel(levelPlay.level.name);

            if (lastPlayed != null)
            {
                lastRunFull.SetTime(lastPlayed.time);
                lastRunDiff.SetTimes(lastPlayed.time, Mathf.Infinity);
            }
            else
            {
                lastRunFull.SetTime(Mathf.Infinity);
                lastRunDiff.SetTimes(Mathf.Infinity, Mathf.Infinity);
            }

            positionText.text = "#";
            positionText2.text = "#";
            positionText3.text = "#";
        }
        else
        {
            var firstRank = ranks.global.FirstOrDefault();
            var globalRank = ranks.GetPlayRankForScope(RankScope.Global);
            var countryRank = ranks.GetPlayRankForScope(RankScope.Country);
            var friendRank = ranks.GetPlayRankForScope(RankScope.Friends);

            bestRunFull.SetTime(levelPlay.time);
            // Each diff widget gets the player's time together with the time of the first global
            // entry.
            bestRunDiff.SetTimes(levelPlay.time, firstRank.time);
            
            var lastPlayed =
                SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetLastPlayedLevel(levelPlay.level.name);

            if (lastPlayed != null)
            {
                lastRunFull.SetTime(lastPlayed.time);
                lastRunDiff.SetTimes(lastPlayed.time, firstRank.time);
            }
            else
            {
                lastRunFull.SetTime(Mathf.Infinity);
                lastRunDiff.SetTimes(Mathf.Infinity, Mathf.Infinity);
            }

            if (globalRank != null)
            {
                positionText.text = globalRank.rank.ToString();
                positionText2.text = globalRank.rank.ToString();
                positionText3.text = globalRank.rank.ToString();
            }
            else
            {
                positionText.text = "#";
                positionText2.text = "#";
                positionText3.text = "#";
            }
            
            if (countryRank != null)
            {
                countryPositionText.text = countryRank.rank.ToString();
            }
            else
            {
                countryPositionText.text = "#";
            }
            
            if (friendRank != null)
            {
                friendPositionText.text = friendRank.rank.ToString();
            }
            else
            {
                friendPositionText.text = "#";
            }

            if (fadeIn)
            {
                timeCanvasGroup.DOFade(timeCGTween);

                // The position pops only on the Rabbit Rush tab, when the rank is new in the top
                // 10 or better than lastRank. The rank effect then shows only in Global scope and
                // when the parameter does not mark the animation as already shown.
                if (NeedToAnimatePosition(globalRank))
                {
                    positionText.GetComponent<RectTransform>().localScale = new Vector3(prePopScale, prePopScale, prePopScale);
                    positionText.GetComponent<RectTransform>().DOScale(positionPop);
                    
                    if (!goingToNextPanel)
                    {
                        if (currentRankScope == RankScope.Global)
                        {
                            if (myParam == null || !myParam.shownPositionAnimation)
                            {
                                ShowFXForRank(globalRank);
                            }
                        }
                    }
                }
            }
            else
            {
                positionText.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }

            if (globalRank != null)
            {
                // The baseline is set after the animation check, so the first rank is compared
                // against 0 and later ranks against that first one. For example, a first rank of 7
                // pops with top10, and a later rank of 2 beats 7 and shows top3.
                if (lastRank == 0)
                {
                    lastRank = globalRank.rank;
                }
            }
        }
    }

	private void SetupTabsInitial()
	{
        // Precedence: a notification opens Rabbit Rush; returning from the level just played opens
        // the mode that was played; otherwise Rabbit Rush opens only when all stars are done and
        // none are new.
        if (myParam != null && myParam.fromNotification)
        {
            ChangeTabToRabbitRush(false);
            TurnOnTabPanelsImmediate(false);
            SetupPlayButtonsImmediate();
            return;
        }

		// Coming back from the level just played reopens the tab of the mode that was played.
		if (SingletonBase<LoadManager>.Instance.currentSceneData != null && myParam != null && SingletonBase<LoadManager>.Instance.currentSceneData.levelData.Equals(myParam.level))
		{
            if (SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode == LevelPlayMode.RabbitRush)
			{
				// Show rabbit rush
				ChangeTabToRabbitRush(false);
				TurnOnTabPanelsImmediate(false);
                SetupPlayButtonsImmediate();
				return;
			}

			if (SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode == LevelPlayMode.Rehearsal)
			{
				// Show rehearsal
				ChangeTabToRehearsal(false);
				TurnOnTabPanelsImmediate(true);
                SetupPlayButtonsImmediate();
                return;
			}
		}

        // For example, a level just completed for the first time has new stars, so it opens on
        // Rehearsal and DoAnimations can then play the lock animation toward Rabbit Rush.
        if (newStars.AllFinished() && !AreThereNewStars())
		{
			// Show rabbit rush
			ChangeTabToRabbitRush(false);
            TurnOnTabPanelsImmediate(false);
			SetupPlayButtonsImmediate();
		}
		else
		{
			// Show rehearsal
			ChangeTabToRehearsal(false);
            TurnOnTabPanelsImmediate(true);
			SetupPlayButtonsImmediate();
		}
	}

	/// <summary>
	/// Snaps the panels to their final positions without tweens. The shown positions are half the
	/// tween values, matching the X targets ShowQuests and HideQuests use.
	/// </summary>
	private void TurnOnTabPanelsImmediate(bool rehearsal)
	{
        if (rehearsal)
        {
            timePanel.anchoredPosition = new Vector2(timeHide.value, timePanel.anchoredPosition.y);
            scoresPanel.anchoredPosition = new Vector2(scoresHide, scoresPanel.anchoredPosition.y);
            questsPanel.anchoredPosition = new Vector2(questsShow.value/2f, questsPanel.anchoredPosition.y);
            questsPanel.gameObject.SetActive(true);
        }
        else
        {
            timePanel.anchoredPosition = new Vector2(timeShow.value /2f, timePanel.anchoredPosition.y);
            scoresPanel.anchoredPosition = new Vector2(scoresShow/2f, scoresPanel.anchoredPosition.y);
            questsPanel.anchoredPosition = new Vector2(questsHide.value, questsPanel.anchoredPosition.y);
            questsPanel.gameObject.SetActive(false);
            quests.SetLevelStars(newStars, newStars, true);
        }

        timePanel.gameObject.SetActive(!rehearsal);
        scoresPanel.gameObject.SetActive(!rehearsal);
	}

	/// <summary>
	/// All three play buttons are hidden and parked first, then at most one is placed at its saved
	/// position, based on cutscene, tab, finished state and next-level lock.
	/// </summary>
	private void SetupPlayButtonsImmediate()
	{
        // Hide all play buttons
        playFirstButton.anchoredPosition = new Vector2(playButtonsHideX, playFirstButton.anchoredPosition.y);
        playFirstButton.gameObject.SetActive(false);

        playAgainButton.anchoredPosition = new Vector2(playButtonsHideX, playAgainButton.anchoredPosition.y);
        playAgainButton.gameObject.SetActive(false);

        rabbitRushButton.anchoredPosition = new Vector2(playButtonsHideX, rabbitRushButton.anchoredPosition.y);
		rabbitRushButton.gameObject.SetActive(false);

        if (levelPlay.isCutscene)
        {
            playAgainButton.anchoredPosition = origPlayAgainPos;
            playAgainButton.gameObject.SetActive(true);
            return;
        }

        // Determine what to show
        if (currentTab == LevelInfoTabType.RabbitRush)
		{
            if (ShouldNextLevelBeShown())
            {
                rabbitRushButton.anchoredPosition = origRabbitRushPos;
            }
            else
            {
                // With the next level locked, the Rabbit Rush button takes the play-first button's
                // position.
                rabbitRushButton.anchoredPosition = origPlayFirstPos;
            }
            
			rabbitRushButton.gameObject.SetActive(true);
		}
		else
		{
			// A level counts as played if it is finished or the next level is already open. Then
			// Play Again is shown; otherwise Play First.
			if (levelPlay.finished || ShouldNextLevelBeShown())
			{
                playAgainButton.anchoredPosition = origPlayAgainPos;
				playAgainButton.gameObject.SetActive(true);
			}
			else
			{
                playFirstButton.anchoredPosition = origPlayFirstPos;
				playFirstButton.gameObject.SetActive(true);
			}
		}
	}

	private void SetupBottomButtons()
	{
        // Buttons appear in place only when the one-time info animation has already played.
        // Otherwise Watch Best is parked at the tween start for AnimateButtons to slide in.
        if (!levelPlay.isCutscene && currentTab == LevelInfoTabType.RabbitRush && levelPlay.levelInfoAnimationPlayed && levelPlay.finished)
        {
            MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition.x, watchBestButtonDefaultY);
            MiddleWatchBest.SetActive(true);
        }
        else
        {
            MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition = 
                new Vector2(MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition.x, watchBestAnim.value);
            MiddleWatchBest.SetActive(false);
        }

        if (ShouldNextLevelBeShown() && levelPlay.levelInfoAnimationPlayed)
        {
            RightNextLevel.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                RightNextLevel.GetComponent<RectTransform>().anchoredPosition.x, nextButtonDefaultY);
            RightNextLevel.SetActive(true);
        }
        else
        {
            RightNextLevel.SetActive(false);
        }
    }

    private bool ShouldNextLevelBeShown()
    {
        return !SingletonBase<AppStateManager>.Instance.GetLevelPlayList().IsNextLevelLocked(levelPlay);
    }

    private bool CanDoInput ()
    {
        return panelShownAndReady;
    }

    public void OnNextButton(bool forced = false)
    {
       
        // With the next level locked, input is switched back on and nothing else happens.
        if (SingletonBase<AppStateManager>.Instance.GetLevelPlayList().IsNextLevelLocked(levelPlay))
        {
            InputManager.uiInputDisabled = false;
            return;
        }

        // forced skips only the uiInputDisabled check. The panel must still be shown and ready.
        if (!CanDoInput() || (InputManager.uiInputDisabled && !forced))
        {
            return;
        }
        // Both flags block further input until the next panel takes over, so quick taps or swipes
        // cannot start two routes.
        panelShownAndReady = false;
        InputManager.uiInputDisabled = true;

        Data.SetOverrideLastPlayedToNullOnce();
        
        SoundManager.Play(SoundEventType.Shooriken);

        var nlp = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetNextLevelPlay(levelPlay);

        if (SingletonBase<LoadManager>.Instance.currentSceneData != null)
        {
            // The played mode is cleared so the next panel does not reopen a tab from the last
            // run; SetupTabsInitial falls back to the stars.
            SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode = LevelPlayMode.Undefined;
        }
        
        // The ranking list is cleared before the route starts. The next level info panel slides in
        // from the right carrying the neighbouring level.
        StartCoroutine(SwitchToNextPanel(() =>
        {
            SingletonBase<Router>.Instance.StartRouteSync(GetNextLevelInfoRouteName(), PanelAnimationDirection.SlideLeft, new ParamUILevelInfo(Data.GetLevelDataEntry(nlp.level.name), FromPanel.LevelInfoPanel));
        }));
    }

    public void OnPreviousButton(bool forced = false)
    {
        // Mirrors OnNextButton for the previous level, sliding the other way.
        if (SingletonBase<AppStateManager>.Instance.GetLevelPlayList().IsPrevLevelLocked(levelPlay))
        {
            InputManager.uiInputDisabled = false;
            return;
        }

        if (!CanDoInput() || (InputManager.uiInputDisabled && !forced))
        {
            return;
        }

        panelShownAndReady = false;
        InputManager.uiInputDisabled = true;
        
        Data.SetOverrideLastPlayedToNullOnce();
        
        SoundManager.Play(SoundEventType.Shooriken);

        var plp = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetPrevLevelPlay(levelPlay);

        if (SingletonBase<LoadManager>.Instance.currentSceneData != null)
        {
            SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode = LevelPlayMode.Undefined;
        }
        
        StartCoroutine(SwitchToNextPanel(() =>
        {
            SingletonBase<Router>.Instance.StartRouteSync(GetNextLevelInfoRouteName(), PanelAnimationDirection.SlideRight, new ParamUILevelInfo(Data.GetLevelDataEntry(plp.level.name), FromPanel.LevelInfoPanel));
        }));
    }
    
    private IEnumerator SwitchToNextPanel(Action onDone)
    {
        yield return listWidget.ClearAll(false);
        onDone();
    }

    /// <summary>
    /// Navigation always targets the route id other than this panel's own, so the outgoing and
    /// incoming panels are two different instances.
    /// </summary>
    private string GetNextLevelInfoRouteName()
    {
        if (isDuplicate)
        {
            return "LEVEL_INFO";
        }

        return "LEVEL_INFO_D";
    }

    public void LoadSelectedLevel()
    {
        // The level and tab are read inside the fade callback, so they are the values current when
        // the fade finishes.
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(
            new UIEvent(
                UIEvent.Type.TransitionFadeIn, 
                new TransitionParam(-1, () =>
                {
                    var lm = SingletonBase<LoadManager>.Instance;
                    
                    int worldNumber = level.worldNumber;
                    int worldIndex = level.worldIndex;
                    
                    var levelPlayMode = GetLevelPlayModeFromTab();
                    
                    lm.LoadSpecificLevel(worldNumber, worldIndex, PlayMode.Solo, true, true, levelPlayMode);
                }
            )));
    }

    /// <summary>
    /// Converts the open tab to the mode the level is loaded in. Any other tab logs an error and
    /// gives Undefined.
    /// </summary>
    private LevelPlayMode GetLevelPlayModeFromTab()
    {
        if (currentTab == LevelInfoTabType.Rehearsal)
        {
            return LevelPlayMode.Rehearsal;
        }
        if (currentTab == LevelInfoTabType.RabbitRush)
        {
            return LevelPlayMode.RabbitRush;
        }
        
        Debug.LogError("Unknown tab to set for LevelPlayMode");
        
        return LevelPlayMode.Undefined;
    }

    public void RestartLevel()
    {
        var mode = PlayMode.Solo;
        // Reads currentSceneData without a null check, so this expects a level to be loaded.
        // Friends mode follows that scene's playWithFriends setting.
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.playWithFriends)
        {
            mode = PlayMode.WithFriends;
        }

        StartCoroutine(DoFadeInBefore(() =>
        {
            var lm = SingletonBase<LoadManager>.Instance;
            
            var levelPlayMode = GetLevelPlayModeFromTab();
            
            lm.RestartCurrentLevel(mode, true, true, levelPlayMode);
        }));
    }

    public void WatchBestReplays()
    {
        // Nothing happens when RabbitUtils says replays are disabled for this level.
        if (!RabbitUtils.ShouldEnableReplay(level))
        {
            return;
        }

        // Coming from the win panel, the replays include the player (BestWithPlayer); from
        // anywhere else, only the best runs (BestWithoutPlayer). Both use the current rank scope.
        if (myParam != null && myParam.fromPanel == FromPanel.WinPanel)
        {
            SceneSingletonBase<UIRoot>.Instance.SendUIEvent(
                new UIEvent(
                    UIEvent.Type.TransitionFadeIn, 
                    new TransitionParam(-1, () =>
                    {
                        var lm = SingletonBase<LoadManager>.Instance;
                        
                        int worldNumber = level.worldNumber;
                        int worldIndex = level.worldIndex;
                        var selectedMode = PlayMode.BestWithPlayer;
                        var selectedScope = currentRankScope;
                     
                        lm.LoadSpecificLevel(worldNumber, worldIndex, selectedMode, true, true, LevelPlayMode.Undefined, selectedScope);
                    }
                    )));
        }
        else
        {
            SceneSingletonBase<UIRoot>.Instance.SendUIEvent(
                new UIEvent(
                    UIEvent.Type.TransitionFadeIn, 
                    new TransitionParam(-1, () =>
                    {
                        var lm = SingletonBase<LoadManager>.Instance;

                        int worldNumber = level.worldNumber;
                        int worldIndex = level.worldIndex;
                        var selectedMode = PlayMode.BestWithoutPlayer;
                        var selectedScope = currentRankScope;
                     
                        lm.LoadSpecificLevel(worldNumber, worldIndex, selectedMode, true, true, LevelPlayMode.Undefined, selectedScope);
                    }
                    )));
        }
    }

    /// <summary>
    /// Swipes use the same checks as the arrow buttons, without forcing.
    /// </summary>
    public void OnSwipeLeft()
    {
        OnNextButton();
    }

    public void OnSwipeRight()
    {
        OnPreviousButton();
    }

    public void Offset(Vector2? offsetPerc) {}

    [Space]
    public float lootboxShowDelay = 1f;

    [Space]
    public float prePopScale = 0.5f;

    public void ChangeTabToRehearsal(bool playAnim = true)
    {
    	rabbitRushHelp.SetActive(false);
    	// The event is sent before the early return, so listeners hear about a tab press even when
    	// the tab does not change.
    	SendEvent(new LevelInfoEvent(LevelInfoTabType.Rehearsal, currentTab));
		
    	if (currentTab == LevelInfoTabType.Rehearsal)
		{
			return;
        }
		
    	currentTab = LevelInfoTabType.Rehearsal;
        
		if (playAnim)
		{
            // Input stays disabled until ShowQuests finishes and turns it back on.
            InputManager.uiInputDisabled = true;
			StartCoroutine(ShowQuests());
		}
    }

    public void RabbitRushPressed()
    {
        // Pressing Rabbit Rush while already on that tab opens the RABBIT_RUSH_LOCKED modal
        // instead of switching.
        if (currentTab == LevelInfoTabType.RabbitRush)
        {
            SingletonBase<Router>.Instance.StartRouteModal("RABBIT_RUSH_LOCKED");
        }
        else
        {
            ChangeTabToRabbitRush(true);
        }
    }
    
    public void ChangeTabToRabbitRush(bool playAnim = true)
    {
        rabbitRushHelp.SetActive(true);
        SendEvent(new LevelInfoEvent(LevelInfoTabType.RabbitRush, currentTab));

		if (currentTab == LevelInfoTabType.RabbitRush)
		{
			return;
        }
		
    	currentTab = LevelInfoTabType.RabbitRush;
		
		if (playAnim)
		{
            InputManager.uiInputDisabled = true;
			StartCoroutine(HideQuests());
		}
    }

	private IEnumerator ShowQuests()
	{
        // The scores panel and Rabbit Rush button tween alongside the time panel, and only the
        // time panel's tween is waited on before they are hidden.
        scoresPanel.DOAnchorPosX(scoresHide, timeHide);
        rabbitRushButton.DOAnchorPosX(playButtonsHideX, timeHide);
        yield return timePanel.DOAnchorPosX(timeHide).WaitForCompletion();

        scoresPanel.gameObject.SetActive(false);
        timePanel.gameObject.SetActive(false);

        rabbitRushButton.gameObject.SetActive(false);

        // Show play buttons
        if (levelPlay.finished)
        {
            playAgainButton.gameObject.SetActive(true);
        }
        else
        {
            playFirstButton.gameObject.SetActive(true);
        }

        // The play buttons start at the hide X and slide in with the quests panel's tween
        // settings.
        playFirstButton.anchoredPosition = new Vector2(playButtonsHideX, origPlayFirstPos.y);
        playAgainButton.anchoredPosition = new Vector2(playButtonsHideX, origPlayAgainPos.y);

        questsPanel.gameObject.SetActive(true);
        
        playFirstButton.DOAnchorPosX(origPlayFirstPos.x, questsShow);
        playAgainButton.DOAnchorPosX(origPlayAgainPos.x, questsShow);

		// If Watch Best is not already at its hidden Y, it is placed at its rest Y and tweened
		// down to the hidden value, then turned off.
		if (MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition.y != watchBestAnim.value)
		{
			MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition =
				new Vector2(MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition.x, watchBestButtonDefaultY);
			MiddleWatchBest.SetActive(true);
			
			yield return MiddleWatchBest.GetComponent<RectTransform>()
				.DOAnchorPosY(watchBestAnim).WaitForCompletion();
				
			MiddleWatchBest.SetActive(false);
		}
        
        // The quests panel ends at half of questsShow.value, the same spot
        // TurnOnTabPanelsImmediate uses.
        yield return questsPanel.DOAnchorPosX(questsShow.value / 2f, questsShow).WaitForCompletion();

        InputManager.uiInputDisabled = false;
    }

    private IEnumerator HideQuests()
    {
        playFirstButton.DOAnchorPosX(playButtonsHideX, questsHide);
        playAgainButton.DOAnchorPosX(playButtonsHideX, questsHide);
        
        // Quests slide out first. The play buttons are then swapped for the Rabbit Rush button,
        // which slides in from the hide X.
        yield return questsPanel.DOAnchorPosX(questsHide).WaitForCompletion();

        questsPanel.gameObject.SetActive(false);

        quests.SetLevelStars(newStars, newStars, true);

        playFirstButton.gameObject.SetActive(false);
        playAgainButton.gameObject.SetActive(false);
        
        rabbitRushButton.anchoredPosition = new Vector2(playButtonsHideX, origRabbitRushPos.y);
        rabbitRushButton.gameObject.SetActive(true);
        
        scoresPanel.gameObject.SetActive(true);
        timePanel.gameObject.SetActive(true);
        // With the next level locked, the Rabbit Rush button goes to the play-first slot, as in
        // SetupPlayButtonsImmediate.
        if (ShouldNextLevelBeShown())
        {
            rabbitRushButton.DOAnchorPosX(origRabbitRushPos.x, timeShow);
        }
        else
        {
            rabbitRushButton.DOAnchorPosX(origPlayFirstPos.x, timeShow);
        }
        scoresPanel.DOAnchorPosX(scoresShow/2f, timeShow);
        yield return timePanel.DOAnchorPosX(timeShow.value / 2f, timeShow).WaitForCompletion();
		
		// Watch Best rises only for finished levels and only when it is not already at its rest Y.
		if (levelPlay.finished)
		{
			if (MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition.y != watchBestButtonDefaultY)
			{
				MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition = 
                    new Vector2(MiddleWatchBest.GetComponent<RectTransform>().anchoredPosition.x, watchBestAnim.value);
				MiddleWatchBest.SetActive(true);
				yield return MiddleWatchBest.GetComponent<RectTransform>().DOAnchorPosY(watchBestButtonDefaultY, watchBestAnim.duration).SetEase(watchBestAnim.ease, watchBestAnim.overshoot).SetDelay(watchBestAnim.delay).WaitForCompletion();
			}
		}
		InputManager.uiInputDisabled = false;
	}
    public void GoToLevelSelect(bool forced = false)
    {
        // The ranking list is cleared before leaving. Outside the main menu, the route waits for
        // the fade-in transition to finish.
        StartCoroutine(SwitchToNextPanel(() =>
        {
            if (LevelLifecycleManager.IsThisMainMenu())
            {
                SingletonBase<Router>.Instance.StartRoute("LEVEL_SELECT");
            }
            else
            {
                UITransitionCanvas.WaitForFadeInAutonomous(() =>
                {
                    SingletonBase<Router>.Instance.StartRoute("LEVEL_SELECT");
                });
            }
        }));
    }

    public void RTFM()
    {
        // The interrupted level is stored on the settings panel before its Help tab opens.
        SettingsPanelNEW.levelInterrupted = level;
        GotoSettingsTab(SettingsPanelNEW.SettingsTab.Help);
    }
    
    private bool NeedToAnimatePosition(StateLevelPlayRank rank)
    {
        if (rank == null || currentTab != LevelInfoTabType.RabbitRush)
        {
            return false;
        }

        // With no baseline yet, any top-10 rank counts as new. After that, only a rank better than
        // the baseline does, so an unchanged or worse rank never pops.
        if (lastRank == 0 && rank.rank <= 10)
        {
            return true;
        }
        if (rank.rank < lastRank)
        {
            return true;
        }
        
        return false;
    }

    private void ShowFXForRank(StateLevelPlayRank rank)
    {
        if (rank == null)
        {
            return;
        }
        
        // Checked from best to worst, so each rank shows one effect: 1 shows top1, 2 to 3 show
        // top3, 4 to 10 show top10, and a rank above 10 that beats lastRank shows beatOwnTime.
        if (rank.rank == 1)
        {
            top1.SetActive(true);
            return;
        }

        if (rank.rank <= 3)
        {
            top3.SetActive(true);
            return;
        }

        if (rank.rank <= 10)
        {
            top10.SetActive(true);
            return;
        }

        if (rank.rank < lastRank)
        {
            beatOwnTime.SetActive(true);
            return;
        }
    }
    
    public static void SendEvent(LevelInfoEvent e, object sender = null)
    {
        // The handler is copied to a local first, so a listener removed between the null check and
        // the call cannot leave a null delegate.
        EventHandler<LevelInfoEvent> handler = levelInfoEvents;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public static void AddListener(EventHandler<LevelInfoEvent> listener)
    {
        // The event is static, so listeners hear both panel instances and must remove themselves
        // with RemoveListener.
        levelInfoEvents += listener;
    }

    public static void RemoveListener(EventHandler<LevelInfoEvent> listener)
    {
        levelInfoEvents -= listener;
    }
}
