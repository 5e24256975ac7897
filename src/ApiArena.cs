/*
 * Fetches arena data from the server: the list of arenas, a single arena by id, and the arena
 * history. Each public call wraps a coroutine in HandleServerStatus and hands it to the network
 * manager's SC, so the request runs only after the server check passes. The coroutine builds a GET
 * request with the API token and waits for it. It then parses the JSON body and reports the result
 * through the caller's callback with a success flag. On failure the callback gets null, an empty
 * list or a default value, depending on the call.
 */
using ApiStructures;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

public class ApiArena : ApiBase
{
	
	public ApiArena()
	{
		// The two placeholders take a separator and an id: ("/", 12) gives "arenas/12", ("/",
		// "history") gives "arenas/history", and two empty strings give plain "arenas".
		this.urlSuffix = "arenas{0}{1}";
	}

	private UnityWebRequest GetRequestObject(ApiCallType callType, bool singleArena = false, StateArena arena = null)
	{
		UnityWebRequest uwr;
		// arena must be non-null when singleArena is true, since its id goes into the path.
		if (singleArena)
			uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, "/", arena.id), this.versioned));
		else
			uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, string.Empty, string.Empty), this.versioned));

		this.AddApiTokenHeader(uwr);

		return uwr;
	}

	private UnityWebRequest GetRequestObjectHistory(ApiCallType callType)
	{
		UnityWebRequest uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, "/", "history"), this.versioned));

		this.AddApiTokenHeader(uwr);

		return uwr;
	}

	private List<StateArena> HandleRequestResponse(UnityWebRequest uwr)
	{
		Debug.Log(uwr.downloadHandler.text);
		var openArenas = new List<StateArena>();

		// The body is read as an ArenaResponse and each entry in its arenas list becomes a
		// StateArena in server order; the list created above is replaced by this result.
		openArenas = JsonUtility.FromJson<ArenaResponse>(uwr.downloadHandler.text).arenas.Select(a => {
			return StateArena.CreateFromArena(a);}).ToList();
		return openArenas;
	}

	private ArenaSingleResponse HandleRequestResponseSingle(UnityWebRequest uwr)
	{
		return JsonUtility.FromJson<ArenaSingleResponse>(uwr.downloadHandler.text);
	}


	/// <summary>
	/// On failure this call hands back an empty list rather than null, both when the server check
	/// fails and when the request itself fails, so callers can iterate the result directly.
	/// </summary>
	public void GetArenaHistory(Action<List<StateArena>, bool> response)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
		HandleServerStatus(CSendRequestHistory(ApiCallType.GET, response), () => response.Invoke(new List<StateArena>(), false)));
	}

	public void GetArenas(Action<List<StateArena>, bool> response)
	{
		// Unlike the history call, failure here delivers null, so callers must check the flag or
		// the list before using it.
		SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(this.CSendRequest(ApiCallType.GET, response), () => response.Invoke(null, false)));
	}
	public void GetArena(Action<ArenaSingleResponse, bool> response, StateArena arena)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(this.CSendRequestSingle(ApiCallType.GET, response, arena), () => response.Invoke(default(ArenaSingleResponse), false)));
	}

	private IEnumerator CSendRequest(ApiCallType callType, Action<List<StateArena>, bool> response)
	{
		UnityWebRequest uwr = GetRequestObject(callType);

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

	private IEnumerator CSendRequestSingle(ApiCallType callType, Action<ArenaSingleResponse, bool> response, StateArena arena)
	{
		UnityWebRequest uwr = GetRequestObject(callType, true, arena);

		yield return uwr.SendWebRequest();

		if (!ZenririoNetwork.IsFailedRequest(uwr))
		{
			response.Invoke(HandleRequestResponseSingle(uwr), true);
		}
		else
		{
			HandleFail();
			response.Invoke(default(ArenaSingleResponse), false);
		}
	}
	private IEnumerator CSendRequestHistory(ApiCallType callType, Action<List<StateArena>, bool> response)
	{
		UnityWebRequest uwr = GetRequestObjectHistory(callType);

		yield return uwr.SendWebRequest();

		if (!ZenririoNetwork.IsFailedRequest(uwr))
		{
			response.Invoke(HandleRequestResponse(uwr), true);
		}
		else
		{
			HandleFail();
			response.Invoke(new List<StateArena>(), false);
		}
	}
}
