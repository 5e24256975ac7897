/*
 * Holds the Unity UI components for level screens. A static registry maps level names to image
 * objects and falls back to defaults. Other components swap sprites, fill a level-select entry and
 * open its info panel, and build a scrolling list of entries in rows of three with rankings laid
 * over them. A level timer compares the running time with par, challenge or leaderboard times, and
 * a title widget labels a level. Most shared state is read through SingletonBase<AppStateManager>,
 * SingletonBase<LoadManager> and the static Data class, so these components need those to be ready
 * before they enable or initialise.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Keeps three static registries (info, main and level-select images) keyed by level name. Every
/// instance and subclass reads and writes the same lists, which last as long as the static fields
/// do, not as long as any one component.
/// </summary>
public class LevelBasedImagesWidget: MonoBehaviour
{
    /// <summary>
    /// Pairs one image object with the level name it was registered under. The level name is the
    /// only lookup key.
    /// </summary>
    protected class ImageHolder
    {
        public GameObject image;
        public string levelName;

        public ImageHolder(GameObject inImage, string inLevelName)
        {
            image = inImage;
            levelName = inLevelName;
        }
    }

    /// <summary>
    /// These are the fallbacks returned when no registration matches a name.
    /// LevelSelectImagesWidget.Init assigns the level-select default. A lookup that misses while
    /// its default is still null throws at current.image.
    /// </summary>
    protected static ImageHolder defaultInfoImage;
    protected static ImageHolder defaultMainImage;
    protected static ImageHolder defaultLevelSelectImage;

    /// <summary>
    /// Searches linearly with exact, case-sensitive string equality. A holder registered as "W1L2"
    /// is returned for "W1L2", but "w1l2" misses and gets the default info image.
    /// </summary>
    public static GameObject GetInfoImageUIWidgetForLevelName(string levelName)
    {
        ImageHolder current = defaultInfoImage;
        var holder = infoImageHolders.FirstOrDefault(img => img.levelName == levelName);;

        if(holder != null)
        {
            current = holder;
        }

        return current.image;
    }
    /// <summary>
    /// The first registration for a level name wins, and later calls with the same name are
    /// ignored. An image cannot be replaced through this method once its name is taken.
    /// </summary>
    public static void RegisterInfoImageUIWidget(GameObject infoImage, string levelName)
    {
        if(!infoImageHolders.Exists(ii => ii.levelName == levelName))
            infoImageHolders.Add(new ImageHolder(infoImage, levelName));
    }
    protected static List<ImageHolder> infoImageHolders = new List<ImageHolder>();

    //MAIN IMAGE
    public static GameObject GetMainImageUIWidgetForLevelName(string levelName)
    {
        ImageHolder current = defaultMainImage;
        var holder = mainImageHolders.FirstOrDefault(img => img.levelName == levelName);;

        if(holder != null)
        {
            current = holder;
        }

        return current.image;
    }
    /// <summary>
    /// Follows the same first-wins rule as the info registry, applied to the main-image list.
    /// </summary>
    public static void RegisterMainImageUIWidget(GameObject levelImage, string levelName)
    {
        if(!mainImageHolders.Exists(ii => ii.levelName == levelName))
            mainImageHolders.Add(new ImageHolder(levelImage, levelName));
    }
    protected static List<ImageHolder> mainImageHolders = new List<ImageHolder>();

    //SELECT IMAGE
    public static GameObject GetLevelSelectImageUIWidgetForLevelName(string levelName)
    {
        ImageHolder current = defaultLevelSelectImage;
        var holder = levelSelectImageHolders.FirstOrDefault(img => img.levelName == levelName);;

        if(holder != null)
        {
            current = holder;
        }

        return current.image;
    }
    /// <summary>
    /// Follows the same first-wins rule, applied to the level-select list that
    /// LevelSelectImagesWidget fills.
    /// </summary>
    public static void RegisterLevelSelectImageUIWidget(GameObject levelSelectImage, string levelName)
    {
        if(!levelSelectImageHolders.Exists(ii => ii.levelName == levelName))
            levelSelectImageHolders.Add(new ImageHolder(levelSelectImage, levelName));
    }
    protected static List<ImageHolder> levelSelectImageHolders = new List<ImageHolder>();
}

/// <summary>
/// RequireComponent only makes sure an Image exists on the object. myImage is still a serialized
/// field and must be assigned to it or to another Image.
/// </summary>
[RequireComponent(typeof(Image))]
public class LevelResultImageActivateWidget : MonoBehaviour, ISingleActivate
{
    public List<Sprite> options;
    public Image myImage;

    /// <summary>
    /// Indexes options directly, so an index outside the list throws. The sprite is assigned only
    /// when it differs from the one already shown.
    /// </summary>
    public void ActivateOption(int index)
    {
        if (myImage.sprite != options[index])
        {
            myImage.sprite = options[index];
        }
    }

    /// <summary>
    /// Maps false to option 0 and true to option 1, so options needs at least two sprites before
    /// this overload is called with true.
    /// </summary>
    public void ActivateOption(bool inValue)
    {
        ActivateOption(inValue ? 1 : 0);
    }
}

public class LevelSelectEntry : MonoBehaviour
{
    public TranslationTextFormat levelNumber;
    public TextMeshProUGUI levelName;
    public TextMeshProUGUI ranking;
    public Image levelImage;

    [Space]
    public RectTransform rockGroup;

    [Space]
    public Image highlight;
    public Image projector;
    public Image beam;

    [Space]
    public QuestsWidget questsWidget;

    [Space]
    public RectTransform duckton;

    public LevelSelectImageInstantiator instantiator;

    /// <summary>
    /// These are set by InitFromLevelDataEntry. LevelSelectedButtonPressed reads all three, so a
    /// press only works after an init that reached the play-state lookup.
    /// </summary>
    private LevelDataEntry myLevelData;
    private StateLevelPlay myStateLevelPlay;
    private LevelSelectPanelNew levelSelectPanel;

    void Start()
    {
    }

    /// <summary>
    /// Each early return leaves the entry partly filled. The display name is written before the
    /// play-state lookups, so it shows even when a later lookup fails and returns.
    /// </summary>
    public void InitFromLevelDataEntry(LevelDataEntry levelData, LevelSelectPanelNew inLevelSelectPanel, bool isCutscene = false)
    {
        if (levelData == null)
        {
            Debug.LogError("LevelSelectEntry: levelData == null", gameObject);
            return;
        }
        if (inLevelSelectPanel == null)
        {
            Debug.LogError("LevelSelectEntry: inLevelSelectPanel == null", gameObject);
            return;
        }

        myLevelData = levelData;
        levelSelectPanel = inLevelSelectPanel;

        levelName.text = levelData.displayName;

        StateLevelPlayList lpl = SingletonBase<AppStateManager>.Instance.GetLevelPlayList();
        if (lpl == null)
        {
            Debug.LogError("LevelSelectEntry: lpl == null", gameObject);
            return;
        }
        StateLevelPlay lp = lpl.GetLevelPlayByName(levelData.levelName);
        if (lp == null)
        {
            Debug.LogError("LevelSelectEntry: lp == null", gameObject);
            return;
        }

        myStateLevelPlay = lp;

        if (lp == null)
        {
            Debug.LogError("Cannot get StateLevelPlay for level:" + levelData.levelName);
            return;
        }

        if (levelNumber != null)
        {
            // Passes the play-state sequence number as the only format argument, so sequence 4
            // fills the format with "4".
            levelNumber.SetFormatArguments(new List<string>() { lp.sequence.ToString() });
        }

        if (duckton != null)
        {
            // Shows the marker when this level's name matches the last played level, or whenever
            // isCutscene is true. GetLastPlayedLevel is checked for null before its level name is
            // read.
            if ((SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetLastPlayedLevel() != null && SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetLastPlayedLevel().level.name == lp.level.name) || isCutscene)
            {
                duckton.gameObject.SetActive(true);
            }
            else
            {
                duckton.gameObject.SetActive(false);
            }
        }

        // Updates only while the widget is active in the hierarchy, so an inactive quests widget
        // keeps its old stars. The same star value is passed for both arguments.
        if (questsWidget != null && questsWidget.gameObject.activeInHierarchy)
        {
            questsWidget.SetLevelStars(lp.GetLevelStars(), lp.GetLevelStars());
        }

        if (ranking != null && ranking.gameObject.activeInHierarchy)
        {
            // When no rank exists the ranking text is deactivated. Later inits on the same entry
            // then fail the activeInHierarchy check and leave it hidden, even if a rank appears.
            var rank = SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetPlayerRankForlevel(levelData.levelName);
            if (rank == null)
            {
                ranking.gameObject.SetActive(false);
            }
            else
            {
                // Prefixes the rank number, so rank 3 reads "no.3".
                ranking.text = "no." + rank.rank;
            }
        }

        if (instantiator != null)
        {
            // Keys the instantiation by the play state's level name, not by levelData.levelName.
            instantiator.StartInstantiation(myStateLevelPlay.level.name);
        }
    }

    /// <summary>
    /// Locked levels and presses made while global UI input is disabled are ignored. The flag is
    /// raised before navigating, so taps repeated during the transition stop at this first check.
    /// </summary>
    public void LevelSelectedButtonPressed()
    {
        if (InputManager.uiInputDisabled || !myStateLevelPlay.unlocked)
            return;

        InputManager.uiInputDisabled = true;
        SoundManager.Play(SoundEventType.Click);

        // Looks up the level data entry again by world number and world index instead of passing
        // myLevelData directly.
        var param = new ParamUILevelInfo(Data.GetLevelDataEntry(myLevelData.worldNumber, myLevelData.worldIndex), FromPanel.LevelSelectPanel);
        levelSelectPanel.GoToLevelInfo(param);
    }
}

/// <summary>
/// Fills the level-select default and registers the listed level-select images with the shared
/// registry.
/// </summary>
public class LevelSelectImagesWidget : LevelBasedImagesWidget
{
    public List<GameObject> levelSelectImages = new List<GameObject>();
    public GameObject defaultLevelSelectImageObject;

    /// <summary>
    /// Assigns the default before registering, so lookups for levels not in the list still have a
    /// fallback. Each object in levelSelectImages needs a LevelSelectImageInstantiable component,
    /// or GetComponent returns null and Register throws.
    /// </summary>
    public void Init()
    {
        LevelBasedImagesWidget.defaultLevelSelectImage = new ImageHolder(defaultLevelSelectImageObject, string.Empty);
        foreach(GameObject o in levelSelectImages)
        {
            o.GetComponent<LevelSelectImageInstantiable>().Register();
        }
    }
}

/// <summary>
/// Builds the level list as rows of three entries, keeps them updated on each enable and after data
/// updates, and scrolls to the level last opened in the info panel.
/// </summary>
public class LevelSelectListWidget : MonoBehaviour
{
    public GameObject listContent;
    public GameObject horizontalRoot;
    /// <summary>
    /// This is the child path, searched with Transform.Find under each row clone, that new entries
    /// are parented to.
    /// </summary>
    public string addingTo;
    public GameObject listEntryWidget;
    public List<LevelResultEntryBetter> levels;

    [SerializeField] private LevelSelectPanel levelSelectPanel;
    private LevelResultEntryBetter levelToShow;
    /// <summary>
    /// Entries are built once. After the first successful fill, later fills only refresh the
    /// existing entries.
    /// </summary>
    private bool allLevelsFilled = false;
    private List<NetworkLevelRank> oldRankings;
    /// <summary>
    /// Stops a second ranking request from starting while one is still waiting or in flight.
    /// </summary>
    private bool gettingRankings = false;

    private void Awake()
    {
        horizontalRoot.SetActive(true);
        levels = new List<LevelResultEntryBetter>();
    }

    /// <summary>
    /// Fills the list at once, then installs a static callback for later data updates. Each enable
    /// replaces the callback, so the most recently enabled list owns it. The callback's this !=
    /// null check uses Unity's overloaded equality, so it does nothing once this widget is
    /// destroyed.
    /// </summary>
    public void OnEnable()
    {
        FillUpContent();
        Data.afterLevelUpdates = () =>
        {
            if (this != null)
            {
                FillUpContent();
                levelSelectPanel.LevelListFilled();
            }
        };
        PreloaderManager.StartRankingLoading();
        UpdateRankings();
    }

    /// <summary>
    /// Runs the unlock pass before building or refreshing, so entries reflect levels it just
    /// unlocked. levelToShow is cleared so the entry checks choose the scroll target again.
    /// </summary>
    void FillUpContent()
    {
        SingletonBase<TimeManager>.Instance.ClearTimeScaleList();
        CheckUnlockedLevels();
        levelToShow = null;
        if (!allLevelsFilled)
        {
            FillLevels();
            // The flag is set only when the play list produced entries, so an empty list is built
            // again on the next fill.
            if (levels.Count != 0)
                allLevelsFilled = true;
            Debug.Log(levels.Count);
        }
        else
        {
            UpdateAllLevels();
        }
        StartCoroutine(ScrollToLastLevelShownInInfoPanel());
    }

    void UpdateAllLevels()
    {
        foreach (LevelResultEntryBetter level in levels)
        {
            level.UpdateEntry();
            CheckIsThisLevelToShow(level.getMyLevelDataEntry(), level);
        }
    }

    /// <summary>
    /// Walks the level data list from last to first and unlocks the next level after each unlocked,
    /// finished level. With L1 finished and unlocked and L2 locked, one pass unlocks L2. Because L2
    /// was already visited in the reverse walk, the unlock does not cascade to L3 until a later
    /// pass. The pass is skipped while progress is marked deleted.
    /// </summary>
    void CheckUnlockedLevels()
    {
        if(Data.GetProgressDeleted()) return;
        var lds = Data.GetLevelDataList();
        StateLevelPlayList lpl = SingletonBase<AppStateManager>.Instance.GetLevelPlayList();
         for (int i = lds.Count - 1; i > -1; i--)
         {
            StateLevelPlay lp = lpl.GetLevelPlayByName(lds[i].levelName);
            if (lp != null && lp.unlocked)
            {
                StateLevelPlay nextLp = lpl.GetNextLevelPlay(lp);
                if (lp.finished && !nextLp.unlocked)
                {
                    lpl.UnlockLevelPlayLocalByName(nextLp.level.name);
                    continue;
                }
            }
         }
    }

    /// <summary>
    /// Finds the first child entry (active children only, the default of GetComponentsInChildren)
    /// equal to the last level shown in the info panel, then scrolls to it.
    /// </summary>
    public void RefreshScrollPosition()
    {
        if (Data.GetLastLevelShownInLevelInfo() == null) return;
        foreach (LevelResultEntryBetter entry in GetComponentsInChildren<LevelResultEntryBetter>())
        {
            if (entry.getMyLevelDataEntry() == null) continue;
            if (entry.getMyLevelDataEntry().Equals(Data.GetLastLevelShownInLevelInfo()))
            {
                levelToShow = entry;
                break;
            }
        }

        StartCoroutine(ScrollToLastLevelShownInInfoPanel());
    }

    /// <summary>
    /// Expects listContent's parent to be the scrolled content, its grandparent the viewport, and
    /// the ScrollRect to sit on the viewport's parent. With no target it jumps to the top and stops
    /// inertia without waiting a frame.
    /// </summary>
    IEnumerator ScrollToLastLevelShownInInfoPanel()
    {
        RectTransform listContentRect = listContent.transform.parent as RectTransform;
        RectTransform listContentParentRect =
            listContent.transform.parent.parent as RectTransform;

        if (levelToShow == null)
        {
            listContentRect.anchoredPosition = Vector2.zero;
            listContentParentRect.parent.GetComponent<ScrollRect>().StopMovement();
            yield break;
        }

        // Waits one frame and forces a canvas update, so the row and entry sizes read below
        // reflect the finished layout.
        yield return null;
        Canvas.ForceUpdateCanvases();
        RectTransform entryRect = levelToShow.transform as RectTransform;
        RectTransform entryRectParent = levelToShow.transform.parent as RectTransform;
        // For example, take a 1000 viewport and a 300 row: diff is 350. A row at y -1200 gives dY
        // 850. Adding half a 280-tall entry gives 990, and the 120 offset leaves 870. The result
        // is clamped to the content height minus the viewport height, e.g. 3000 - 1000 = 2000, so
        // the offset stays 870.
        float diff = listContentParentRect.rect.height / 2 - entryRectParent.rect.height / 2;
        float dY = -entryRectParent.anchoredPosition.y - diff;
        dY += entryRect.sizeDelta.y / 2;
        dY -= 120f;
        listContentRect.anchoredPosition = new Vector2(0, Mathf.Clamp(dY, 0,
            listContentRect.rect.height - listContentParentRect.rect.height));
        listContentParentRect.parent.GetComponent<ScrollRect>().StopMovement();
        // Clears the stored level so later fills do not scroll to it again.
        Data.SetLastLevelShownInLevelInfo(null);
        levelSelectPanel.ShowHeader(false);
    }

    /// <summary>
    /// Starts a new row every third level: with seven levels, rows begin at indexes 0, 3 and 6, and
    /// the last row holds one entry. linearSequenceNumber is passed by reference, so Init can carry
    /// numbering from one entry to the next.
    /// </summary>
    private void FillLevels()
    {
        GameObject horizontal = null;
        int i = 0;
        int linearSequenceNumber = 0;

        List<StateLevelPlay> completeList = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetOrderedList();
        foreach (StateLevelPlay sLevel in completeList)
        {
            if (i % 3 == 0)
            {
                horizontal = Instantiate(horizontalRoot, listContent.transform);
                horizontal.transform.localScale = Vector3.one;
                horizontal.SetActive(true);
            }

            var worldInstance = Instantiate(listEntryWidget,
                horizontal.transform.Find(addingTo));
            worldInstance.transform.localScale = Vector3.one;
            // Zeroes only the world z of the new entry after parenting, and leaves x and y to the
            // layout.
            Vector3 fooVec = worldInstance.transform.position;
            fooVec.z = 0.0f;
            worldInstance.transform.position = fooVec;
            LevelDataEntry myLevel = Data.GetLevelDataEntry(sLevel.level.name);
            LevelResultEntryBetter levelEntry = worldInstance.GetComponent<LevelResultEntryBetter>();
            levelEntry.Init(myLevel, sLevel, ref linearSequenceNumber, levelSelectPanel);
            levels.Add(worldInstance.GetComponent<LevelResultEntryBetter>());
            i++;
            CheckIsThisLevelToShow(myLevel, levelEntry);
        }
    }

    /// <summary>
    /// Uses the same three-per-row layout for a single world. The caller's levelNum is shared by
    /// reference, so numbering can continue across worlds.
    /// </summary>
    private void FillWorld(int worldNum, ref int levelNum)
    {
        GameObject horizontal = null;
        int i = 0;
        foreach (var level in Data.GetLevelsInWorldAll(worldNum))
        {
            if (i % 3 == 0)
            {
                horizontal = Instantiate(horizontalRoot, listContent.transform);
                horizontal.transform.localScale = Vector3.one;
                horizontal.SetActive(true);
            }

            var worldInstance = Instantiate(listEntryWidget,
                horizontal.transform.Find(addingTo));
            worldInstance.transform.localScale = Vector3.one;
            Vector3 fooVec = worldInstance.transform.position;
            fooVec.z = 0.0f;
            worldInstance.transform.position = fooVec;
            LevelResultEntryBetter levelEntry = worldInstance.GetComponent<LevelResultEntryBetter>();
            levelEntry.Init(level, 
                SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(level.levelName),
                ref levelNum, levelSelectPanel);
            levels.Add(worldInstance.GetComponent<LevelResultEntryBetter>());
            i++;
            CheckIsThisLevelToShow(level, levelEntry);
        }
    }

    /// <summary>
    /// Compares with LevelDataEntry.Equals and does not stop at a match, so if several entries
    /// match, the last one checked becomes the scroll target.
    /// </summary>
    void CheckIsThisLevelToShow(LevelDataEntry levelData, LevelResultEntryBetter entry)
    {
        if (Data.GetLastLevelShownInLevelInfo() != null)
        {
            if (Data.GetLastLevelShownInLevelInfo().Equals(levelData))
            {
                levelToShow = entry;
                print("found level name:" + levelData.levelName);
            }
        }
    }

    /// <summary>
    /// Ends at once if a request is already running. Otherwise it waits for the network to report a
    /// logged-in state, with no timeout. On success the response object is not read: rankings are
    /// read again from OfflineData.GetCombinedRankings. Both callback paths clear the flag.
    /// </summary>
    IEnumerator WaitForRankings()
    {
        if (!gettingRankings)
        {
            print("getting all rankgins");
            gettingRankings = true;
            yield return new WaitUntil(() => RabbitNetwork.networkState == NETWORKSTATE.LOGGEDIN);
            print("user logged in");
            SingletonBase<RabbitNetworkManager>.Instance.GetAllUserRankData(20, (string err, object res) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    Debug.LogError(err);
                    gettingRankings = false;
                }
                else
                {
                    Debug.Log("Got all rankings");
                    oldRankings = OfflineData.GetCombinedRankings().GetPlayerRankings(Data.replayType);
                    FillRankings(oldRankings);
                    gettingRankings = false;
                }
            });
        }
    }

    /// <summary>
    /// Shows the rankings already stored offline at once, then starts the network refresh that
    /// fills them again when it completes.
    /// </summary>
    public void UpdateRankings()
    {
        oldRankings = OfflineData.GetCombinedRankings().GetPlayerRankings(Data.replayType);
        FillRankings(oldRankings);
        print("starting waiting for rankings");
        StartCoroutine(WaitForRankings());
    }

    /// <summary>
    /// Matches rankings to entries by level name. Entries with no matching ranking keep the value
    /// they already show.
    /// </summary>
    private void FillRankings(List<NetworkLevelRank> rankings)
    {
        foreach (var level in levels)
        {
            var entry =
                rankings.FirstOrDefault(
                    r => r.levelName == level.GetLevelName());

            if (entry != null)
            {
                level.UpdateRanking(entry.rank);
            }
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, while levels is cleared at once.
    /// allLevelsFilled is left unchanged.
    /// </summary>
    private void DeleteOldContent()
    {
        foreach (var item in listContent.transform)
        {
            Destroy((item as Transform).gameObject);
        }
        levels.Clear();
    }
}

/// <summary>
/// Shows the running level clock. It runs in three modes: chasing leaderboard times, comparing with
/// a par or challenge time, or showing plain time in replays.
/// </summary>
public class LevelTimerWidget : PlayPanelWidgetLite
{
    public TimeText clockText;
    public ColorSwitcher clockColor;
    public ColorSwitcher backColor;
    public TextMeshProUGUI challengeText;
    public ColorSwitcher challengeColor;
    public bool showImmediately;

    private LevelStars stars;
    /// <summary>
    /// A time of -1 marks "no target", and the clock then shows plain time under the name "You".
    /// </summary>
    private TimeAndPlayer emptyTimes = new TimeAndPlayer("You", -1f, RabbitColors.White);
    private float diffTime;
    private float frameTime;
    private bool isChallenge;
    private bool isRabbitRush;
    private TimeAndPlayer current;
    /// <summary>
    /// Holds the leaderboard targets, sorted by ascending time after OnEnable builds them.
    /// </summary>
    private List<TimeAndPlayer> times;
    private bool goneOver;
    private bool foundTimeOnThisFrame;
    private RabbitColors currentColor;
    /// <summary>
    /// Transparent is never assigned to currentColor in this class, so the first frame after
    /// ResetOlds always differs and applies its colours.
    /// </summary>
    private RabbitColors oldColor = RabbitColors.Transparent;

    private void ResetOlds()
    {
        oldColor = RabbitColors.Transparent;
    }

    internal struct TimeAndPlayer
    {
        public string name;
        public float time;
        public RabbitColors color;

        public TimeAndPlayer(string inName, float inTime, RabbitColors inColor)
        {
            name = inName;
            time = inTime;
            color = inColor;
        }
    }

    /// <summary>
    /// Hides the widget and skips setup when the scene has no level play or stars, or when the
    /// level is marked for dummies.
    /// </summary>
    void OnEnable()
    {
        if (SingletonBase<LoadManager>.Instance.currentSceneData == null
            || SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay == null
            || SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.GetLevelStars() == null)
        {
            HideInstant();
            return;
        }

        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null
            && SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies)
        {
            HideInstant();
            return;
        }

        ResetOlds();
        stars = SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.GetLevelStars();
        ShowAll(false);

        if (challengeText != null)
        {
            challengeText.text = "Challenge time";
            challengeColor.SetColor(RabbitColors.Yellow);
        }

        isRabbitRush = false;
        // Leaderboard mode applies only when the stars flag star1ParTime is set and the play mode
        // is not a replay.
        if (stars.star1ParTime && !LevelLifecycleManager.IsReplay(SingletonBase<LoadManager>.Instance.currentSceneData.playMode))
        {
            isRabbitRush = true;
            goneOver = false;
            var rankings = SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetRankingsForLevel(SingletonBase<LoadManager>.Instance.currentSceneData.levelData.levelName);
            var playerGame =
                SingletonBase<AppStateManager>.Instance.GetLevelPlayList()
                    .GetLevelPlayByName(SingletonBase<LoadManager>.Instance.currentSceneData.levelData.levelName);
            var user = SingletonBase<AppStateManager>.Instance.GetUser();
            int taken = SingletonBase<ZenririoNetworkManager>.Instance.apiLevelPlayLeaderboard.leaderCount;
            if (rankings != null && rankings.@global.Count > 0)
            {
                // By default the list holds the top leaderboardCount global entries. If the player
                // has a finite best time, it holds every global entry faster than the player, with
                // no count limit, and the player is added. For example, with a player time of 42
                // and global times 30, 40 and 50, the list becomes 30, 40, 42.
                var frs = rankings.global.Take(taken);
                times = new List<TimeAndPlayer>();
                if (playerGame != null && !float.IsInfinity(playerGame.time))
                {
                    frs = rankings.global.FindAll(r => r.time < playerGame.time);
                }
                foreach (StateLevelPlayRank rank in frs)
                {
                    times.Add(new TimeAndPlayer(rank.user.name, rank.time, RabbitColors.Yellow));
                }
                if (playerGame != null && !float.IsInfinity(playerGame.time))
                {
                    times.Add(new TimeAndPlayer(user.name, playerGame.time, RabbitColors.White));
                }
                times = times.OrderBy(t => t.time).ToList();
            }
            else
            {
                // With no rankings, the empty list makes SetClock use the -1 sentinel, so the
                // clock shows plain time.
                isRabbitRush = true;
                times = new List<TimeAndPlayer>();
                Debug.LogError("Can't find any rankings for level, but am on rabbit rush!");
            }
        }

        isChallenge = false;
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
        {
            isChallenge = true;
        }
    }

    /// <summary>
    /// In leaderboard mode the target is the first sorted time still greater than the elapsed time.
    /// With times 30, 40, 42 and 35 elapsed, the target is 40 and the clock is white. At 45 nothing
    /// matches, so the last time, 42, is used, goneOver is set and the clock turns red. goneOver is
    /// reset only in OnEnable. Leaderboard colours are set every frame, while the other modes set
    /// colours only when currentColor changed since the previous frame.
    /// </summary>
    private void SetClock()
    {
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings == null)
        {
            HideInstant();
            return;
        }

        if (isRabbitRush)
        {
            foundTimeOnThisFrame = false;
            if (times.Count == 0)
            {
                current = emptyTimes;
                foundTimeOnThisFrame = true;
            }
            for (int i = 0; i < times.Count; i++)
            {
                if (frameTime < times[i].time)
                {
                    current = times[i];
                    foundTimeOnThisFrame = true;
                    break;
                }
            }

            if (!foundTimeOnThisFrame)
            {
                current = times.Last();
                goneOver = true;
            }

            // An exact comparison works here because the sentinel time is assigned as exactly -1.
            if (current.time == -1)
            {
                clockText.SetTime(frameTime);
                clockText.UseDiffText(false);
                challengeText.text = current.name;
                challengeColor.SetColor(current.color);
                clockColor.SetColor(RabbitColors.White);
                backColor.SetColor(RabbitColors.White);
            }
            else if(goneOver)
            {
                clockText.SetTimes(frameTime, current.time);
                clockText.UseDiffText(true);
                challengeText.text = current.name;
                challengeColor.SetColor(current.color);
                clockColor.SetColor(RabbitColors.Red);
                backColor.SetColor(RabbitColors.Red);
            }
            else
            {
                clockText.UseDiffText(true);
                clockText.SetTimes(frameTime, current.time);
                challengeText.text = current.name;
                clockColor.SetColor(RabbitColors.White);
                challengeColor.SetColor(current.color);
                backColor.SetColor(RabbitColors.White);
            }
        }
        else
        {
            if (LevelLifecycleManager.IsReplay(SingletonBase<LoadManager>.Instance.currentSceneData.playMode))
            {
                clockText.SetTime(frameTime);
                clockText.UseDiffText(false);

                currentColor = RabbitColors.White;
                if (oldColor != currentColor)
                {
                    clockColor.SetColor(currentColor);
                    backColor.SetColor(currentColor);
                }
            }
            else
            {
                // A diffTime of exactly -1 means there is no target, so the clock shows plain
                // time. Otherwise it shows the difference and turns red once the elapsed time
                // passes the target.
                if (diffTime == -1)
                {
                    clockText.SetTime(frameTime);
                    clockText.UseDiffText(false);

                    currentColor = RabbitColors.White;
                    if (oldColor != currentColor)
                    {
                        clockColor.SetColor(currentColor);
                        backColor.SetColor(currentColor);
                    }
                }
                else if (frameTime > diffTime)
                {
                    clockText.SetTimes(frameTime, diffTime);
                    clockText.UseDiffText(true);

                    currentColor = RabbitColors.Red;
                    if (oldColor != currentColor)
                    {
                        clockColor.SetColor(currentColor);
                        backColor.SetColor(currentColor);
                    }
                }
                else
                {
                    clockText.UseDiffText(true);
                    clockText.SetTimes(frameTime, diffTime);
                    currentColor = RabbitColors.White;

                    if (oldColor != currentColor)
                    {
                        clockColor.SetColor(currentColor);
                        backColor.SetColor(currentColor);
                    }
                }
            }
        }
    }

	// Update is called once per frame
	void Update () {
        if (IsHidden()) return;
	    // Cutscene levels hide the clock on their first visible frame and keep it hidden.
	    if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null
	        && SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isCutscene)
        {
            HideInstant();
            return;
        }

	    if (SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer != null)
	    {
            frameTime = SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer.GetTime();
        }

	    if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null)
	    {
	        // Daily challenges take the target from the challenge type. Any type not listed leaves
	        // diffTime at its previous value.
	        if (isChallenge)
	        {
	            switch (SingletonBase<LoadManager>.Instance.currentSceneData.levelChallenge.type)
	            {
                    case StateChallengeType.AllCoins:
                        diffTime = SingletonBase<LoadManager>.Instance.currentSceneData.levelChallenge.level.allCoinsParTime;
                        break;
                    case StateChallengeType.SuperParTime:
                        // Rounds up the scaled par time. With par 61 and a multiplier of 0.9, 54.9
                        // becomes a target of 55.
                        diffTime =
                        Mathf.Ceil(SingletonBase<LoadManager>.Instance.currentSceneData.levelChallenge.level.parTime *
                                   SingletonBase<AppStateManager>.Instance.GetSettingsList().GetParTimeMultiplier());
                        break;
	            }
	        }
	        else
	        {
	            diffTime = SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.level.parTime;
	        }
        }

        SetClock();

	    // Stored after SetClock, so the next frame's colour check compares with this frame's
	    // colour.
	    oldColor = currentColor;
	}
}

public class LevelTitleWidget : MonoBehaviour
{
	public Text levelNameText;
	public Text levelSubtitleText;

	LevelDataEntry level;

	/// <summary>
	/// Stores the level and writes the title at once. UpdateTitle can be called again later, for
	/// example after the level's text changes.
	/// </summary>
	public void Init(LevelDataEntry inLevel)
	{
        level = inLevel;
		UpdateTitle();
    }

    public void UpdateTitle()
	{
        levelNameText.text = level.displayName;
		var ordinal = Data.GetLevelOrdinalNumber(level);
		if (ordinal != -1)
		{
			// Pads the ordinal to at least two digits: 7 gives "LEVEL 07", 12 gives "LEVEL 12" and
			// 123 gives "LEVEL 123". An ordinal of -1 gets the fixed subtitle instead.
			levelSubtitleText.text = "LEVEL " + ordinal.ToString().PadLeft(2, '0');
		}
		else
		{
			levelSubtitleText.text = "Drama Existentialista";
		}
	}
}
