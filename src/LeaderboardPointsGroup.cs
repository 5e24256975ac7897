/*
 * Shows a leaderboard for pointGroupType. Each time the object is enabled it clears the list and
 * requests rankings. On success it fills the list and the best player's skin, name and country for
 * the current scope. Choosing a scope stores it, updates the list from the cached rankings and
 * leaves only the matching scope button active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPointsGroup : MonoBehaviour {

    public RankedListWidget rankedListWidget;

    public SpineSkinController bestPlayerSkin;
    public TextMeshProUGUI bestPlayerName;
    public TextMeshProUGUI bestPlayerCountry;

    public GameObject globalButton;
    public GameObject friendsButton;
    public GameObject countryButton;

    /// <summary>
    /// Kept across enables, so a reload shows the last chosen scope.
    /// </summary>
    RankScope currentRankScope;

    public ApiLeaderboardScoreType pointGroupType;

    StateUserRankLists rankings;

    private void OnEnable()
    {
        SetupPointGroup();
    }

    private void SetupPointGroup() 
    {
        if (rankedListWidget != null) { 
            // The list stays empty while the request is pending, and stays empty if the request
            // fails.
            rankedListWidget.ResetList();
        }
        SingletonBase<ZenririoNetworkManager>.Instance.apiLeaderboard.GetRanking( (StateUserRankLists r, bool success) =>
        {
            if (success) {
                rankings = r;
                SetupRankings();
            }
        }, pointGroupType, false);
    }

    void SetupRankings() {
        if (rankedListWidget != null)
        {
            SetupRankScopes(currentRankScope);
        }
    }


    /// <summary>
    /// Takes an int so a UI event can pass the scope, which is cast here to RankScope.
    /// </summary>
    [EnumAction(typeof(RankScope))]
    public void GoToRankScope(int argument) 
    {
        RankScope scope = (RankScope)argument;
        SetupRankScopes(scope);
    }

    public void SetupRankScopes(RankScope newScope)
    {
        currentRankScope = newScope;
        if (rankedListWidget != null)
        {
            rankedListWidget.SetScope(newScope);
            // The first callback requests the rankings again and the second clears the list. Which
            // events call them is up to rankedListWidget.
            rankedListWidget.SetFacebookCallback(() =>
            {
                SetupPointGroup();
            },
            () => { rankedListWidget.ResetList(); });
        }

        // Until a request succeeds, rankings is null and only the scope and the buttons change.
        if (rankings != null && rankedListWidget != null)
        {
            rankedListWidget.SetRanksByUserRankLists(rankings);

            StateUserRank bestRank = rankings.GetBestRankForScope(currentRankScope);

            bestPlayerSkin.SetSkin(bestRank.metadata.skin.name);
            bestPlayerName.text = bestRank.name;
            bestPlayerCountry.text = bestRank.countryName;
        }

        // All three buttons are turned off and one is turned back on, so exactly one is visible.
        // Unknown scopes fall back to the global button.
        globalButton.SetActive(false);
        friendsButton.SetActive(false);
        countryButton.SetActive(false);

        switch (newScope)
        {
            case RankScope.Global:
                globalButton.SetActive(true);
                break;
            case RankScope.Friends:
                friendsButton.SetActive(true);
                break;
            case RankScope.Country:
                countryButton.SetActive(true);
                break;
            default:
                globalButton.SetActive(true);
                break;
        }
    }

}
