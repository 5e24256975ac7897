/*
 * Requests leaderboard data for one score type and returns it split into global, country and
 * friends lists. GetLeaderboard asks for a fixed rank window, and GetRanking asks for entries
 * around the user plus the top entries. Both share one coroutine and one request builder that
 * assembles "leaderboards/<score>/<kind>?<params>". The public fields set window sizes and path
 * segments and are read each time a request is built, so changes apply to the next request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiLeaderboard : ApiBase
{
    /// <summary>
    /// Rank window used by the Leaderboard kind; with the defaults it asks for ranks 1 to 20.
    /// </summary>
    public int baseFrom = 1;
    public int baseTo = 20;
    /// <summary>
    /// Counts used by the Ranking kind, for entries around the user and for leading entries.
    /// </summary>
    public int baseAroundCount = 10;
    public int baseLeaderCount = 10;

    public string rankingUrlSuffix = "leaderboards/{0}/arena-total/ranking?around_count={1}&leader_count={2}";

    public string rankings = "ranking";
    public string leaderboard = "leaderboard";

    public string leaderboardSuffix = "from={0}&to={1}";
    public string rankingSuffix = "around_count={0}&leader_count={1}";

    public string arena = "arena-total";
    public string level = "level-total";
    public string best = "best-total";

    public ApiLeaderboard() : base()
    {
        this.urlSuffix = "leaderboards/{0}/{1}?{2}";
    }

    UnityWebRequest GetRequestObject(ApiLeaderboardScoreType scoreType, ApiLeaderboardType rankType = ApiLeaderboardType.Ranking, bool onlyMe = false)
    {
        UnityWebRequest uwr;
        int finalAroundCount = baseAroundCount;
        int finalLeaderCount = baseLeaderCount;

        // onlyMe zeroes both counts, giving "around_count=0&leader_count=0"; it has no effect on
        // the Leaderboard kind, which uses baseFrom and baseTo.
        if (onlyMe)
        {
            finalLeaderCount = 0;
            finalAroundCount = 0;
        }

        string finalLeaderType;
        string finalParameters;

        switch (rankType)
        {
            case ApiLeaderboardType.Leaderboard:
                {
                    finalLeaderType = leaderboard;
                    finalParameters = string.Format(leaderboardSuffix, baseFrom, baseTo);

                    break;
                }

            case ApiLeaderboardType.Ranking:
                {
                    finalLeaderType = rankings;
                    finalParameters = string.Format(rankingSuffix, finalAroundCount, finalLeaderCount);

                    break;
                }

            default:
                {
                    finalLeaderType = rankings;
                    finalParameters = string.Format(rankingSuffix, finalAroundCount, finalLeaderCount);

                    break;
                }
        }

        string finalScoreType;

        // Unknown score types fall back to "best-total".
        switch (scoreType)
        {
            case ApiLeaderboardScoreType.Arena:
                {
                    finalScoreType = arena;

                    break;
                }

            case ApiLeaderboardScoreType.Level:
                {
                    finalScoreType = level;

                    break;
                }

            case ApiLeaderboardScoreType.Best:
                {
                    finalScoreType = best;

                    break;
                }

            default:
                {
                    finalScoreType = best;

                    break;
                }
        }

        // Example: Arena ranking with default counts gives
        // "leaderboards/arena-total/ranking?around_count=10&leader_count=10"; a Best leaderboard
        // gives "leaderboards/best-total/leaderboard?from=1&to=20".
        uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, finalScoreType, finalLeaderType, finalParameters), versioned));

        AddApiTokenHeader(uwr);

        return uwr;
    }

    StateUserRankLists HandleRequestResponse(UnityWebRequest uwr, ApiLeaderboardScoreType scoreType)
    {
        StateUserRankLists rankLists = new StateUserRankLists();

        var response = JsonUtility.FromJson<ApiStructures.LeaderboardScoped>(uwr.downloadHandler.text);

        // The requested score type is stamped onto the result so callers can tell which board it
        // holds.
        rankLists.scoreType = scoreType;

        rankLists.global = new List<StateUserRank>();
        rankLists.country = new List<StateUserRank>();
        rankLists.friends = new List<StateUserRank>();

        // Each of the three scopes is converted the same way, keeping the server's order.
        rankLists.global = response.global.leaderboard.Select(a =>
        {
            StateUserRank r = new StateUserRank();
            r.FillFromLeaderboard(a);

            return r;
        }).ToList();

        rankLists.country = response.country.leaderboard.Select(a =>
        {
            StateUserRank r = new StateUserRank();
            r.FillFromLeaderboard(a);

            return r;
        }).ToList();

        rankLists.friends = response.friends.leaderboard.Select(a =>
        {
            StateUserRank r = new StateUserRank();
            r.FillFromLeaderboard(a);

            return r;
        }).ToList();

        return rankLists;
    }

    public void GetLeaderboard(System.Action<StateUserRankLists, bool> response, ApiLeaderboardScoreType scoreType)
    {
        // Uses the Leaderboard kind; onlyMe keeps its default of false.
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(response, scoreType, ApiLeaderboardType.Leaderboard), delegate
        {
            response(null, false);
        }));
    }

    public void GetRanking(System.Action<StateUserRankLists, bool> response, ApiLeaderboardScoreType scoreType, bool onlyMe = false)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(response, scoreType, ApiLeaderboardType.Ranking, onlyMe), delegate
        {
            response(null, false);
        }));
    }

    /// <summary>
    /// The defaults mirror GetRequestObject, so omitted arguments request a full Ranking.
    /// </summary>
    IEnumerator CSendRequest(System.Action<StateUserRankLists, bool> response, ApiLeaderboardScoreType scoreType, ApiLeaderboardType rankType = ApiLeaderboardType.Ranking, bool onlyMe = false)
    {
        var uwr = GetRequestObject(scoreType, rankType, onlyMe);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponse(uwr, scoreType), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }
}
