/*
 * Shows the player's global rank and points for the leaderboard type chosen in type. On enable it
 * registers for ranking updates and draws the current temporary state at once. OnRankingsUpdate
 * picks the arena, level or best lists, takes the global entry, and writes its rank and the
 * matching points field. When the lists or the entry are missing it writes placeholder text
 * instead.
 */
using TMPro;
using UnityEngine;

public class UserRanksRankAndPoints : MonoBehaviour
{
    public TextMeshProUGUI rank;
    public TextMeshProUGUI points;

    public ApiLeaderboardScoreType type = ApiLeaderboardScoreType.Best;

	void OnEnable()
	{
		StateTemporary temp = AppStateManager.Instance.GetStateTemporary();
        // Registering before the first draw means any update that arrives later is also shown.
        AppStateManager.Instance.GetStateTemporary().AddUserRankingsUpdateListener( OnRankingsUpdate );
        // The stored ranks are drawn right away, so the texts do not wait for the next update.
        OnRankingsUpdate( temp.arenaRanks, temp.levelRanks, temp.bestRanks );
	}

	void OnDisable()
	{
        AppStateManager.Instance.GetStateTemporary().RemoveUserRankingsUpdateListener( OnRankingsUpdate );
	}

    void OnRankingsUpdate(StateUserRankLists arenaRanks, StateUserRankLists levelRanks, StateUserRankLists bestRanks) {

        StateUserRankLists rankLists = null;
        // Any type other than Arena or Level falls back to the best lists.
        switch (type) {
            case ApiLeaderboardScoreType.Arena: 
                rankLists = arenaRanks;
                break;
            case ApiLeaderboardScoreType.Level:
                rankLists = levelRanks;
                break;
            case ApiLeaderboardScoreType.Best:
                rankLists = bestRanks;
                break;
            default:
                rankLists = bestRanks;
                break;
        }

        if (rankLists != null){
            // Only the global scope is shown; a missing global entry gives the same placeholders
            // as missing lists.
            StateUserRank rankList = rankLists.GetPlayRankForScope(RankScope.Global);
            if ( rankList != null ) {
                int pointsValue = 0;
                // Points follow the same type choice as the lists, so type Level shows levelPoints
                // from levelRanks.
                switch (type) {
                    case ApiLeaderboardScoreType.Arena: 
                        pointsValue = rankList.arenaPoints;
                        break;
                    case ApiLeaderboardScoreType.Level:
                        pointsValue = rankList.levelPoints;
                        break;
                    case ApiLeaderboardScoreType.Best:
                        pointsValue = rankList.bestPoints;
                        break;
                    default:
                        pointsValue = rankList.bestPoints;
                        break;
                }
                points.text = pointsValue.ToString();
                rank.text = rankList.rank.ToString();
            } else {
                // Example: type Arena with arenaRanks null shows "-" for points and "#" for rank.
                points.text = "-";
                rank.text = "#";
            }
        } else {
            points.text = "-";
            rank.text = "#";
        }
    }
}
