/*
 * Fetches one level's leaderboard over HTTP and turns it into three ranked lists: global, country
 * and friends. GetLeaderboard wraps the CSendRequest coroutine in HandleServerStatus and hands it
 * to SC, with a fallback that reports null and false. The coroutine picks a rank window and builds
 * the GET in GetRequestObject. After the request completes, it either maps the JSON through
 * HandleRequestResponse and reports true, or calls HandleFail and reports null and false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiLevelLeaderboard : ApiBase
{
    /// <summary>
    /// Rank window used when no replay is requested; with these defaults the query asks for ranks 1
    /// to 20.
    /// </summary>
    public int baseFrom = 1;
    public int baseTo = 20;

    /// <summary>
    /// Narrower window used only when replays are included, ranks 1 to 10 by default.
    /// </summary>
    public int replayFrom = 1;
    public int replayTo = 10;

    /// <summary>
    /// Appended to the query only when replays are requested; {0} receives the scope word chosen in
    /// GetRequestObject.
    /// </summary>
    public string inlcludeReplayFormat = "&include_replay={0}";

    // constructor
    public ApiLevelLeaderboard()
    {
        // Placeholders are, in order, the level id, the from rank, the to rank and the optional
        // replay fragment.
        urlSuffix = "levels/{0}/leaderboard?from={1}&to={2}{3}";
    }

    UnityWebRequest GetRequestObject(ApiCallType callType, StateLevel level, int from, int to, bool includeReplay = false, RankScope scope = RankScope.Global)
    {
        string scp = string.Empty;
        // The scope only reaches the URL when replays are requested. A scope value outside the
        // three cases leaves scp empty and yields a bare include_replay= parameter.
        if(includeReplay)
        {
            switch (scope)
            {
                case RankScope.Global:
                    scp = "global";
                    break;
                case RankScope.Country:
                    scp = "country";
                    break;
                case RankScope.Friends:
                    scp = "friends";
                    break;
            }
        }

        // Example: level id 7, replay on, Country scope and ranks 1 to 10 give the suffix
        // levels/7/leaderboard?from=1&to=10&include_replay=country, which is passed to
        // GenerateApiUrl.
        UnityWebRequest request = UnityWebRequest.Get(
            ZenririoNetwork.GenerateApiUrl(
                string.Format(urlSuffix, level.id, from, to, includeReplay?string.Format(inlcludeReplayFormat, scp):string.Empty),
                versioned
                )
            );

        AddApiTokenHeader(request);

        return request;
    }

    StateLevelPlayRankLists HandleRequestResponse(UnityWebRequest uwr, StateLevel level)
    {
        StateLevelPlayRankLists rtv = new StateLevelPlayRankLists();

        ApiStructures.LevelLeaderboardScoped leaderboard = JsonUtility.FromJson<ApiStructures.LevelLeaderboardScoped>(uwr.downloadHandler.text);
        // Each entry has the level's API form written onto it before FillWithUser copies it, so
        // every rank carries its level. All three scope lists are mapped the same way, whichever
        // scope was requested.
        rtv.global = leaderboard.global.leaderboard.Select((l) => { l.level = level.GetApiLevel();  StateLevelPlayRank rank = new StateLevelPlayRank(); rank.FillWithUser(l); return rank; }).ToList();
        rtv.country = leaderboard.country.leaderboard.Select((l) => { l.level = level.GetApiLevel();  StateLevelPlayRank rank = new StateLevelPlayRank(); rank.FillWithUser(l); return rank; }).ToList();
        rtv.friends = leaderboard.friends.leaderboard.Select((l) => { l.level = level.GetApiLevel(); StateLevelPlayRank rank = new StateLevelPlayRank(); rank.FillWithUser(l); return rank; }).ToList();
        return rtv;
    }

    public void GetLeaderboard(Action<StateLevelPlayRankLists, bool> response, StateLevel level, bool includeReplay = false, RankScope scope = RankScope.Global)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(response, level, includeReplay, scope), () => response(null, false))
            );
    }

    private System.Collections.IEnumerator CSendRequest(Action<StateLevelPlayRankLists, bool> response, StateLevel level, bool includeReplay = false, RankScope scope = RankScope.Global)
    {
        // includeReplay selects the replay window over the base window, so the same call can
        // return 10 or 20 ranks with the defaults.
        int from = includeReplay ? replayFrom : baseFrom;
        int to = includeReplay ? replayTo : baseTo;

        //initiate UnityWebRequest based on request properties
        UnityWebRequest uwr = GetRequestObject(ApiCallType.GET, level, from, to, includeReplay, scope);

        //send request
        yield return uwr.SendWebRequest();

        //check if request is error free and send to Action
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponse(uwr, level), true);
        }
        else
        {
            // HandleFail runs before the callback, so shared failure handling happens before the
            // caller sees null and false.
            HandleFail();
            response(null, false);
        }
    }
}
