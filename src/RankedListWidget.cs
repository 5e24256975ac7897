/*
 * Builds a scrollable leaderboard from level, arena or user rank data, with the local user's row
 * marked and scrolled into view. Public setters only store the data in currentCall. Update picks
 * that data up on a later frame, records its kind in myType and keeps it in lastCall, then starts
 * the matching build coroutine. Because lastCall is kept, SetScope can rebuild the same data for
 * the global, country or friends list. Each build clears the old rows, adds one row per play plus
 * a delimiter row wherever ranks skip, scrolls to the player's row and may fade out the louding
 * overlay.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RankedListWidget : MonoBehaviour
{
    /// <summary>
    /// Parent of every instantiated row. Its parent is the viewport, and the viewport's parent
    /// carries the ScrollRect that ScrollToPlayerScore stops.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// Prefab cloned for other players' rows.
    /// </summary>
    public RankedListEntry listEntryMaster;
    /// <summary>
    /// Prefab cloned for the local user's row.
    /// </summary>
    public RankedPlayerListEntry listPlayerEntryMaster;
    /// <summary>
    /// Prefab cloned for the gap row that is inserted where two ranks in a row are not consecutive.
    /// </summary>
    public RankedListEntry listDelimiterMaster;

    /// <summary>
    /// Local user's row from the latest build. ScrollToPlayerScore centres the view on it, and when
    /// it is null the view goes to the top.
    /// </summary>
    public RankedPlayerListEntry playerEntry;

    /// <summary>
    /// Hidden at the start of every scoped build. It is shown only in the Friends scope when
    /// Data.GetFacebookState() returns false, and it is shown again after a failed login.
    /// </summary>
    public GameObject facebookButton;

    /// <summary>
    /// When set, runs before login and hides facebookButton while the login is pending.
    /// </summary>
    private System.Action beforeFacebookCallback;
    /// <summary>
    /// Runs after every login result, whether it succeeded or failed.
    /// </summary>
    private System.Action facebookCallback;

    [Space]
    public CanvasGroup louding;
    public TweenParameters loudingShow;

    /// <summary>
    /// Rows and delimiters of the current build. _ClearAll plays the hide animation on these before
    /// the children of content are deleted.
    /// </summary>
    private List<RankedListEntry> currentListEntries = new List<RankedListEntry>();

    /// <summary>
    /// Chooses the sub-list of a rank-lists object that is built. It is read when a build starts
    /// and changed through SetScope.
    /// </summary>
    private RankScope myScope;
    /// <summary>
    /// Data passed to a public setter and not yet built. Update consumes it and sets it back to
    /// null; the reset methods drop it.
    /// </summary>
    private object currentCall;
    /// <summary>
    /// Data of the last build that Update started. SetScope casts it back, using myType, to rebuild
    /// for another scope.
    /// </summary>
    private object lastCall;

    /// <summary>
    /// Starts the login. The callback logs the result, runs facebookCallback for any result and
    /// shows the button again on failure. If starting the login throws synchronously, the exception
    /// is logged and the button is shown again.
    /// </summary>
    public void OnFacebookButton()
    {
        try
        {
            if (beforeFacebookCallback != null)
            {
                beforeFacebookCallback.Invoke();
                facebookButton.SetActive(false);
            }

            SingletonBase<FacebookManager>.Instance.LoginFacebook((success) =>
            {
                Debug.Log(success);
                if (facebookCallback != null)
                    facebookCallback.Invoke();
                if (!success)
                {
                    facebookButton.SetActive(true);
                }
            });
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            facebookButton.SetActive(true);
        }
    }

    /// <summary>
    /// Replaces both callbacks. Leaving out beforeCallback clears any earlier one, so later presses
    /// no longer hide the button before login.
    /// </summary>
    public void SetFacebookCallback(System.Action callback, System.Action beforeCallback = null)
    {
        facebookCallback = callback;
        beforeFacebookCallback = beforeCallback;
    }

    private void Start()
    {
        // Puts the widget at its parent's origin when it starts.
        RectTransform rt = GetComponent<RectTransform>();
        rt.localPosition = new Vector2(0, 0);
    }

    private void OnEnable()
    {
        // Scrolls again each time the widget becomes active, because the builds skip scrolling
        // while it is inactive.
        StartCoroutine(ScrollToPlayerScore());
    }

    /// <summary>
    /// Shows the overlay, drops any pending call and clears the rows with the hide animation. While
    /// the widget is inactive, ClearAll starts no coroutine, so the old rows stay.
    /// </summary>
    public void SoftResetList()
    {
        louding.gameObject.SetActive(true);
        louding.alpha = 1;
        noAnimation = false;
        currentCall = null;
        ClearAll();
    }

    /// <summary>
    /// Same as SoftResetList, except the rows are deleted at once, which also works while the
    /// widget is inactive.
    /// </summary>
    public void ResetList()
    {
        louding.gameObject.SetActive(true);
        louding.alpha = 1;
        noAnimation = false;
        currentCall = null;
        ClearAll(true);
    }

    /// <summary>
    /// Waits one frame, then reads the row and viewport sizes and sets the content position. Any
    /// leftover scroll inertia is stopped so it cannot move the list away again.
    /// </summary>
    IEnumerator ScrollToPlayerScore()
    {
        yield return null;

        if (gameObject.activeInHierarchy)
        {
            RectTransform contentTransform = content.transform as RectTransform;
            RectTransform contentHolderTransform = content.transform.parent as RectTransform;
            if (playerEntry != null)
            {
                RectTransform scoreTransform = playerEntry.transform as RectTransform;
                // Centres the player's row in the viewport, clamped so the view cannot scroll past
                // either end of the content. Example: a viewport 800 high and a row 100 high at y
                // -1200 give an offset of 350 and a target of 1200 - 350 = 850. With content 2000
                // high the range is 0..1200, so 850 is kept.
                float offset = contentHolderTransform.rect.height / 2 - scoreTransform.rect.height / 2;
                contentTransform.anchoredPosition = new Vector2(0, Mathf.Clamp(-scoreTransform.anchoredPosition.y - offset, 0, contentTransform.rect.height - contentHolderTransform.rect.height));
                contentHolderTransform.parent.GetComponent<ScrollRect>().StopMovement();

            }
            else
            {
                contentTransform.anchoredPosition = Vector2.zero;
                contentHolderTransform.parent.GetComponent<ScrollRect>().StopMovement();
            }
        }
    }

    /// <summary>
    /// One value per build path. Update stores it in myType so that SetScope knows which coroutine
    /// to rerun and how to cast lastCall.
    /// </summary>
    private enum RankListType
    {
        Level,
        Arena,
        LevelList,
        ArenaList,
        UserList
    }

    /// <summary>
    /// Only queues the lists; Update builds them on a later frame. Setters called again before then
    /// overwrite the queued data.
    /// </summary>
    public void SetRanksByUserRankLists(StateUserRankLists lists)
    {
        currentCall = lists;
    }

    private enum RankListUserType
    {
        Level,
        Arena,
        Best
    }

    /// <summary>
    /// Waits for the animated clear of the old rows, then builds from the user list of the current
    /// scope. Other players' rows and the player's row are filled the same way, except that only
    /// other players get a skin.
    /// </summary>
    public IEnumerator _SetRanksByUserRankList(StateUserRankLists lists)
    {
        yield return StartCoroutine(_ClearAll());

        facebookButton.SetActive(false);
        if (myScope == RankScope.Friends && !Data.GetFacebookState())
        {
            facebookButton.SetActive(true);
        }

        IEnumerable<StateUserRank> mergedList;
        // Any scope other than Country or Friends falls back to the global list.
        switch (myScope)
        {
            case RankScope.Global:
                mergedList = lists.global;
                break;
            case RankScope.Country:
                mergedList = lists.country;
                break;
            case RankScope.Friends:
                mergedList = lists.friends;
                break;
            default:
                mergedList = lists.global;
                break;
        }

        // Ranks are read in list order. A delimiter goes before any row whose rank is not exactly
        // one above the previous row's. Starting at 0 means a list that does not begin at rank 1
        // also opens with a delimiter. Example: ranks 1, 2, 3, 10 add one delimiter, before rank
        // 10.
        int prevRank = 0;

        foreach (var play in mergedList)
        {
            if (play.rank - 1 != prevRank)
            {
                RankedListEntry delimiter = Instantiate<RankedListEntry>(listDelimiterMaster, content.transform);
                delimiter.DoShowAnimation(noAnimation);
                currentListEntries.Add(delimiter);
            }
            // The row is matched to the local user by id. The matching row uses the player prefab
            // and becomes playerEntry for scrolling.
            if (play.id != SingletonBase<AppStateManager>.Instance.GetUser().id)
            {
                RankedListEntry entry = Instantiate<RankedListEntry>(listEntryMaster, content.transform);
                entry.SetPointType();
                entry.SetCountry(play.countryName);
                // The points shown depend on the list's scoreType. Any other score type leaves the
                // points unset.
                switch (lists.scoreType)
                {
                    case ApiLeaderboardScoreType.Arena:
                        entry.SetPoints(play.arenaPoints);
                        break;
                    case ApiLeaderboardScoreType.Level:
                        entry.SetPoints(play.levelPoints);
                        break;
                    case ApiLeaderboardScoreType.Best:
                        entry.SetPoints(play.bestPoints);
                        break;
                    default:
                        break;
                }
                entry.SetName(play.name);
                entry.SetRanking(play.rank);
                // An xpLevel of 0 is shown as level 1.
                int level = play.xpLevel == 0 ? 1 : play.xpLevel;
                entry.SetLevel(level);
                // A skin is set only when both metadata and its skin are present.
                if (play.metadata != null && play.metadata.skin != null)
                {
                    entry.SetSkin(play.metadata.skin.name);
                }
                currentListEntries.Add(entry);
                entry.DoShowAnimation(false);
            }
            else
            {
                RankedPlayerListEntry entry = Instantiate<RankedPlayerListEntry>(listPlayerEntryMaster, content.transform);
                entry.SetPointType();
                entry.SetCountry(play.countryName);
                switch (lists.scoreType)
                {
                    case ApiLeaderboardScoreType.Arena:
                        entry.SetPoints(play.arenaPoints);
                        break;
                    case ApiLeaderboardScoreType.Level:
                        entry.SetPoints(play.levelPoints);
                        break;
                    case ApiLeaderboardScoreType.Best:
                        entry.SetPoints(play.bestPoints);
                        break;
                    default:
                        break;
                }
                entry.SetName(play.name);
                entry.SetRanking(play.rank);
                int level = play.xpLevel == 0 ? 1 : play.xpLevel;
                entry.SetLevel(level);
                currentListEntries.Add(entry);
                entry.DoShowAnimation(false);
                playerEntry = entry;
            }
            prevRank = play.rank;
        }
        // Scrolling is skipped while the widget is inactive; OnEnable scrolls when the widget is
        // shown again.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ScrollToPlayerScore());
        }

        StartCoroutine(HideLouding());
    }

    public void SetRanksByArenaPlays(List<StateArenaPlay> plays)
    {
        currentCall = plays;
    }

    public void SetRanksByArenaRankLists(StateArenaPlayRankLists lists)
    {
        currentCall = lists;
    }

    /// <summary>
    /// Rebuilds only when an earlier build exists and the scope actually changes; otherwise the
    /// scope is just stored for the next build. A level rank list is rebuilt here with the animated
    /// clear instead of an immediate delete.
    /// </summary>
    public void SetScope(RankScope scope)
    {
        if (lastCall != null && myScope != scope)
        {
            myScope = scope;
            switch (myType)
            {
                case RankListType.Level:
                    StartCoroutine(_SetRanksByLevelPlays((List<StateLevelPlayRank>)lastCall));
                    break;
                case RankListType.LevelList:
                    StartCoroutine(_SetRanksByLevelRankList((StateLevelPlayRankLists)lastCall, true));
                    break;
                case RankListType.Arena:
                    StartCoroutine(_SetRanksByArenaPlays((List<StateArenaPlay>)lastCall));
                    break;
                case RankListType.ArenaList:
                    StartCoroutine(_SetRanksByArenaRankList((StateArenaPlayRankLists)lastCall));
                    break;
                case RankListType.UserList:
                    StartCoroutine(_SetRanksByUserRankList((StateUserRankLists)lastCall));
                    break;
                default:
                    break;
            }
        }
        else
        {
            myScope = scope;
        }
    }

    /// <summary>
    /// Kind of the data in lastCall; Update sets it and SetScope reads it.
    /// </summary>
    RankListType myType;

    /// <summary>
    /// Follows the same steps as the user-list build, but each row shows its play time together
    /// with the time of the first play in the list.
    /// </summary>
    public IEnumerator _SetRanksByArenaRankList(StateArenaPlayRankLists lists)
    {
        yield return StartCoroutine(_ClearAll());

        facebookButton.SetActive(false);
        if (myScope == RankScope.Friends && !Data.GetFacebookState())
        {
            facebookButton.SetActive(true);
        }

        IEnumerable<StateArenaPlay> merged;
        switch (myScope)
        {
            case RankScope.Global:
                merged = lists.global;
                break;
            case RankScope.Country:
                merged = lists.country;
                break;
            case RankScope.Friends:
                merged = lists.friends;
                break;
            default:
                merged = lists.global;
                break;
        }

        // The first play is passed as the comparison time for every row. On an empty list this is
        // null, but the loop then adds no rows, so it is never read.
        StateArenaPlay bestPlay = merged.FirstOrDefault();

        int prevRank = 0;

        foreach (var play in merged)
        {
            if (play.rank - 1 != prevRank)
            {
                RankedListEntry delimiter = Instantiate<RankedListEntry>(listDelimiterMaster, content.transform);
                delimiter.DoShowAnimation(noAnimation);
                currentListEntries.Add(delimiter);
            }
            if (play.user.id != SingletonBase<AppStateManager>.Instance.GetUser().id)
            {
                RankedListEntry entry = Instantiate<RankedListEntry>(listEntryMaster, content.transform);
                entry.SetTime(play.time, bestPlay.time);
                entry.SetName(play.user.name);
                entry.SetRanking(play.rank);
                int level = play.user.xpLevel == 0 ? 1 : play.user.xpLevel;
                entry.SetLevel(level);
                if (play.user.metadata != null && play.user.metadata.skin != null)
                {
                    entry.SetSkin(play.user.metadata.skin.name);
                }
                currentListEntries.Add(entry);
                entry.DoShowAnimation(false);
            }
            else
            {
                RankedPlayerListEntry entry = Instantiate<RankedPlayerListEntry>(listPlayerEntryMaster, content.transform);
                entry.SetTime(play.time, bestPlay.time);
                entry.SetName(play.user.name);
                entry.SetRanking(play.rank);
                int level = play.user.xpLevel == 0 ? 1 : play.user.xpLevel;
                entry.SetLevel(level);
                currentListEntries.Add(entry);
                entry.DoShowAnimation(false);
                playerEntry = entry;
            }
            prevRank = play.rank;
        }
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ScrollToPlayerScore());
        }

        StartCoroutine(HideLouding());
    }

    /// <summary>
    /// Builds from a single list, so myScope is not read and facebookButton is left as it is.
    /// </summary>
    public IEnumerator _SetRanksByArenaPlays(List<StateArenaPlay> plays)
    {
        yield return StartCoroutine(_ClearAll());

        StateArenaPlay bestPlay = plays.FirstOrDefault();

        int prevRank = 0;

        foreach (var play in plays)
        {
            if (play.rank - 1 != prevRank)
            {
                RankedListEntry delimiter = Instantiate<RankedListEntry>(listDelimiterMaster, content.transform);
                delimiter.DoShowAnimation(noAnimation);
                currentListEntries.Add(delimiter);
            }
            if (play.user.id != SingletonBase<AppStateManager>.Instance.GetUser().id)
            {
                RankedListEntry entry = Instantiate<RankedListEntry>(listEntryMaster, content.transform);
                entry.SetTime(play.time, bestPlay.time);
                entry.SetName(play.user.name);
                entry.SetRanking(play.rank);
                int level = play.user.xpLevel == 0 ? 1 : play.user.xpLevel;
                entry.SetLevel(level);
                if (play.user.metadata != null && play.user.metadata.skin != null)
                {
                    entry.SetSkin(play.user.metadata.skin.name);
                }
                currentListEntries.Add(entry);
                entry.DoShowAnimation(false);
            }
            else
            {
                RankedPlayerListEntry entry = Instantiate<RankedPlayerListEntry>(listPlayerEntryMaster, content.transform);
                entry.SetTime(play.time, bestPlay.time);
                entry.SetName(play.user.name);
                entry.SetRanking(play.rank);
                int level = play.user.xpLevel == 0 ? 1 : play.user.xpLevel;
                entry.SetLevel(level);
                currentListEntries.Add(entry);
                entry.DoShowAnimation(false);
                playerEntry = entry;
            }
            prevRank = play.rank;
        }
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ScrollToPlayerScore());
        }

        StartCoroutine(HideLouding());
    }

    /// <summary>
    /// Starts at most one build per frame: each branch sets currentCall to null, so the later type
    /// checks fail. Because setters only overwrite currentCall, several calls made before the next
    /// Update build only the most recent data.
    /// </summary>
    private void Update()
    {
        if (currentCall is List<StateLevelPlayRank>)
        {
            myType = RankListType.Level;
            lastCall = currentCall;
            StartCoroutine(_SetRanksByLevelPlays((List<StateLevelPlayRank>)currentCall));
            currentCall = null;
        }
        if (currentCall is StateLevelPlayRankLists)
        {
            myType = RankListType.LevelList;
            lastCall = currentCall;
            StartCoroutine(_SetRanksByLevelRankList((StateLevelPlayRankLists)currentCall, false));
            currentCall = null;
        }
        if (currentCall is List<StateArenaPlay>)
        {
            myType = RankListType.Arena;
            lastCall = currentCall;
            StartCoroutine(_SetRanksByArenaPlays((List<StateArenaPlay>)currentCall));
            currentCall = null;
        }
        if (currentCall is StateArenaPlayRankLists)
        {
            myType = RankListType.ArenaList;
            lastCall = currentCall;
            StartCoroutine(_SetRanksByArenaRankList((StateArenaPlayRankLists)currentCall));
            currentCall = null;
        }

        if (currentCall is StateUserRankLists)
        {
            myType = RankListType.UserList;
            lastCall = currentCall;
            StartCoroutine(_SetRanksByUserRankList((StateUserRankLists)currentCall));
            currentCall = null;
        }
    }




    /// <summary>
    /// Also records whether this build skips the show animations. The flag is cleared once the
    /// build has faded the overlay.
    /// </summary>
    public void SetRanksByLevelRankList(StateLevelPlayRankLists lists, bool inNoAnimation)
    {
        noAnimation = inNoAnimation;
        currentCall = lists;
    }

    /// <summary>
    /// withClearAnim is false on the Update path, which deletes old rows at once, and true on the
    /// SetScope path, which waits for their hide animation. A null list for the current scope adds
    /// no rows.
    /// </summary>
    private IEnumerator _SetRanksByLevelRankList(StateLevelPlayRankLists lists, bool withClearAnim = false)
    {
        if (!withClearAnim && currentListEntries.Count > 0)
        {
            ClearAll(true);
        }

        if (withClearAnim)
        {
            yield return StartCoroutine(_ClearAll());
        }

        facebookButton.SetActive(false);
        if (myScope == RankScope.Friends && !Data.GetFacebookState())
        {
            facebookButton.SetActive(true);
        }

        IEnumerable<StateLevelPlayRank> merged;
        switch (myScope)
        {
            case RankScope.Global:
                merged = lists.global;
                break;
            case RankScope.Country:
                merged = lists.country;
                break;
            case RankScope.Friends:
                merged = lists.friends;
                break;
            default:
                merged = lists.global;
                break;
        }

        if (merged != null)
        {
            StateLevelPlayRank bestPlay = merged.FirstOrDefault();

            int prevRank = 0;

            foreach (var play in merged)
            {
                if (play.rank - 1 != prevRank)
                {
                    RankedListEntry delimiter = Instantiate<RankedListEntry>(listDelimiterMaster, content.transform);
                    delimiter.DoShowAnimation(noAnimation);
                    currentListEntries.Add(delimiter);
                }
                if (play.user.id != SingletonBase<AppStateManager>.Instance.GetUser().id)
                {
                    RankedListEntry entry = Instantiate<RankedListEntry>(listEntryMaster, content.transform);
                    entry.SetTime(play.time, bestPlay.time);
                    entry.SetName(play.user.name);
                    int level = play.user.xpLevel == 0 ? 1 : play.user.xpLevel;
                    entry.SetLevel(level);
                    entry.SetRanking(play.rank);
                    if (play.user.metadata != null && play.user.metadata.skin != null)
                    {
                        entry.SetSkin(play.user.metadata.skin.name);
                    }
                    currentListEntries.Add(entry);
                    entry.DoShowAnimation(noAnimation);
                }
                else
                {
                    RankedPlayerListEntry entry = Instantiate<RankedPlayerListEntry>(listPlayerEntryMaster, content.transform);
                    entry.SetTime(play.time, bestPlay.time);
                    entry.SetName(play.user.name);
                    entry.SetRanking(play.rank);
                    int level = play.user.xpLevel == 0 ? 1 : play.user.xpLevel;
                    entry.SetLevel(level);
                    // In level lists the player's row hides its upper and lower content blocks.
                    entry.DisableUpperAndLower();
                    currentListEntries.Add(entry);
                    entry.DoShowAnimation(noAnimation);
                    playerEntry = entry;
                }
                prevRank = play.rank;
            }
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ScrollToPlayerScore());
            }
            // The overlay is faded here only for builds without animation, and noAnimation is
            // reset so later builds animate again.
            if (noAnimation)
            {
                StartCoroutine(HideLouding());
                noAnimation = false;
            }
        }
    }

    public void SetRanksByLevelPlays(List<StateLevelPlayRank> plays, bool inNoAnimation)
    {
        noAnimation = inNoAnimation;
        currentCall = plays;
    }

    bool noAnimation;

    /// <summary>
    /// Never yields, so it runs to the end as soon as it is started. Old rows are deleted at once,
    /// and the single list is built without reading myScope.
    /// </summary>
    private IEnumerator _SetRanksByLevelPlays(List<StateLevelPlayRank> plays)
    {
        if (currentListEntries.Count > 0)
        {
            ClearAll(true);
        }
        if (plays != null)
        {
            StateLevelPlayRank bestPlay = plays.FirstOrDefault();

            int prevRank = 0;

            foreach (var play in plays)
            {
                if (play.rank - 1 != prevRank)
                {
                    RankedListEntry delimiter = Instantiate<RankedListEntry>(listDelimiterMaster, content.transform);
                    delimiter.DoShowAnimation(noAnimation);
                    currentListEntries.Add(delimiter);
                }
                if (play.user.id != SingletonBase<AppStateManager>.Instance.GetUser().id)
                {
                    RankedListEntry entry = Instantiate<RankedListEntry>(listEntryMaster, content.transform);
                    entry.SetTime(play.time, bestPlay.time);
                    entry.SetName(play.user.name);
                    int level = play.user.xpLevel == 0 ? 1 : play.user.xpLevel;
                    entry.SetLevel(level);
                    entry.SetRanking(play.rank);
                    if (play.user.metadata != null && play.user.metadata.skin != null)
                    {
                        entry.SetSkin(play.user.metadata.skin.name);
                    }
                    currentListEntries.Add(entry);
                    entry.DoShowAnimation(noAnimation);
                }
                else
                {
                    RankedPlayerListEntry entry = Instantiate<RankedPlayerListEntry>(listPlayerEntryMaster, content.transform);
                    entry.SetTime(play.time, bestPlay.time);
                    entry.SetName(play.user.name);
                    entry.SetRanking(play.rank);
                    int level = play.user.xpLevel == 0 ? 1 : play.user.xpLevel;
                    entry.SetLevel(level);
                    entry.DisableUpperAndLower();
                    currentListEntries.Add(entry);
                    entry.DoShowAnimation(noAnimation);
                    playerEntry = entry;
                }
                prevRank = play.rank;
            }
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ScrollToPlayerScore());
            }
            if (noAnimation)
            {
                StartCoroutine(HideLouding());
                noAnimation = false;
            }
        }
        yield break;
    }

    /// <summary>
    /// Fills the list without any rank data by calling Fill.
    /// </summary>
    public void DebugStart(int numEntries = 15)
    {
        Fill(numEntries);
    }

    /// <summary>
    /// Creates numEntries rows, with the fourth (index 3) using the player prefab. HideAndDontSave
    /// hides them in the hierarchy and keeps them out of saved scenes. They are not added to
    /// currentListEntries.
    /// </summary>
    public void Fill(int numEntries = 15)
    {
        for (int i = 0; i < numEntries; i++)
        {
            if (i == 3)
            {
                RankedPlayerListEntry current = Instantiate<RankedPlayerListEntry>(listPlayerEntryMaster, content.transform);
                current.gameObject.hideFlags = HideFlags.HideAndDontSave;
            }
            else
            {
                RankedListEntry current = Instantiate<RankedListEntry>(listEntryMaster, content.transform);
                current.gameObject.hideFlags = HideFlags.HideAndDontSave;
                current.SetTime(50, 20);
            }
        }
    }

    /// <summary>
    /// With force, deletes every child of content, empties the row list and returns null. Otherwise
    /// it starts the animated clear and returns its Coroutine so callers can yield on it. On an
    /// inactive object, where Unity cannot start a coroutine, it returns null and clears nothing.
    /// </summary>
    public Coroutine ClearAll(bool force = false)
    {
        if (force)
        {
            RabbitUtils.DeleteAllChildren(content);
            currentListEntries.Clear();
            return null;
        }
        else if(gameObject.activeInHierarchy)
        {
            return StartCoroutine(_ClearAll());
        }
        return null;
    }

    /// <summary>
    /// Starts every row's hide animation, then checks once per frame until every row reports that
    /// it has finished; an empty list finishes at once. Only after that are the children destroyed,
    /// so no hide animation is cut short.
    /// </summary>
    private IEnumerator _ClearAll()
    {
        foreach (RankedListEntry entry in currentListEntries)
        {
            entry.DoHideAnimation();
        }
        while (true)
        {
            bool allFinished = true;
            foreach (RankedListEntry entry in currentListEntries)
            {
                if (!entry.HideAnimationFinished())
                {
                    allFinished = false;
                    break;
                }
            }
            if (allFinished)
                break;
            yield return null;
        }
        RabbitUtils.DeleteAllChildren(content);
        currentListEntries.Clear();
    }

    private IEnumerator HideLouding()
    {
        // Fades the overlay's alpha to 0 with the loudingShow settings, then deactivates the
        // object once the tween completes, so it is turned off rather than left transparent.
        yield return louding.DOFade(0, loudingShow).WaitForCompletion();
        louding.gameObject.SetActive(false);
    }
}
