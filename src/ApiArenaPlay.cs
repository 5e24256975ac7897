/*
 * Sends and fetches a player's play record for one arena at "arenas/{id}/arena-play". POST sends
 * the play count and retries. PUT sends the replay, time and metadata, or an empty body. GET sends
 * nothing. All three go through one coroutine that builds the request and waits for it, then
 * parses the reply as a single ArenaPlay into a new StateArenaPlay. A failed server check or a
 * failed request gives the callback null and false.
 */
using ApiStructures;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ApiArenaPlay : ApiBase
{
	public ApiArenaPlay()
	{
		this.urlSuffix = "arenas/{0}/arena-play";
	}

	/// <summary>
	/// Only play_count and retries are copied from the converted play, so no other field of the
	/// play is sent with POST.
	/// </summary>
	private string GetJsonPost(StateArenaPlay arenaPlay)
	{
		ArenaPlayPostRequest post;
		post = new ArenaPlayPostRequest();
		ArenaPlay newArenaPlay = arenaPlay.GetApiArenaPlay();
		post.arena_play.play_count = newArenaPlay.play_count;
		post.arena_play.retries = newArenaPlay.retries;

		return JsonUtility.ToJson(post);
	}

	private string GetJsonPut(StateArenaPlay arenaPlay, bool useEmpty)
	{
		// With useEmpty the body is a serialized ArenaPlayEmptyPutRequest and arenaPlay is not
		// read.
		if (useEmpty)
		{
			Debug.Log("here");
			return JsonUtility.ToJson(new ArenaPlayEmptyPutRequest());
		}

		ArenaPlayPutRequest put;
		put = new ArenaPlayPutRequest();
		ArenaPlay newArenaPlay = arenaPlay.GetApiArenaPlay();
		put.arena_play.replay = newArenaPlay.replay;
		put.arena_play.time = newArenaPlay.time;
		put.arena_play.metadata = newArenaPlay.metadata;

		return JsonUtility.ToJson(put);

	}

	private UnityWebRequest GetRequestObject(ApiCallType callType, StateArena arena, StateArenaPlay arenaPlay, bool useEmpty = false )
	{
		UnityWebRequest uwr;
		switch (callType)
		{
		case ApiCallType.GET:
			uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, arena.id), this.versioned));
			break;
		case ApiCallType.POST:
			// The request is created with an empty form body and then given a raw JSON upload
			// handler, so the body sent is the JSON from GetJsonPost; the Content-Type header is
			// set to match.
			uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, arena.id), this.versioned), string.Empty);
			uwr.uploadHandler = GenerateUploadHandlerPost(GetJsonPost(arenaPlay));
			uwr.SetRequestHeader("Content-Type", "application/json");
			break;
		case ApiCallType.PUT:
			// PUT takes the JSON string directly as its body.
			uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, arena.id), this.versioned), GetJsonPut(arenaPlay, useEmpty));
			uwr.SetRequestHeader("Content-Type", "application/json");
			break;
		// Any other call type falls back to a GET on the same URL.
		default:
			uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, arena.id), this.versioned));
			break;
		}

		this.AddApiTokenHeader(uwr);

		return uwr;
	}

	private StateArenaPlay HandleRequestResponse(UnityWebRequest uwr)
	{
		var arenaPlay = new StateArenaPlay();
		Debug.Log(uwr.downloadHandler.text);
		ArenaPlay ap = JsonUtility.FromJson<ArenaPlay>(uwr.downloadHandler.text);
		arenaPlay.Fill(ap);

		return arenaPlay;
	}

	public void PostArenaPlay(Action<StateArenaPlay, bool> response, StateArena arena, StateArenaPlay arenaPlay)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
			HandleServerStatus(CSendRequest(ApiCallType.POST, response, arena, arenaPlay, false), () => response.Invoke(null, false)));
	}

	public void PutArenaPlay(Action<StateArenaPlay, bool> response, StateArena arena, StateArenaPlay arenaPlay, bool useEmpty)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
			HandleServerStatus(CSendRequest(ApiCallType.PUT, response, arena, arenaPlay, useEmpty), () => response.Invoke(null, false)));
	}

	/// <summary>
	/// arenaPlay is passed through, but the GET request does not use it; the server reply alone
	/// fills the result.
	/// </summary>
	public void GetArenaPlay(Action<StateArenaPlay, bool> response, StateArena arena, StateArenaPlay arenaPlay)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
			HandleServerStatus(CSendRequest(ApiCallType.GET, response, arena, arenaPlay, false), () => response.Invoke(null, false)));
	}

	private IEnumerator CSendRequest(ApiCallType callType, Action<StateArenaPlay, bool> response, StateArena arena, StateArenaPlay arenaPlay,
		bool useEmpty = false)
	{
		UnityWebRequest uwr = GetRequestObject(callType, arena, arenaPlay, useEmpty);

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
