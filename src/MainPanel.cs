/*
 * Drives the main menu screen, which shows the last played story level, gold gained since the
 * previous screen, and an arena section whose visible group and timers depend on whether the arena
 * is locked, open or closed. PreShow gathers state from AppStateManager, registers arena start and
 * end listeners that PreHide removes, and requests rankings whose callback fills the position and
 * time-delta texts. Setting arenaClosed reruns the timer, ranking and visibility setup, so each
 * arena state change ends in ShowArenaPanel. PostShow clears preload objects and plays the gold
 * count-up that PreShow prepared. Buttons route to the story, arena, profile and a hidden debug
 * panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class MainPanel : UIPanelBase {

    /// <summary>
    /// Assigning this property, even to its current value, immediately rebuilds the arena timers,
    /// status keys, rankings and visible groups through InitArenaClosed or InitArenaOpen.
    /// </summary>
    public bool arenaClosed{
        get{ return _arenaClosed; }
        set{ 
            _arenaClosed = value;
            if(_arenaClosed){
                InitArenaClosed();
            }else{
                InitArenaOpen();
            }
        }
    }
    /// <summary>
    /// Arena timer, position and delta values are written to two or three parallel widgets, which
    /// are always updated together.
    /// </summary>
    [Space]
    public TimeText arenaTimeText;
    public TimeText arenaTimeText2;
    public TimeText arenaTimeText3;
    [Space]
    public TextMeshProUGUI galacticPosition;
    public TextMeshProUGUI galacticPosition2;
    public TimeText galacticDelta;
    public TimeText galacticDelta2;
    public TextMeshProUGUI friendsPosition;
    public TextMeshProUGUI friendsPosition2;
    public TimeText friendsDelta;
    public TimeText friendsDelta2;
    public TextMeshProUGUI countryPosition;
    public TextMeshProUGUI countryPosition2;
    public TimeText countryDelta;
    public TimeText countryDelta2;
    public TextMeshProUGUI galacticCount;
    public TextMeshProUGUI friendsCount;
    public TextMeshProUGUI countryCount;
    [Space]
    public TextMeshProUGUI xpAmmount;

    [Space]
    public TranslationText arenaStatusText;
    public TranslationText arenaStatusText2;
    public TranslationText arenaStatusText3;

    [Space]
    public TextMeshProUGUI levelNumber;
    public TextMeshProUGUI levelName;
    public MainImagesWidget mainImagesWidget;
    public MainImageInstantiator mainImageInstantiator;

    [Space]
    public CountUpWidget goldCountWidget;
    public CurrencyAmountWidget goldWidget;

    public TweenParameters goldCountPop;
    public TweenParameters goldCountReturn;

    [Space]
    public GameObject arenaPanel;
    public HorizontalLayoutGroup panelsLayoutGroup;
    /// <summary>
    /// Right padding of the panels layout while the arena panel is visible; overridenRight is used
    /// while it is hidden.
    /// </summary>
    public int defaultRight;
    public static bool canShowPhase1 = true;
    public static int levelNumberToUnlockArena = 6;

    StateArenaDescriptor currentArena;
    Vector2 hidePos = new Vector2(0, 5000);
    bool _arenaClosed;
    public float initTimeout = 4;

    [Space]
    public List<GameObject> arenaDisabledList = new List<GameObject>();
    public List<GameObject> arenaEnabledPlayedList = new List<GameObject>();
    public List<GameObject> arenaEnabledNotPlayedList = new List<GameObject>();
    public List<GameObject> arenaEnabledRestartingList = new List<GameObject>();

    /// <summary>
    /// Starts true, so ShowArenaPanel shows the locked group until CheckArenaUnlock has run.
    /// </summary>
    bool arenaDisabledByUnlockedLevel = true;

    /// <summary>
    /// The closing key is paired with the time until the arena ends, and the restarting key with
    /// the time until it starts.
    /// </summary>
    public string arenaClosingKey = "main_menu_space_arena_closing_in";
    public string arenaRestartingKey = "main_menu_space_arena_restarting_in";

    public static bool levelSelectFinished;
    /// <summary>
    /// Set in PreShow from the route parameter and consumed by DoCoinAnimations from PostShow; null
    /// when the panel was opened without gold information.
    /// </summary>
    GoldRecievedParams myParam;

    StateLevelPlay lastPlayedLevel;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null){

        PreShowStaticStuff();

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
        // SetupLevel falls back to the first level of the ordered list when this is null or has no
        // level.
        SetupLevel(SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetLastPlayedLevel());
        SingletonBase<AppStateManager>.Instance.GetStateTemporary().UpdateUserRanks();
        // These registrations are paired with the removals in PreHide, so each show adds one
        // listener of each kind.
        SingletonBase<AppStateManager>.Instance.AddArenaStartListener(OnArenaStart);
        SingletonBase<AppStateManager>.Instance.AddArenaEndListener(OnArenaEnd);
        currentArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena();

        // When a newly finished arena is pending, its results panel is opened and the last played
        // arena is removed from the list.
        if(SingletonBase<AppStateManager>.Instance.GetArenaList()
           .IsNewAfterPlayedArena()){
            SingletonBase<Router>.Instance.StartRoute("ARENA_COMPLETED_PANEL");
            SingletonBase<AppStateManager>.Instance.GetArenaList().RemoveLastPlayedArena();
        }

        if(currentArena != null && currentArena.arena != null){
            // NotStarted and Closed both count as closed; states other than these three leave
            // arenaClosed unchanged.
            switch(currentArena.arena.GetArenaState()){
                case StateArenaState.NotStarted:
                    arenaClosed = true;
                    break;
                case StateArenaState.Open:
                    arenaClosed = false;
                    break;
                case StateArenaState.Closed:
                    arenaClosed = true;
                    break;
            }

            // UpdateArenaCounts is passed as the callback that writes the three participant
            // counts.
            currentArena.arena.UpdateCounts(UpdateArenaCounts);

            // With no plays yet the leaderboard is requested, otherwise the player's own ranking;
            // both answers go to OnArenaRankings.
            if(currentArena.arena.playCount == 0){
                SingletonBase<ZenririoNetworkManager>.Instance.GetArenaLeaderboard(OnArenaRankings);
            }else{
                SingletonBase<ZenririoNetworkManager>.Instance.GetArenaRanking(OnArenaRankings);
            }
        }else{
            // Without an arena the section is treated as closed, which sets the timers to
            // infinity.
            arenaClosed = true;
        }

        // Unlocked: show the arena panel with normal padding and record that the unlock was shown.
        // Locked: hide it and use overridenRight padding.
        if(SingletonBase<AppStateManager>.Instance.GetLevelPlayList()
           .FinishedLevelAmount(levelNumberToUnlockArena)) {
            Data.SetArenaUnlockedShown(true);
            arenaPanel.SetActive(true);
            panelsLayoutGroup.padding.right = defaultRight;
        }else{
            arenaPanel.SetActive(false);
            panelsLayoutGroup.padding.right = overridenRight;
        }

        CheckArenaUnlock();

        // Reapplies the visible groups with the lock flag CheckArenaUnlock just refreshed; the
        // arenaClosed assignment above ran ShowArenaPanel with the previous flag.
        ShowArenaPanel();

        myParam = null;

        if(param is GoldRecievedParams){
            myParam = (GoldRecievedParams)param;

            // With gold received, the currency widget is frozen and the counter is preset to the
            // old balance at preGoldCountScale (0.5 by default), ready for DoCoinAnimations to pop
            // it and count up.
            if(myParam.ammountRecieved > 0){
                goldWidget.enabled = false;
                goldCountWidget.SetInitialValue(myParam.goldCurrent);

                (goldCountWidget.transform as RectTransform).localScale = 
                    new Vector2(preGoldCountScale, preGoldCountScale);
            }
        }else{
            // When the param carries zero gold, goldWidget.enabled is left as it was here and
            // DoCoinAnimations re-enables it later.
            goldWidget.enabled = true;
        }

        // Preload objects are only animated off screen here; DestroyPreloadStuff in PostShow
        // removes them.
        HidePreloadStuff(myPanelAnimation);

        yield break;
    }

    public override IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        PreHideStaticStuff();

        SingletonBase<AppStateManager>.Instance.RemoveArenaStartListener(OnArenaStart);
        SingletonBase<AppStateManager>.Instance.RemoveArenaEndListener(OnArenaEnd);
        yield break;
    }

    /// <summary>
    /// Counts the gold counter from goldCurrent to goldCurrent + ammountRecieved over
    /// goldCountPop.duration while popping its scale, e.g. 120 plus 30 counts up to 150, then
    /// tweens the scale back with goldCountReturn.
    /// </summary>
    IEnumerator DoCoinAnimations(){
        if(myParam == null)
            yield break;

        if(myParam.ammountRecieved > 0){
            goldCountWidget.SetInitialValue(myParam.goldCurrent);
            
            (goldCountWidget.transform as RectTransform).DOScale(goldCountPop);
            yield return goldCountWidget.StartCounting(
                myParam.goldCurrent + myParam.ammountRecieved, 
                goldCountPop.duration).WaitForCompletion();
            (goldCountWidget.transform as RectTransform).DOScale(goldCountReturn);

            // Zeroing the amount stops a later run with the same param object from counting up a
            // second time.
            myParam.ammountRecieved = 0;
        }

        // Re-enabled even when nothing was counted.
        goldWidget.enabled = true;
    }

    /// <summary>
    /// Recomputed on demand because levels may be finished while the panel exists; true means the
    /// arena is locked.
    /// </summary>
    void CheckArenaUnlock(){
        arenaDisabledByUnlockedLevel =
           !SingletonBase<AppStateManager>.Instance.GetLevelPlayList()
           .FinishedLevelAmount(levelNumberToUnlockArena);
    }

    /// <summary>
    /// Waits one frame and retries with null, so SetupLevel again falls back to the ordered list;
    /// this repeats every frame until the list has an entry.
    /// </summary>
    IEnumerator TryLevelSetupLater(){
        yield return null;

        SetupLevel(null);
    }

    /// <summary>
    /// Uses the given level unless it or its level is null, in which case the first entry of the
    /// ordered level list is used.
    /// </summary>
    void SetupLevel(StateLevelPlay stateLevel){
        mainImagesWidget.Init();

        if(stateLevel == null || stateLevel.level == null){
            stateLevel = SingletonBase<AppStateManager>.Instance
                .GetLevelPlayList().GetOrderedList().FirstOrDefault();
        }

        if(stateLevel == null){
            StartCoroutine(TryLevelSetupLater());
            return;
        }

        // Read later by StoryButtonPresed and WholeStoryPresed.
        lastPlayedLevel = stateLevel;

        if(stateLevel == null || stateLevel.level == null){
            mainImageInstantiator.gameObject.SetActive(false);
            levelNumber.gameObject.SetActive(false);
            levelName.gameObject.SetActive(false);
        }else{
            mainImageInstantiator.gameObject.SetActive(true);
            levelNumber.gameObject.SetActive(true);
            levelName.gameObject.SetActive(true);

            mainImageInstantiator.StartInstantiation(stateLevel.level.name);
            // A sequence of 7, for example, is shown as "#7".
            levelNumber.text = "#" + stateLevel.sequence;
            levelName.text = Data.GetLevelDataEntry(stateLevel.level.name).displayName;
        }
    }

    /// <summary>
    /// Listener registered in PreShow; it refetches the current arena before the setter rebuilds
    /// the section as open.
    /// </summary>
    void OnArenaStart(StateArena arena){
        currentArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena();
        arenaClosed = false;
    }

    /// <summary>
    /// Also repeats the completed-arena check from PreShow, so a finished arena's results panel can
    /// open while the menu is showing.
    /// </summary>
    void OnArenaEnd(StateArena arena){
        currentArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena();
        arenaClosed = true;

        if(SingletonBase<AppStateManager>.Instance.GetArenaList()
           .IsNewAfterPlayedArena()){
            SingletonBase<Router>.Instance.StartRoute("ARENA_COMPLETED_PANEL");
            SingletonBase<AppStateManager>.Instance.GetArenaList().RemoveLastPlayedArena();
        }
    }

    void DestroyPreloadStuff(){
        GameObject[] preloadStuffs = GameObject.FindGameObjectsWithTag(TAGS.PRELOAD_STUFF);
        if(preloadStuffs != null){
            foreach(var stuff in preloadStuffs){
                Destroy(stuff);
            }
        }
    }

    /// <summary>
    /// With a panel animation, each preload object's first Image, inactive ones included, slides to
    /// the inverse of the default show direction times 1.5, using that animation's duration and
    /// ease; without one the objects are destroyed at once.
    /// </summary>
    public static void HidePreloadStuff(IUIPanelAnimation panelAnimation = null){
        GameObject[] preloadStuffs = GameObject.FindGameObjectsWithTag(TAGS.PRELOAD_STUFF);
        if(preloadStuffs != null){
            foreach(var stuff in preloadStuffs){
                if(panelAnimation != null){
                    var image = stuff.GetComponentInChildren<Image>(true);
                    if(image != null){
                        PanelAnimationParam param = panelAnimation.GetDefaultShow();
                        var rect = image.transform as RectTransform;
                        rect.DOAnchorPos(UIPanelAnimation.GetInversePosition(param.direction) * 1.5f, 
                                         param.duration).SetEase(param.ease, param.easeOvershoot);
                    }
                }else{
                    Destroy(stuff);
                }
            }
        }
    }
    public int overridenRight = 8;
    public float preGoldCountScale = 0.5f;
    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow (returnValue, param);

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));

        // Removes the preload objects that PreShow only moved away.
        DestroyPreloadStuff();
        UITransitionCanvas.panicButtonEnabled = true;

        // The count-up runs only when PreShow received gold parameters.
        if(myParam != null){
            StartCoroutine(DoCoinAnimations());
        }
    }

    /// <summary>
    /// Fills the global, friends and country rows from ranks stored on currentArena.arena rather
    /// than from the argument, so currentArena and its arena must be non-null. A missing play or a
    /// rank of 0 or less shows "#"; each delta pair gets the player's time and the best time for
    /// that scope.
    /// </summary>
    void OnArenaRankings(StateArenaPlayRankLists lists = null){
        StateArenaPlay rankPlay;
        StateArenaPlay bestPlay;

        rankPlay = currentArena.arena.GetArenaRankForScope(RankScope.Global);
        bestPlay = currentArena.arena.bestRankPlay;

        if(rankPlay != null && rankPlay.rank > 0){
            galacticPosition.text = rankPlay.rank.ToString();
            galacticPosition2.text = rankPlay.rank.ToString();
        }else{
            galacticPosition.text = "#";
            galacticPosition2.text = "#";
        }

        ArenaPlayerNameAndTime playerTime = 
            ArenaPlayerNameAndTime.SetNameAndTime(rankPlay);
        
        ArenaPlayerNameAndTime bestTime = 
            ArenaPlayerNameAndTime.SetNameAndTime(bestPlay);
        
        galacticDelta.SetTimes(playerTime.time, bestTime.time);
        galacticDelta2.SetTimes(playerTime.time, bestTime.time);

        rankPlay = currentArena.arena.GetArenaRankForScope(RankScope.Friends);
        bestPlay = currentArena.arena.bestFriendRankPlay;

        if(rankPlay != null && rankPlay.rank > 0){
            friendsPosition.text = rankPlay.rank.ToString();
            friendsPosition2.text = rankPlay.rank.ToString();
        }else{
            friendsPosition.text = "#";
            friendsPosition2.text = "#";
        }

        playerTime = ArenaPlayerNameAndTime.SetNameAndTime(rankPlay);
        
        bestTime = ArenaPlayerNameAndTime.SetNameAndTime(bestPlay);

        friendsDelta.SetTimes(playerTime.time, bestTime.time);
        friendsDelta2.SetTimes(playerTime.time, bestTime.time);

        rankPlay = currentArena.arena.GetArenaRankForScope(RankScope.Country);
        bestPlay = currentArena.arena.bestCountryRankPlay;

        if(rankPlay != null && rankPlay.rank > 0){
            countryPosition.text = rankPlay.rank.ToString();
            countryPosition2.text = rankPlay.rank.ToString();
        }else{
            countryPosition.text = "#";
            countryPosition2.text = "#";
        }

        playerTime = ArenaPlayerNameAndTime.SetNameAndTime(rankPlay);
        
        bestTime = ArenaPlayerNameAndTime.SetNameAndTime(bestPlay);

        countryDelta.SetTimes(playerTime.time, bestTime.time);
        countryDelta2.SetTimes(playerTime.time, bestTime.time);
    }

    /// <summary>
    /// Counts down to the arena start plus one second, e.g. 59.2 s left is set as 60.2; without an
    /// arena the timers get infinity and rankings are not refreshed.
    /// </summary>
    void InitArenaClosed(){
        if(currentArena != null && currentArena.arena != null){
            arenaTimeText.SetTime((float)currentArena.arena.TimeUntillStart().TotalSeconds + 1);
            arenaTimeText2.SetTime((float)currentArena.arena.TimeUntillStart().TotalSeconds + 1);
            arenaTimeText3.SetTime((float)currentArena.arena.TimeUntillStart().TotalSeconds + 1);

            OnArenaRankings();
        }else{
            arenaTimeText.SetTime(float.PositiveInfinity);
            arenaTimeText2.SetTime(float.PositiveInfinity);
            arenaTimeText3.SetTime(float.PositiveInfinity);
        }

        arenaStatusText.SetTranslationKey(arenaRestartingKey);
        arenaStatusText2.SetTranslationKey(arenaRestartingKey);
        arenaStatusText3.SetTranslationKey(arenaRestartingKey);

        ShowArenaPanel();
    }

    /// <summary>
    /// Mirrors InitArenaClosed but counts down to the arena end and uses the closing key.
    /// </summary>
    void InitArenaOpen(){
        if(currentArena != null && currentArena.arena != null){
            arenaTimeText.SetTime((float)currentArena.arena.TimeUntillEnd().TotalSeconds + 1);
            arenaTimeText2.SetTime((float)currentArena.arena.TimeUntillEnd().TotalSeconds + 1);
            arenaTimeText3.SetTime((float)currentArena.arena.TimeUntillEnd().TotalSeconds + 1);

            OnArenaRankings();
        }else{
            arenaTimeText.SetTime(float.PositiveInfinity);
            arenaTimeText2.SetTime(float.PositiveInfinity);
            arenaTimeText3.SetTime(float.PositiveInfinity);
        }

        arenaStatusText.SetTranslationKey(arenaClosingKey);
        arenaStatusText2.SetTranslationKey(arenaClosingKey);
        arenaStatusText3.SetTranslationKey(arenaClosingKey);

        ShowArenaPanel();
    }

    /// <summary>
    /// Reads arenaDisabledByUnlockedLevel, arenaClosed and currentArena.arena.playCount; the open
    /// branch needs currentArena.arena to be non-null. Open with no plays also writes the current
    /// participant counts.
    /// </summary>
    void ShowArenaPanel(){
        if(arenaDisabledByUnlockedLevel){
            foreach(var go in arenaDisabledList)
                go.SetActive(true);

            foreach(var go in arenaEnabledPlayedList)
                go.SetActive(false);

            foreach(var go in arenaEnabledNotPlayedList)
                go.SetActive(false);

            foreach(var go in arenaEnabledRestartingList)
                go.SetActive(false);
        }else{
            foreach(var go in arenaDisabledList)
                go.SetActive(false);

            if(arenaClosed){
                foreach(var go in arenaEnabledPlayedList)
                    go.SetActive(false);
                foreach(var go in arenaEnabledNotPlayedList)
                    go.SetActive(false);

                foreach(var go in arenaEnabledRestartingList)
                    go.SetActive(true);
            }else{
                foreach(var go in arenaEnabledRestartingList)
                    go.SetActive(false);

                if(currentArena.arena.playCount == 0){
                    foreach(var go in arenaEnabledPlayedList)
                        go.SetActive(false);
                    foreach(var go in arenaEnabledNotPlayedList)
                        go.SetActive(true);

                    galacticCount.text = currentArena.arena.currentGlobalCount.ToString();
                    countryCount.text = currentArena.arena.currentCountryCount.ToString();
                    friendsCount.text = currentArena.arena.currentFriendsCount.ToString();

                }else{
                    foreach(var go in arenaEnabledNotPlayedList)
                        go.SetActive(false);
                    foreach(var go in arenaEnabledPlayedList)
                        go.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Callback passed to UpdateCounts in PreShow; fills the counts the not-played group displays.
    /// </summary>
    void UpdateArenaCounts(){
        galacticCount.text = currentArena.arena.currentGlobalCount.ToString();
        countryCount.text = currentArena.arena.currentCountryCount.ToString();
        friendsCount.text = currentArena.arena.currentFriendsCount.ToString();
    }

    /// <summary>
    /// Escape opens the exit dialog only when UI input is enabled and the router's current route is
    /// MAIN_MENU.
    /// </summary>
    void Update(){
        if(Input.GetKeyDown(KeyCode.Escape)){
            if(CanProcessEscape()){
                if(InputManager.uiInputDisabled){
                    return;
                }

                if(SingletonBase<Router>.Instance.GetCurrentRouteCall()
                   .routeId == "MAIN_MENU"){

                    SingletonBase<Router>.Instance.StartRouteModal(
                        "EXIT_GAME");

                }
            }
            
        }
    }

    /// <summary>
    /// Locked shows the not-tall-enough panel. Unlocked and open shows the first-time arena panel
    /// if never played, else the main arena panel. Unlocked but closed does nothing.
    /// </summary>
    public void ArenaButtonPressed(){
        CheckArenaUnlock();
        if(arenaDisabledByUnlockedLevel){
            SingletonBase<Router>.Instance.StartRouteSync("NOT_TALL_ENOUGH_PANEL", PanelAnimationDirection.SlideUp, null);
        }else{

            if(!arenaDisabledByUnlockedLevel && !arenaClosed && currentArena.arena != null){
                if (currentArena.arena.playCount == 0){
                    SingletonBase<Router>.Instance.StartRouteSync("ARENA_FIRST", PanelAnimationDirection.SlideUp);

                }else{
                    SingletonBase<Router>.Instance.StartRouteSync("ARENA_MAIN", PanelAnimationDirection.SlideUp);
                }
            }

        }
    }

    /// <summary>
    /// Until the first tutorial is finished this leads to FIRST_TIME; otherwise it opens level info
    /// for lastPlayedLevel, or defers to WholeStoryPresed when there is none.
    /// </summary>
    public void StoryButtonPresed(){

        if(!Data.GetFirstTutorialFinished()){
            SingletonBase<Router>.Instance.StartRoute("FIRST_TIME");
            return;
        }

        if(lastPlayedLevel == null){
            WholeStoryPresed();
            return;
        }

        var param = new ParamUILevelInfo(Data.GetLevelDataEntry(lastPlayedLevel.level.name), FromPanel.LevelSelectPanel);
        SingletonBase<Router>.Instance.StartRouteSync("LEVEL_INFO", PanelAnimationDirection.SlideDown, param);
    }

    /// <summary>
    /// Prefers the temporary state's last played level, falling back to the first ordered level
    /// when that or lastPlayedLevel is missing.
    /// </summary>
    public void WholeStoryPresed(){
        if(!Data.GetFirstTutorialFinished()){
            SingletonBase<Router>.Instance.StartRoute("FIRST_TIME");
            return;
        }

        var state = SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetLastPlayedLevel();
        if(lastPlayedLevel == null || state == null || state.level == null){
            state = SingletonBase<AppStateManager>.Instance
                    .GetLevelPlayList().GetOrderedList().FirstOrDefault();
        }

        var param = new ParamUILevelInfo(Data.GetLevelDataEntry(state.level.name), FromPanel.LevelSelectPanel);
        SingletonBase<Router>.Instance.StartRouteSync("LEVEL_INFO", PanelAnimationDirection.SlideDown, param);
    }

    public void ProfileButtonPressed(){
        SingletonBase<Router>.Instance.StartRouteSync("PROFILE_PANEL", PanelAnimationDirection.SlideUp);
    }

    /// <summary>
    /// Opens the same PROFILE_PANEL route as ProfileButtonPressed.
    /// </summary>
    public void TrophyButtonPressed(){
        SingletonBase<Router>.Instance.StartRouteSync("PROFILE_PANEL", PanelAnimationDirection.SlideUp);
    }

    #region Debug Menu Trigger

    /// <summary>
    /// State for opening the debug panel after a rapid tap sequence.
    /// </summary>
    int numPressed = 0;
    int clicksNeeded = 4;
    bool cancelCount;
    float lastTapUTime;
    float doubleTapTime = 0.4f;

    /// <summary>
    /// A tap within 0.4 s of the previous one increments the count and a slower tap resets it to 0,
    /// so the first tap gives 0 and the fifth quick tap reaches 4 and starts the wait; any further
    /// quick tap pushes the count past 4 and sets cancelCount.
    /// </summary>
    public void DebugButtonPressed(){
        if(Time.unscaledTime - lastTapUTime <= doubleTapTime){
            numPressed++;
        }else{
            numPressed = 0;
        }

        if(numPressed == clicksNeeded){
            StartCoroutine(WaitFor1MoreClick());
            cancelCount = false;
        }else if(numPressed > clicksNeeded){
            cancelCount = true;
        }

        lastTapUTime = Time.unscaledTime;
    }

    /// <summary>
    /// Waits one double-tap interval of real time so an extra tap can set cancelCount; the debug
    /// panel opens only if none came and UI input is enabled.
    /// </summary>
    IEnumerator WaitFor1MoreClick(){
        yield return new WaitForSecondsRealtime(doubleTapTime);

        if(cancelCount || InputManager.uiInputDisabled){
            cancelCount = false;
            yield break;
        }

        SingletonBase<Router>.Instance.StartRouteModal(
            "DEBUG_PANEL");
    }

    #endregion
}
