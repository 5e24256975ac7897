/*
 * Drives the profile panel's arena history tab. While enabled, it listens for tab changes;
 * entering the history tab fetches the closed arenas once and caches them. It then shows one arena
 * at a time, with arrows to its neighbours in the list. Rankings for each arena are fetched on
 * first view and kept on that arena's data object, then written into the position, points and box
 * texts for the global, friends and country scopes. A static field remembers the arena whose
 * replay was opened, so the same arena is shown again when history is next entered.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;
using TMPro;
public class ProfileArenaGroupWidget : MonoBehaviour {


    #region HISTORY

    public RankedListWidget historyRankedListWidget;
    public TextMeshProUGUI historyArenaNumberText, historyLevelNameText, historyPositionText1, historyPositionText2, historyPositionText3, historyFriendPositionText, historyCountryPositionText, historyBoxTier, historyPointsText; 
    public SpineSkinController historyBox;

    public GameObject historyGlobalPositions, historyFriendPositions, historyCountryPositions;
    public GameObject historyGlobalButton, historyFriendsButton, historyCountryButton;

    public GameObject historyLeftArrow, historyRightArrow;

    public InfoImagesWidget infoImagesWidget;
    public InfoImageInstantiator historyInfoImageInstantiator;

    public List<GameObject> historyLoadingGroup, historyLoadedGroup, historyNoArenasGroup;

    /// <summary>
    /// This scope is passed to replays and decides which group of position texts is visible;
    /// rankings are always requested with the Global scope.
    /// </summary>
    private RankScope currentRankScope = RankScope.Global;
    /// <summary>
    /// Null means the list has not been fetched yet, so the loading group shows; an empty list
    /// means the fetch finished with no closed arenas.
    /// </summary>
    private List<HistoryArenaData> historyArenas;
    private HistoryArenaData currentHistoryArena;
    /// <summary>
    /// Next is the entry one index lower in the list and previous is one higher; the right and left
    /// arrows follow them.
    /// </summary>
    private HistoryArenaData nextHistoryArena;
    private HistoryArenaData previousHistoryArena;
    private class HistoryArenaData
    {
        public StateArena arena;
        public StateArenaPlayRankLists rankings;


        public HistoryArenaData(StateArena inArena, StateArenaPlayRankLists inRankings = null)
        {
            arena = inArena;
            rankings = inRankings;
        }

    }

    /// <summary>
    /// Static so it outlives this instance. OnHistoryWatch sets it before a replay loads, and
    /// SetupHistoryArenas uses it once and then clears it.
    /// </summary>
    static HistoryArenaData lastSeenData = null;


    private void OnEnable()
    {
        ProfilePanel.AddListener(OnTab);
    }

    private void OnDisable()
    {
        ProfilePanel.RemoveListener(OnTab);
    }

    private void OnTab(object sender, ProfilePanelArenaEvent e)
    {
        // Re-selecting the same tab does nothing.
        if (e.lastTab != e.newTab)
        {
            if (e.newTab == ProfilePanelArenaTabType.History)
            {
                HistoryEnabled();
            }
            else
            {
                HistoryDisabled();
            }
        }
    }

    void HistoryEnabled()
    {
        SetupHistoryGroups();
        // The request runs only while nothing is cached. The immediate SetupHistoryArenas call
        // below then only sets the scope and the loading groups, and the callback repeats it once
        // data arrives.
        if (historyArenas == null)
            SingletonBase<ZenririoNetworkManager>.Instance.apiArena.GetArenaHistory((arenas, success) =>
            {
                historyArenas = new List<HistoryArenaData>();
                // On failure, the list still becomes empty rather than null, so the no-arenas
                // group shows and nothing is fetched again until the cache is cleared.
                if (success)
                {
                    foreach (StateArena arena in arenas)
                    {
                        // Only arenas whose state is Closed are kept.
                        if (arena.GetArenaState() == StateArenaState.Closed)
                            historyArenas.Add(new HistoryArenaData(arena));
                    }
                }

                SetupHistoryArenas();
            });
        SetupHistoryArenas();
    }

    void SetupHistoryGroups()
    {
        // Exactly one of the three groups is active: loading when the list is null, loaded when it
        // has entries, and no-arenas when it is empty.
        foreach (GameObject g in historyLoadingGroup)
            g.SetActive(historyArenas == null);

        foreach (GameObject g in historyLoadedGroup)
            g.SetActive(historyArenas != null && historyArenas.Count > 0);

        foreach (GameObject g in historyNoArenasGroup)
            g.SetActive(historyArenas != null && historyArenas.Count == 0);
    }

    void SetupHistoryArenas()
    {
        SetupRankScopes(currentRankScope);
        if (historyArenas != null && historyArenas.Count > 0)
        {
            // Restores the arena last opened for replay by matching its id, or falls back to the
            // first entry. Clearing it afterwards means later visits start at the first entry.
            if (lastSeenData != null)
            {
                currentHistoryArena = historyArenas.FirstOrDefault(h=>h.arena.id == lastSeenData.arena.id);
                if (currentHistoryArena == null)
                    currentHistoryArena = historyArenas.FirstOrDefault(); ;
                lastSeenData = null;
            }
            else
                currentHistoryArena = historyArenas.FirstOrDefault();

            SwitchToHistoryArena(currentHistoryArena);           
        }
        else
        {
            SetupHistoryGroups();
        }
    }

    void SwitchToHistoryArena(HistoryArenaData newArena)
    {
        SetupHistoryGroups();
        currentHistoryArena = newArena;
        infoImagesWidget.Init();
        historyInfoImageInstantiator.StartInstantiation(currentHistoryArena.arena.level.name);

        if (historyRankedListWidget != null)
        {
           historyRankedListWidget.SoftResetList();
        }

        // Matches by reference, which works because the argument always comes from historyArenas
        // itself.
        int currentIndex = historyArenas.FindIndex(c => c == currentHistoryArena);

        // For example, with three entries and index 0, next is null and previous is entry 1, so
        // only the left arrow is shown.
        if (currentIndex > 0)
        {
            nextHistoryArena = historyArenas[currentIndex - 1];
        }
        else
        {
            nextHistoryArena = null;
        }


        if ((currentIndex + 1) != historyArenas.Count)
        {
            previousHistoryArena = historyArenas[currentIndex + 1];
        }
        else
        {
            previousHistoryArena = null;
        }

        SetUpHistoryArrows();

        // The fetched rankings are stored on the arena's data object, so moving back to an arena
        // reuses them. A failed request leaves the texts unchanged, and the arena is fetched again
        // on its next visit.
        if (currentHistoryArena.rankings == null)
        {
            SingletonBase<ZenririoNetworkManager>.Instance.apiArenaLeaderboard.GetRanking((rankings, success) =>
            {

                if (success)
                {
                    currentHistoryArena.rankings = rankings;
                    OnHistoryRankingsChange();
                }
            }, 
            currentHistoryArena.arena,
            false, RankScope.Global);
        }
        else
        {
            OnHistoryRankingsChange();
        }


    }

    void OnHistoryRankingsChange()
    {
        // Nothing is filled in when there is no ranked list widget.
        if (historyRankedListWidget != null)
        {
            historyRankedListWidget.SetRanksByArenaRankLists(currentHistoryArena.rankings);
            historyArenaNumberText.text = "THE SPACE ARENA " + currentHistoryArena.arena.sequence;

            LevelDataEntry levelEntry = Data.GetLevelDataEntry(currentHistoryArena.arena.level.name);

            historyLevelNameText.text = levelEntry.displayName;

            StateArenaPlay globalPlay = currentHistoryArena.rankings.GetPlayRankForScope(RankScope.Global);
            StateArenaPlay countryPlay = currentHistoryArena.rankings.GetPlayRankForScope(RankScope.Country);
            StateArenaPlay friendPlay = currentHistoryArena.rankings.GetPlayRankForScope(RankScope.Friends);

            // A missing global play is shown as "DNF" for points and "#" for all three global
            // position texts; a missing country or friends play shows "#".
            if (globalPlay != null)
            {
                historyPointsText.text = "+" + globalPlay.points + " Arena points";
            }
            else
            {
                historyPointsText.text = "DNF";
            }

            if (globalPlay != null)
            {
                historyPositionText1.text = globalPlay.rank.ToString();
                historyPositionText2.text = globalPlay.rank.ToString();
                historyPositionText3.text = globalPlay.rank.ToString();
            }
            else
            {
                historyPositionText1.text = "#";
                historyPositionText2.text = "#";
                historyPositionText3.text = "#";
            }

            if (countryPlay != null)
            {
                historyCountryPositionText.text = countryPlay.rank.ToString();
            }
            else
            {
                historyCountryPositionText.text = "#";
            }

            if (friendPlay != null)
            {
                historyFriendPositionText.text = friendPlay.rank.ToString();
            }
            else
            {
                historyFriendPositionText.text = "#";
            }

            



            StateBoxType boxType = currentHistoryArena.rankings.boxType;
            historyBoxTier.text = ArenaMainPanel.GetLootboxName(boxType);
            // Tiers 1 and 2 use the arena skin, tier 3 epic, and tiers 4 and 5 red; any other box
            // type keeps the previous skin.
            switch (boxType)
            {
                case StateBoxType.ArenaTier1:
                    historyBox.SetSkin("arena");
                    break;
                case StateBoxType.ArenaTier2:
                    historyBox.SetSkin("arena");
                    break;
                case StateBoxType.ArenaTier3:
                    historyBox.SetSkin("epic");
                    break;
                case StateBoxType.ArenaTier4:
                    historyBox.SetSkin("red");
                    break;
                case StateBoxType.ArenaTier5:
                    historyBox.SetSkin("red");
                    break;
            }
          
        }
    }

    public void OnHistoryWatch()
    {
        // Remembered so that reopening history after the replay returns to this arena.
        lastSeenData = currentHistoryArena;
        LevelDataEntry levelData = Data.GetLevelDataEntry(currentHistoryArena.arena.level.name);
        SingletonBase<LoadManager>.Instance.LoadSpecificLevel(levelData.worldNumber, levelData.worldIndex, PlayMode.ArenaReplay,
            startEmptyRoute: true, showTransitionScreen: true, levelPlayMode: LevelPlayMode.Undefined, 
            inReplayScope: currentRankScope, inArena: currentHistoryArena.arena);
    }

    void SetUpHistoryArrows()
    {
        // Each arrow is visible only when there is an arena in its direction.
        if (nextHistoryArena != null)
        {
            historyRightArrow.SetActive(true);
        }
        else
        {
            historyRightArrow.SetActive(false);
        }

        if (previousHistoryArena != null)
        {
            historyLeftArrow.SetActive(true);
        }
        else
        {
            historyLeftArrow.SetActive(false);
        }
    }

    public void OnHistoryLeftArrow()
    {
        if(previousHistoryArena != null)
        {
            SwitchToHistoryArena(previousHistoryArena);
        }
    }

    public void OnHistoryRightArrow()
    {
        if (nextHistoryArena != null)
        {
            SwitchToHistoryArena(nextHistoryArena);
        }
    }
    #endregion

    #region COMMON

    [EnumAction(typeof(RankScope))]
    public void GoToRankScope(int argument)
    {
        // Takes an int so it can be called from UI events through the EnumAction attribute; the
        // number is cast straight to RankScope.
        RankScope argScope = (RankScope)argument;
        SetupRankScopes(argScope);
    }

    public void SetupRankScopes(RankScope newScope)
    {
        currentRankScope = newScope;
        if (historyRankedListWidget != null)
        {
            historyRankedListWidget.SetScope(newScope);
            // The first callback drops the cached arena list and reruns HistoryEnabled, which
            // shows loading and fetches again; the second resets the ranked list.
            historyRankedListWidget.SetFacebookCallback(() =>
            {
                historyArenas = null;
                HistoryEnabled();
            }, 
            () => {
                historyRankedListWidget.ResetList();
            });
        }

        // All six objects are switched off first so that only the selected scope's pair ends up
        // active.
        historyGlobalPositions.SetActive(false);
        historyFriendPositions.SetActive(false);
        historyCountryPositions.SetActive(false);

        historyGlobalButton.SetActive(false);
        historyFriendsButton.SetActive(false);
        historyCountryButton.SetActive(false);

        switch (newScope)
        {
            case RankScope.Global:
                historyGlobalPositions.SetActive(true);
                historyGlobalButton.SetActive(true);
                break;
            case RankScope.Friends:
                historyFriendPositions.SetActive(true);
                historyFriendsButton.SetActive(true);
                break;
            case RankScope.Country:
                historyCountryPositions.SetActive(true);
                historyCountryButton.SetActive(true);
                break;
            // An unrecognised scope falls back to the Global display, although currentRankScope
            // keeps the value that was passed in.
            default:
                historyGlobalPositions.SetActive(true);
                historyGlobalButton.SetActive(true);
                break;
        }
    }

    void HistoryDisabled()
    {
        // Leaving the tab only hides the arrows; the cached arenas and the current selection are
        // kept.
        historyRightArrow.SetActive(false);
        historyLeftArrow.SetActive(false);
    }

    #endregion

    
}
