/*
 * Shared base for the API clients. It holds each client's URL suffix, adds the token header and
 * timeout, and builds JSON upload handlers. It also gates every request behind a server check.
 * Failed checks are counted in static fields shared by all clients, and after enough failures in a
 * row the app is routed to a failure panel once.
 */
using ApiStructures;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;

public class ApiBase
{
	protected string urlSuffix = string.Empty;
	protected bool versioned = true;
	private static int failAmount = 0;
	private static int maxFailInRow = 4;
	private static bool failureCalled = false;
	private static List<string> nofailureon = new List<string>() { "WIN_PANEL", "REPLAY_PANEL", "PAUSE_PANEL", "DEATH_PANEL", "DEATH_PANEL_ALTERNATE", "PLAY_PANEL",
		                                                "INTRO_PANEL", "EMPTY_ROUTE", "ARENA_INTRO_PANEL", "ARENA_PAUSE_PANEL", "ARENA_PLAY_PANEL", "ARENA_REPLAY_PANEL"  };

	/// <summary>
	/// The wrapped request runs only if the check reports online, which also clears the failure
	/// count; otherwise method never runs and onFailure is called instead.
	/// </summary>
	protected IEnumerator HandleServerStatus(IEnumerator method, Action onFailure)
	{
		yield return SingletonBase<ZenririoNetworkManager>.Instance.apiStatus.CheckServer();
		if (ZenririoNetwork.isOnline)
		{
			FailureReset();
			yield return method;
		}
		else
		{
			Debug.LogError("Server didn't respond to check");
			failAmount++;
			CheckFails();
			if (onFailure != null)
			{
				onFailure();
			}

		}
	}

	private void CheckFails()
	{
		// Example: with maxFailInRow 4 the fourth consecutive failed check routes to
		// FAILURE_PANEL, and failureCalled then blocks repeats until FailureReset. On a route
		// listed in nofailureon no panel is shown and the count keeps growing.
		if (failAmount >= maxFailInRow && !failureCalled)
		{
			if (SingletonBase<Router>.Instance.GetCurrentRouteCall() == null || !nofailureon.Contains(SingletonBase<Router>.Instance.GetCurrentRouteCall().routeId))
			{
				failureCalled = true;

				var lpl = SingletonBase<AppStateManager>.Instance.GetLevelPlayList();
				if (lpl != null)
				{
					lpl.lastFailedUnlock = null;
				}

				SingletonBase<Router>.Instance.StartRoute("FAILURE_PANEL", new FailurePanelParams { fromRoute = "MAIN_MENU_LOADER" });
			}
		}
	}

	public static void FailureReset()
	{
		failAmount = 0;
		failureCalled = false;
	}

	/// <summary>
	/// Only logs; failed requests do not add to failAmount.
	/// </summary>
	protected void HandleFail()
	{
		Debug.LogError(ZenririoNetwork.lastErrorMessage);
	}

	protected UploadHandlerRaw GenerateUploadHandlerPost(string data)
	{
		UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
		uploadHandler.contentType = "application/json";

		return uploadHandler;
	}

	protected void AddApiTokenHeader(UnityWebRequest uwr)
	{
		uwr.SetRequestHeader("X-Api-Token", SingletonBase<AppStateManager>.Instance.GetApiToken());
		// Timeout in seconds, applied to every request that passes through here.
		uwr.timeout = 10;
	}
}
