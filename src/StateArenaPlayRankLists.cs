/*
 * Holds three leaderboard lists of arena plays and picks out the current user's entry from the
 * list for a requested scope.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class StateArenaPlayRankLists
{
	public StateBoxType boxType;
	public List<StateArenaPlay> global;
	public List<StateArenaPlay> country;
	public List<StateArenaPlay> friends;

    public StateArenaPlay GetPlayRankForScope(RankScope scope)
    {
        List<StateArenaPlay> users;

        // Any scope other than the three named ones falls back to the global list, and a null list
        // for the chosen scope gives null.
        switch(scope)
        {
            case RankScope.Global:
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

        // Matches by id against the user AppStateManager currently reports, so the result is null
        // when that user is not in the list.
        var ownRank = users.FirstOrDefault(r => r.user.id == SingletonBase<AppStateManager>.Instance.GetUser().id);

        if (ownRank != null)
            return ownRank;

        return null;

    }
}
