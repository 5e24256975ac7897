/*
 * Builds a grid level-select screen from the ordered list of level plays. On each PreShow,
 * FillLevels removes the previously generated rows, except two fixed children. It then places one
 * entry per level, four to a row, choosing the template from the level's unlock, cutscene, finish
 * and star state. Each entry's row and column are stored in levelsTopology. The entry for the last
 * played level becomes the scroll target, and ScrollToLevelToShow then lays out the content and
 * scrolls that row into view. Escape returns to the main menu from the level-select route, and in
 * debug builds a run of rapid taps on a hidden button opens a debug panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Pairs a spawned entry with its grid position: row counts groups of numInRow from 0, and column
/// is the index within the row.
/// </summary>
public class LevelSelectEntryTopology
{
    public LevelSelectEntry entry;
    public int column;
    public int row;
    public LevelSelectEntryTopology(LevelSelectEntry inEntry, int inRow, int inColumn)
    {
        entry = inEntry;
        column = inColumn;
        row = inRow;
    }
}
public class LevelSelectPanelNew : UIPanelBase
{
    public RectTransform widgetContent; 
    public LevelSelectEntry entryMasterAllQuests;
    public LevelSelectEntry entryMasterSomeQuests;
    public LevelSelectEntry entryMasterUnlockedNotFinished;
    public LevelSelectEntry entryMasterLocked;
    public LevelSelectEntry entryMasterCutscene;
    /// <summary>
    /// Children of widgetContent that DeleteAllChildren keeps when it clears the list.
    /// </summary>
    public GameObject alwaysInList;
    public GameObject alwaysInList2;
    public GameObject horizontalLayoutMaster;
    public RectTransform header;

    private float delta = 0f;

    private float positionWhenStopped;
    private float timeWhenStopped;
    private bool countingStop;
    private bool isStopped;
    private bool isHeaderHidden = false;
    

    private Vector2 lastPosition = Vector2.zero;
    private Vector2 currentPosition = Vector2.zero;
    private float deltaOffset = 3f;

    private float offsetToHide = 10f;
    /// <summary>
    /// Rebuilt in list order on every FillLevels; ScrollToLevelToShow falls back to its first
    /// entry.
    /// </summary>
    private List<LevelSelectEntryTopology> levelsTopology;

    private LevelSelectEntry levelToShow;
    public float timeToStop = 0.15f;
    public float headerHideDuration = 0.4f;

    public LevelSelectImagesWidget selectImagesWidget;
    public GameObject boxButton;
    /// <summary>
    /// Tap-counting state for DebugButtonPressed, measured in unscaled time so time-scale changes
    /// don't affect it.
    /// </summary>
    float lastTapUTime;
    int numPressed;
    bool cancelCount;
    /// <summary>
    /// Entries per row; e.g. 10 levels fill rows 0–2 with 4, 4 and 2 entries.
    /// </summary>
    int numInRow = 4;
    float doubleTapTime = 0.4f;
    int clicksNeeded = 5;

    public override void Awake()
    {
        base.Awake();
        // Outside debug builds, the hidden debug button is removed entirely.
        if (!GlobalSettings.isDebug)
        {
            boxButton.SetActive(false);
            Destroy(boxButton);
        }
    }

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        // Cleared so that only a match found during this fill sets the target; otherwise the first
        // entry is used.
        levelToShow = null;
        selectImagesWidget.Init();
        FillLevels();

        // Started after FillLevels because it needs the new levelsTopology and levelToShow.
        StartCoroutine(ScrollToLevelToShow());
        yield break;
    }

    /// <summary>
    /// Checks in order: locked gives the locked template; an unlocked cutscene gives the cutscene
    /// template whether finished or not; finished with all stars gives the all-quests template;
    /// finished otherwise gives the some-quests template; unlocked but unfinished gives its own
    /// template.
    /// </summary>
    GameObject GetPrefabType(StateLevelPlay lp)
    {
        if (lp.unlocked)
        {
            if (lp.isCutscene)
            {
                return entryMasterCutscene.gameObject;
            }
            else if (lp.finished)
            {
                if (lp.GetLevelStars().AllFinished())
                {
                    return entryMasterAllQuests.gameObject;
                }
                else
                {
                    return entryMasterSomeQuests.gameObject;
                }
            }
            else
            {
                return entryMasterUnlockedNotFinished.gameObject;
            }
        }
        else
        {
            return entryMasterLocked.gameObject;
        }
    }

    void DeleteAllChildren()
    {
        List<GameObject> toDel = new List<GameObject>();

        // Children are collected first and destroyed afterwards, so the transform's child list
        // doesn't change while it is being enumerated.
        foreach (Transform child in widgetContent)
        {
            if(child.gameObject == alwaysInList || child.gameObject == alwaysInList2)
            {
                continue;
            }

            toDel.Add(child.gameObject);
        }

        foreach(GameObject go in toDel)
        {
            // Destroyed immediately, so old rows are gone before new ones are added and before the
            // layout rebuild in the same frame.
            DestroyImmediate(go);
        }
    }

    void FillLevels()
    {
        DeleteAllChildren();

        levelsTopology = new List<LevelSelectEntryTopology>();

        int iter = 0;
        // Starts at -1 so the first row created becomes row 0.
        int row = -1;
        int indexInRow = 0;
        GameObject curHorizontalGround = null;



        foreach (StateLevelPlay lp in SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetOrderedList())
        {
            // A new horizontal row starts every numInRow entries; e.g. iter 4 opens row 1 with
            // indexInRow reset to 0.
            if (iter % numInRow == 0)
            {
                curHorizontalGround = Instantiate(horizontalLayoutMaster, widgetContent);
                curHorizontalGround.SetActive(true);
                ++row;
                indexInRow = 0;
            }

            GameObject go = Instantiate(GetPrefabType(lp), curHorizontalGround.transform);
            go.SetActive(true);

            LevelDataEntry lde = Data.GetLevelDataEntry(lp.level.name);
            LevelSelectEntry entry = go.GetComponent<LevelSelectEntry>();
            entry.InitFromLevelDataEntry(lde, this, lp.isCutscene);
            levelsTopology.Add(new LevelSelectEntryTopology(entry, row, indexInRow));

            // Checked for every entry, so whichever entry matches the last played level's name
            // becomes the target.
            CheckIsThisLevelToShow(lde, entry);

            ++indexInRow;
            ++iter;
        }
    }

    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
    }

    IEnumerator ScrollToLevelToShow()
    {
        RectTransform parent = widgetContent;
        // The content's parent is treated as the visible area, and its height limits how far the
        // content can scroll.
        RectTransform heightReference = parent.parent as RectTransform;

        if (levelToShow == null)
        {
            levelToShow = levelsTopology[0].entry;
        }

        // Forces a layout rebuild so the newly created rows have positions in this same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(parent);

        // Measures the entry's row (its parent), not the entry itself.
        RectTransform entryRectTransform = levelToShow.transform.parent as RectTransform;

        // Row anchored at y=-900 with height 200 gives 900-100 = 800; with content 2000 tall and a
        // viewport 1200 tall, the clamp range is [0, 800], so the scroll is 800.
        float yPosToShow = -entryRectTransform.anchoredPosition.y - entryRectTransform.rect.height / 2f;

        parent.anchoredPosition = new Vector2(0f, Mathf.Clamp(yPosToShow, 0f, parent.rect.height - heightReference.rect.height));

        // Stops the ScrollRect's velocity so inertia doesn't carry the list past the position just
        // set.
        heightReference.parent.GetComponent<ScrollRect>().StopMovement();

        Data.SetLastLevelShownInLevelInfo(null);

        // Does nothing unless the header is currently hidden.
        ShowHeader(false);

        yield break;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (CanProcessEscape())
            {
                if (InputManager.uiInputDisabled)
                    return;

                var currentRouteCall = SingletonBase<Router>.Instance.GetCurrentRouteCall();
                if (currentRouteCall != null && currentRouteCall.routeData != null && currentRouteCall.routeData.route != null && currentRouteCall.routeData.route.id == "LEVEL_SELECT")
                {
                    InputManager.uiInputDisabled = true;
                    SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
                }
            }
        }
    }

    public void ScrollToFirstLevel()
    {
        // With no entries, returns without scrolling.
        if(levelsTopology == null || levelsTopology.Count == 0)
        {
            return;
        }

        levelToShow = levelsTopology[0].entry;

        StartCoroutine(ScrollToLevelToShow());
    }

    /// <summary>
    /// Same settle detection as the other panel: 0.15 s of per-frame movement of at most 3 units
    /// records the current Y as the settled position.
    /// </summary>
    private void CheckStop()
    {
        if (Mathf.Abs(delta) <= deltaOffset && !countingStop && !isStopped)
        {
            timeWhenStopped = Time.time;
            countingStop = true;
        }

        if (Mathf.Abs(delta) > deltaOffset)
        {
            timeWhenStopped = Time.time;
            countingStop = false;
            isStopped = false;
        }

        if (!isStopped && Time.time - timeWhenStopped > timeToStop)
        {
            isStopped = true;
            positionWhenStopped = currentPosition.y;
        }
    }

    private void HideHeader()
    {
        if (!isHeaderHidden)
        {
            isHeaderHidden = true;
            header.DOAnchorPosY(header.rect.height + 50f, headerHideDuration);
        }
    }

    public void ShowHeader(bool force = false)
    {
        if (isHeaderHidden)
        {
            isHeaderHidden = false;
            header.DOAnchorPosY(0f, headerHideDuration);
        }
    }

    /// <summary>
    /// Walks the level data from last to first. For each finished, unlocked level whose next level
    /// is still locked, it unlocks that next level locally. It does nothing when progress has been
    /// deleted.
    /// </summary>
    void CheckUnlockedLevels()
    {
        if (Data.GetProgressDeleted())
        {
            return;
        }

        List<LevelDataEntry> lde = Data.GetLevelDataList();

        StateLevelPlayList levelPlayList = SingletonBase<AppStateManager>.Instance.GetLevelPlayList();

        for (int i = lde.Count - 1; i > -1; --i)
        {
            StateLevelPlay cur = levelPlayList.GetLevelPlayByName(lde[i].levelName);

            if (cur != null && cur.unlocked)
            {
                StateLevelPlay next = levelPlayList.GetNextLevelPlay(cur);

                if (cur.finished && !next.unlocked)
                {
                    levelPlayList.UnlockLevelPlayLocalByName(next.level.name);
                }
            }
        }
    }

    void CheckIsThisLevelToShow(LevelDataEntry levelData, LevelSelectEntry entry)
    {
        // Matched by level name against the last played level, when one exists.
        if (SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetLastPlayedLevel() != null && SingletonBase<AppStateManager>.Instance.GetStateTemporary().GetLastPlayedLevel().level.name == levelData.levelName)
        {
            levelToShow = entry;
        }
    }

    public void GoToLevelInfo(object param)
	{
        // Routes to level info with param passed through unchanged.
        SingletonBase<Router>.Instance.StartRoute("LEVEL_INFO", param);
	}

    /// <summary>
    /// A tap within 0.4 s of the previous one adds to numPressed; a slower tap resets it to 0. The
    /// sixth rapid tap reaches 5 and starts the wait; a seventh rapid tap pushes past 5 and cancels
    /// it. So exactly six quick taps followed by a pause open the debug panel.
    /// </summary>
    public void DebugButtonPressed()
    {
        // Disabled UI input blocks taps only outside debug builds.
        if (InputManager.uiInputDisabled && !GlobalSettings.isDebug)
        {
            return;
        }
        
        if (Time.unscaledTime - lastTapUTime <= doubleTapTime)
        {
            ++numPressed;
        }
        else
        {
            numPressed = 0;
        }

        if (numPressed == clicksNeeded)
        {
            StartCoroutine(WaitFor1MoreClick());
            cancelCount = false;
        }
        else if (numPressed > clicksNeeded)
        {
            cancelCount = true;
        }
       
        // Stamped after counting, so the next tap is timed against this one.
        lastTapUTime = Time.unscaledTime;
    }

    IEnumerator WaitFor1MoreClick()
    {
        // Real-time wait, so a change of time scale doesn't stretch the window for a further tap.
        yield return new WaitForSecondsRealtime(doubleTapTime);
        if (cancelCount || InputManager.uiInputDisabled)
        {
            cancelCount = false;
            yield break;
        }
        
        SingletonBase<Router>.Instance.StartRoute("DEBUG_PANEL");
    }
}
