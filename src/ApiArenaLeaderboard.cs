/*
 * Loads one arena's leaderboard and the ranking around the player, each split into global, country
 * and friends lists. GetLeaderboard asks for a fixed rank range, and GetRanking asks for counts
 * around the player and at the top. Both pick their numbers from the public fields, depending on
 * whether replays are included. Each coroutine builds a GET URL with the API token, waits for it
 * and feeds the body to one shared parser, so both endpoints are read with the same scoped layout.
 * A failed server check or a failed request gives the callback null and false.
 */
using ApiStructures;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

public class ApiArenaLeaderboard : ApiBase
{
	/// <summary>
	/// Rank window used without replays. With includeReplay the replayFrom and replayTo pair is
	/// used instead, so by default a replay request covers ranks 1 to 10 and a plain one covers
	/// ranks 1 to 20.
	/// </summary>
	public int baseFrom = 1;
	public int baseTo = 20;
	public int replayFrom = 1;
	public int replayTo = 10;
	public int baseAroundCount = 10;
	/// <summary>
	/// Left at zero by default, so a ranking request with replays asks for around_count=0 unless
	/// this is set.
	/// </summary>
	public int replayAroundCount;
	public int baseLeaderCount = 10;
	public int replayLeaderCount = 10;

	/// <summary>
	/// Appended to either URL only when replays are requested; its value is the scope name chosen
	/// from RankScope.
	/// </summary>
	public string inlcludeReplayFormat = "&include_replay={0}";
	public string rankingUrlSuffix = "arenas/{0}/arena-play/ranking?around_count={1}&leader_count={2}{3}";

	public ApiArenaLeaderboard()
	{
		this.urlSuffix = "arenas/{0}/leaderboard?from={1}&to={2}{3}";
	}

	private UnityWebRequest GetRequestObject(ApiCallType callType, StateArena arena, int from, int to, bool includeReplay = false, RankScope scope = RankScope.Global)
	{
		UnityWebRequest uwr;
		string rankingType = string.Empty;
		// The scope becomes a name only when replays are included; otherwise it is ignored and
		// nothing is appended. A scope outside the three cases leaves the name empty, giving
		// "&include_replay=".
		if (includeReplay)
			switch (scope)
			{
			case RankScope.Global:
				rankingType = "global";
				break;
			case RankScope.Country:
				rankingType = "country";
				break;
			case RankScope.Friends:
				rankingType = "friends";
				break;
			}

		// Example: arena id 7, from 1, to 10, replays on and Country scope give
		// "arenas/7/leaderboard?from=1&to=10&include_replay=country"; with replays off and the
		// base range the URL is "arenas/7/leaderboard?from=1&to=20".
		uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, arena.id, from, to, includeReplay ? string.Format(this.inlcludeReplayFormat, rankingType): string.Empty), this.versioned));

		this.AddApiTokenHeader(uwr);

		return uwr;
	}

	private UnityWebRequest GetRequestObjectRanking(ApiCallType callType, StateArena arena, int aroundCount, int leaderCount, bool includeReplay, RankScope scope)
	{
		UnityWebRequest uwr;
		string rankingType = string.Empty;
		if (includeReplay)
			switch (scope)
			{
			case RankScope.Global:
				rankingType = "global";
				break;
			case RankScope.Country:
				rankingType = "country";
				break;
			case RankScope.Friends:
				rankingType = "friends";
				break;
			}

		// Example: arena 7 without replays gives
		// "arenas/7/arena-play/ranking?around_count=10&leader_count=10"; with replays and Global
		// scope it gives around_count=0&leader_count=10&include_replay=global.
		uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.rankingUrlSuffix, arena.id, aroundCount, leaderCount, includeReplay ? string.Format(this.inlcludeReplayFormat, rankingType) : string.Empty), this.versioned));

		this.AddApiTokenHeader(uwr);

		return uwr;
	}

	private StateArenaPlayRankLists HandleRequestResponse(UnityWebRequest uwr)
	{
		var rankLists = new StateArenaPlayRankLists();

		// The ranking endpoint is parsed with this same type as well, so its reply must share this
		// scoped layout.
		ArenaLeaderboardScoped leaderboards = JsonUtility.FromJson<ArenaLeaderboardScoped>(uwr.downloadHandler.text);

		rankLists.global = new List<StateArenaPlay>();
		rankLists.country = new List<StateArenaPlay>();
		rankLists.friends = new List<StateArenaPlay>();

		// The box type comes from the response meta and is stored once for all three lists.
		rankLists.boxType = StateUserBox.GetTypeFromString(leaderboards.meta.box.type);

		// Each leaderboard entry becomes a new StateArenaPlay filled from that entry, in server
		// order, replacing the empty list set above; country and friends below follow the same
		// pattern.
		rankLists.global = leaderboards.global.leaderboard.Select(a => {
			StateArenaPlay arenaPlay = new StateArenaPlay();
			arenaPlay.FillWithUser(a);
			return arenaPlay;}).ToList();

		rankLists.country = leaderboards.country.leaderboard.Select(a => {
			StateArenaPlay arenaPlay = new StateArenaPlay();
			arenaPlay.FillWithUser(a);
			return arenaPlay;}).ToList();

		rankLists.friends = leaderboards.friends.leaderboard.Select(a => {
			StateArenaPlay arenaPlay = new StateArenaPlay();
			arenaPlay.FillWithUser(a);
			return arenaPlay;}).ToList();

		return rankLists;
	}

	public void GetLeaderboard(Action<StateArenaPlayRankLists, bool> response, StateArena arena, bool includeReplay = false, RankScope scope = RankScope.Global)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.GET, response, arena, includeReplay, scope), () => response.Invoke(null, false)));
	}

	public void GetRanking(Action<StateArenaPlayRankLists, bool> response, StateArena arena, bool includeReplay = false, RankScope scope = RankScope.Global)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestRanking(ApiCallType.GET, response, arena, includeReplay, scope), () => response.Invoke(null, false)));
	}

	private IEnumerator CSendRequest(ApiCallType callType, Action<StateArenaPlayRankLists, bool> response, StateArena arena, bool includeReplay, RankScope scope)
	{
		int from = includeReplay ? replayFrom : baseFrom;
		int to = includeReplay ? replayTo : baseTo;
		UnityWebRequest uwr = GetRequestObject(callType, arena, from, to, includeReplay, scope);

		yield return uwr.SendWebRequest();

		if (!ZenririoNetwork.IsFailedRequest(uwr))
		{
			response.Invoke(HandleRequestResponse(uwr), true);
		}
		else
		{
			HandleFail();
			response.Invoke(null, false);
		}
	}

	private IEnumerator CSendRequestRanking(ApiCallType callType, Action<StateArenaPlayRankLists, bool> response, StateArena arena, bool includeReplay, RankScope scope)
	{
		int aroundCount = includeReplay ? replayAroundCount : baseAroundCount;
		int leaderCount = includeReplay ? replayLeaderCount : baseLeaderCount;
		UnityWebRequest uwr = GetRequestObjectRanking(callType, arena, aroundCount, leaderCount, includeReplay, scope);

		yield return uwr.SendWebRequest();

		if (!ZenririoNetwork.IsFailedRequest(uwr))
		{
			response.Invoke(HandleRequestResponse(uwr), true);
		}
		else
		{
			HandleFail();
			response.Invoke(null, false);
		}
	}
}
