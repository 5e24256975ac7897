/*
 * Holds leaderboard results for each scope and reads ranks from them. StateUserRankLists keeps
 * global, country and friends lists of StateUserRank, and its lookups return null when the chosen
 * list is null or holds no match. StateUserRank is filled field by field from a LeaderboardUser.
 */
using System.Collections.Generic;
using System.Linq;
using ApiStructures;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StateUserRankLists {
    public List<StateUserRank> global = null;
    public List<StateUserRank> country = null;
    public List<StateUserRank> friends = null;

    public ApiLeaderboardScoreType scoreType = ApiLeaderboardScoreType.Best;

    /// <summary>
    /// Returns the first entry of the scope's list, so the list's order decides which rank counts
    /// as best. An empty list gives null, and any scope other than the three named falls back to
    /// global.
    /// </summary>
    public StateUserRank GetBestRankForScope(RankScope scope) {
        switch (scope) {
            case RankScope.Global:
                if(global == null) return null;
                return global.FirstOrDefault();
            
            case RankScope.Country:
                if(country == null) return null;
                return country.FirstOrDefault();
            
            case RankScope.Friends:
                if(friends == null) return null;
                return friends.FirstOrDefault();
        }
        
        if(global == null) return null;
        return global.FirstOrDefault();
    }
    
    /// <summary>
    /// Looks up the current user by id in the chosen list, or in global for a scope not named here.
    /// AppStateManager.Instance.GetUser() is called for each entry checked, and null comes back
    /// when the user is not in the list.
    /// </summary>
    public StateUserRank GetPlayRankForScope(RankScope scope) {
        List<StateUserRank> ranks;
        switch (scope) {
            case RankScope.Global:
                if(global == null) return null;
                ranks = global;
                break;
            
            case RankScope.Country:
                if(country == null) return null;
                ranks = country;
                break;
            
            case RankScope.Friends:
                if(friends == null) return null;
                ranks = friends;
                break;
            
            default:
                if(global == null) return null;
                ranks = global;
                break;
        }
        
        var myRank = ranks.FirstOrDefault(r => r.id == AppStateManager.Instance.GetUser().id);
        if (myRank != null) return myRank;
        return null;
    }
}

[System.Serializable]
public class StateUserRank : StateUser {
    public int rank;
    public int arenaPoints;
    public int levelPoints;
    public int bestPoints;

    public StateUserRank() {
        
    }

    /// <summary>
    /// Copies the snake_case LeaderboardUser fields onto the inherited StateUser fields and onto
    /// the rank and point fields. Metadata is filled through its own Fill call rather than
    /// replaced.
    /// </summary>
    public void FillFromLeaderboard(LeaderboardUser u) {
        id = u.id;
        name = u.name;
        
        appleId = u.apple_id;
        fbId = u.fb_id;
        googleId = u.google_id;
        
        country = u.country_code;
        countryName = u.country_name;
        lastIp = u.last_ip;
        
        firstName = u.first_name;
        lastName = u.last_name;
        email = u.email;
        
        timeZone = u.time_zone;
        
        xpPoints = u.xp_points;
        xpLevel = u.xp_level;

        metadata.Fill(u.metadata);

        rank = u.rank;
        arenaPoints = u.arena_points;
        levelPoints = u.level_points;
        bestPoints = u.best_points;
    }
}
