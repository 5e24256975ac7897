/*
 * Finds the current user's own entry in one of three leaderboard lists. GetPlayRankForScope picks
 * the list for the scope, with global for any other scope, and matches entries by user id against
 * the user AppStateManager holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A level's leaderboard split into global, country and friends lists. Kept in the temp state.
/// </summary>
[Serializable]
public class StateLevelPlayRankLists
{
	public List<StateLevelPlayRank> global;
	public List<StateLevelPlayRank> country;
	public List<StateLevelPlayRank> friends;

    public StateLevelPlayRank GetPlayRankForScope(RankScope scope)
    {
        List<StateLevelPlayRank> users;

        switch(scope)
        {
            case RankScope.Global:
                // A list that was never set gives null instead of being searched.
                if (global == null) return null;
                users = global;
                break;
            case RankScope.Country:
                if (country == null) return null;
                users = country;
                break;
            case RankScope.Friends:
                if (friends == null) return null;
                users = friends;
                break;
            default:
                if (global == null) return null;
                users = global;
                break;

        }

        // Only user ids are compared, so every entry must have its user set for this lookup.
        var ownRank = users.FirstOrDefault(r => r.user.id == SingletonBase<AppStateManager>.Instance.GetUser().id);

        // Null as well when the user has no entry in the chosen list.
        if (ownRank != null)
            return ownRank;

        return null;

    }
}
