/*
 * Fetches the ranking for one level play, asking for a set number of entries around it and at the
 * top, and splits the result into global, country and friends lists. GetLevelLeaderboard wraps
 * CSendRequest in HandleServerStatus with a fallback that reports null and false. The coroutine
 * builds the GET from the aroundCount and leaderCount fields. On success it maps the JSON through
 * HandleRequestResponse using the play's level; otherwise it calls HandleFail and reports null and
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiLevelPlayLeaderboard : ApiBase
{
    /// <summary>
    /// Both counts are sent as query parameters. CSendRequest passes these fields, so the defaults
    /// of 5 and 10 in GetRequestObject are not used on this path.
    /// </summary>
    public int aroundCount = 10;
    public int leaderCount = 10;

    // constructor
    public ApiLevelPlayLeaderboard()
    {
        // Placeholders are, in order, the play id, the around count, the leader count and the
        // optional replay fragment.
        urlSuffix = "level-plays/{0}/ranking?around_count={1}&leader_count={2}{3}";
    }

    UnityWebRequest GetRequestObject(ApiCallType callType, StateLevelPlay level, int aroundCount=5, int leaderCount=10, bool includeReplay = false)
    {
        // Example: play id 42 with replay on gives
        // level-plays/42/ranking?around_count=10&leader_count=10&include_replay=true. Unlike the
        // level leaderboard, no scope word is sent.
        UnityWebRequest request = UnityWebRequest.Get(
            ZenririoNetwork.GenerateApiUrl(
                string.Format(urlSuffix, level.id, aroundCount, leaderCount, includeReplay?"&include_replay=true":string.Empty),
                versioned
                )
            );

        AddApiTokenHeader(request);

        return request;
    }

    /// <summary>
    /// Takes the play's level rather than the play itself, so each rank is stamped with that
    /// level's API form before FillWithUser copies it.
    /// </summary>
    StateLevelPlayRankLists HandleRequestResponse(UnityWebRequest uwr, StateLevel level)
    {
        ApiStructures.LevelLeaderboardScoped leaderboard = JsonUtility.FromJson<ApiStructures.LevelLeaderboardScoped>(uwr.downloadHandler.text);
        StateLevelPlayRankLists result = new StateLevelPlayRankLists()
        {
            global = leaderboard.global.leaderboard.Select((l) => { l.level = level.GetApiLevel(); StateLevelPlayRank rank = new StateLevelPlayRank(); rank.FillWithUser(l); return rank; }).ToList(),
            country = leaderboard.country.leaderboard.Select((l) => { l.level = level.GetApiLevel(); StateLevelPlayRank rank = new StateLevelPlayRank(); rank.FillWithUser(l); return rank; }).ToList(),
            friends = leaderboard.friends.leaderboard.Select((l) => { l.level = level.GetApiLevel(); StateLevelPlayRank rank = new StateLevelPlayRank(); rank.FillWithUser(l); return rank; }).ToList()
        };
        return result;
    }

    public void GetLevelLeaderboard(Action<StateLevelPlayRankLists, bool> response, StateLevelPlay level, bool includeReplay=false)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(response, level, includeReplay), () => response(null, false))
            );
    }

    private System.Collections.IEnumerator CSendRequest(Action<StateLevelPlayRankLists, bool> response, StateLevelPlay level, bool includeReplay)
    {
        //initiate UnityWebRequest based on request properties
        UnityWebRequest uwr = GetRequestObject(ApiCallType.GET, level, aroundCount, leaderCount, includeReplay);

        //send request
        yield return uwr.SendWebRequest();

        //check if request is error free and send to Action
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // level.level supplies the StateLevel the play belongs to, which HandleRequestResponse
            // writes onto every rank.
            response(HandleRequestResponse(uwr, level.level), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }
}
