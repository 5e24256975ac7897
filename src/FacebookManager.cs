/*
 * Wraps the SPFacebook plugin and links a Facebook session to the game's server user. Start
 * subscribes to the plugin's events before calling Init, so the init, auth and logout results come
 * back through the On* handlers. A login runs LoginFacebook, then OnFacebookAuthFinished, then
 * LoadFacebookUserData, which sends the Facebook id to the server. HandleUpdate then requests the
 * profile, opens USER_DETECTED_PANEL when another server user owns the id, or logs out.
 * ContinueWithRestoreOrKeep later restores or keeps that user as chosen by SetRestoreOrKeep, and
 * every path reports through the single facebookLoginCallback slot, which each new request
 * overwrites.
 */
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class FacebookManager : SingletonBase<FacebookManager>
{
	/// <summary>
	/// This is the in-memory half of the login state; IsFacebookLoggedIn also requires the
	/// persisted flag in Data.
	/// </summary>
	private bool facebookLoggedIn = false;

	private Action<bool> facebookLogoutCallback;

	/// <summary>
	/// Every login path, including the restore and keep flows, reports success or failure here, and
	/// a new request replaces any pending callback.
	/// </summary>
	private Action<bool> facebookLoginCallback;

	private Action<bool> friendsCallback;

	private string fakeFacebookId = "123123123";

	/// <summary>
	/// True selects RestoreUser in ContinueWithRestoreOrKeep and false selects KeepUser; it starts
	/// as true.
	/// </summary>
	private bool shouldRestore = true;

	private void Start()
	{
		SPFacebook.OnFocusChangedAction += OnFocusChanged;
		SPFacebook.OnInitCompleteAction += OnFacebookInit;
		SPFacebook.OnAuthCompleteAction += OnFacebookAuthFinished;
		SPFacebook.OnLogOut += OnFacebookLogout;
		Singleton<SPFacebook>.Instance.Init();
	}

	private void Update()
	{
	}

	private void FakeFacebookLogin(Action<bool> cb)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("facebook_login_started");
		SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("facebook_logged_in");
		facebookLoginCallback = cb;
		Data.SetFacebookState(true);
		SingletonBase<AppStateManager>.Instance.GetUser().UpdateFacebookId(fakeFacebookId, HandleUpdate);
	}

	private void OnFocusChanged(bool focus)
	{
		if (!focus)
		{
			// While focus is lost, game time is paused by registering a zero time scale for this
			// object; regaining focus removes that entry.
			SingletonBase<TimeManager>.Instance.SetMyTimeScale(base.gameObject, 0f, 1000);
		}
		else
		{
			SingletonBase<TimeManager>.Instance.DeleteMyTimeScaleValue(base.gameObject);
		}
	}

	public bool IsFacebookLoggedIn()
	{
		// Both flags must be true, so after OnFacebookInit clears them, a persisted true left from
		// an earlier session no longer counts.
		return Data.GetFacebookState() && facebookLoggedIn;
	}

	private void SetFacebookState(bool state)
	{
		facebookLoggedIn = state;
		Data.SetFacebookState(state);
	}

	private void OnFacebookInit()
	{
		SetFacebookState(false);
		if (!Singleton<SPFacebook>.Instance.IsLoggedIn)
		{
			return;
		}
		SetFacebookState(true);
		// A session found at init has no caller waiting, so this callback only logs when the load
		// finishes.
		facebookLoginCallback = delegate
		{
			Debug.Log("Loaded facebook friends and stuff");
		};
		LoadFacebookUserData();
	}

	public void LogoutFacebook(Action<bool> cb)
	{
		facebookLogoutCallback = cb;
		// With an SDK session, only the local flags are cleared and cb runs at once; otherwise
		// Logout is requested and the result arrives through OnFacebookLogout, which calls the
		// stored callback.
		if (Singleton<SPFacebook>.Instance.IsLoggedIn)
		{
			SetFacebookState(false);
			cb(obj: true);
		}
		else
		{
			Singleton<SPFacebook>.Instance.Logout();
		}
	}


	private void OnFacebookLogout()
	{
		SetFacebookState(false);
		facebookLogoutCallback(obj: true);
	}

	public void LoginFacebook(Action<bool> cb)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("facebook_login_started");
		facebookLoginCallback = cb;
		if (!Singleton<SPFacebook>.Instance.IsLoggedIn)
		{
			Singleton<SPFacebook>.Instance.Login();
		}
		else
		{
			LoadFacebookUserData();
		}
	}

	private void OnFacebookAuthFinished(FB_Result result)
	{
		// On success the flags are set and the id sync continues; on cancel or error the pending
		// login callback gets false.
		if (Singleton<SPFacebook>.Instance.IsLoggedIn)
		{
			facebookLoggedIn = true;
			Data.SetFacebookState(state: true);
			LoadFacebookUserData();
		}
		else
		{
			facebookLoggedIn = false;
			facebookLoginCallback(obj: false);
		}
	}

	private void LoadFacebookUserData()
	{
		// The handler unsubscribes itself when the profile request completes; that request is only
		// sent from HandleUpdate after the server accepts the id.
		SPFacebook.OnUserDataRequestCompleteAction += OnFacebookUserDataLoaded;
		SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("facebook_logged_in");
		SingletonBase<AppStateManager>.Instance.GetUser().UpdateFacebookId(Singleton<SPFacebook>.Instance.UserId, HandleUpdate);
	}

	public void SetRestoreOrKeep(bool restore)
	{
		shouldRestore = restore;
	}

	public void ContinueWithRestoreOrKeep(string routeId)
	{
		string fbId = string.Empty;
		fbId = Singleton<SPFacebook>.Instance.UserId;
		if (shouldRestore)
		{
			SingletonBase<ZenririoNetworkManager>.Instance.apiUserRestore.RestoreUser(delegate(StateUser u, bool s)
			{
				Debug.Log(JsonUtility.ToJson(u));
				if (s)
				{
					ApiAnalytic.AnalyticEventBasic restoreEvent = new ApiAnalytic.AnalyticEventBasic();
					restoreEvent.parameters.product_id = u.id.ToString();
					SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("facebook_restore", restoreEvent, true);
					StartCoroutine(RestoreUser(u));
				}
				else
				{
					// When the server refuses the restore, the route is left through StartRoute
					// and the caller gets false.
					StartRoute(routeId);
					facebookLoginCallback(obj: false);
				}
			}, fbId);
			return;
		}
		SingletonBase<ZenririoNetworkManager>.Instance.apiUserRestore.KeepUser(delegate(StateUser u, bool s)
		{
			if (s)
			{
				SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("facebook_keep");
				StartRoute(routeId);
				string email = string.Empty;
				if (Singleton<SPFacebook>.Instance.userInfo != null)
				{
					email = Singleton<SPFacebook>.Instance.userInfo.Email;
				}
				AdjustManager.TrackFacebook(fbId, email);
				facebookLoginCallback(obj: true);
			}
			else
			{
				StartRoute(routeId);
				facebookLoginCallback(obj: false);
			}
		}, fbId);
	}

	private void StartRoute(string routeId)
	{
		// A fade-out and GoBack(routeId) happen only when routeId is set and a current route
		// exists that is not USER_DETECTED_PANEL. For example, if USER_DETECTED_PANEL is the
		// current route, or either id is missing, the game fades in to MAIN_MENU instead.
		if (routeId != null && SingletonBase<Router>.Instance != null && SingletonBase<Router>.Instance.GetCurrentRouteCall() != null && SingletonBase<Router>.Instance.GetCurrentRouteCall().routeId != null && !(SingletonBase<Router>.Instance.GetCurrentRouteCall().routeId == "USER_DETECTED_PANEL"))
		{
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
			UITransitionCanvas.WaitForFadeInAutonomous(delegate
			{
				SingletonBase<Router>.Instance.GoBack(routeId);
			}, -1f, UITransitionCanvas.FadeType.FadeOut);
		}
		else
		{
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn));
			SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
		}
	}

	private void HandleUpdate(bool success, bool hasOther, StateUser user)
	{
		// On success the server took the id, so the profile load starts. With hasOther the id
		// belongs to another server user, so the choice panel opens modally and keeps the current
		// route for returning. Otherwise the session is logged out and the login reports false.
		if (success)
		{
			Singleton<SPFacebook>.Instance.LoadUserData();
		}
		else if (hasOther)
		{
			UserDetectedPanelParams userDetectedPanelParams = new UserDetectedPanelParams();
			userDetectedPanelParams.lastRouteCall = SingletonBase<Router>.Instance.GetCurrentRouteCall();
			userDetectedPanelParams.user = user;
			SingletonBase<Router>.Instance.StartRouteModal("USER_DETECTED_PANEL", userDetectedPanelParams);
		}
		else
		{
			LogoutFacebook(delegate
			{
				facebookLoginCallback(obj: false);
			});
		}
	}

	private System.Collections.IEnumerator RestoreUser(StateUser user)
	{
		// The panic button stays off for the whole restore and is turned back on at both exits.
		UITransitionCanvas.panicButtonEnabled = false;
		yield return UITransitionCanvas.WaitForFadeIn(null, -1f, UITransitionCanvas.FadeType.FadeIn);
		// The current device record is copied onto the server user, so replacing the local state
		// keeps this device.
		user.device = SingletonBase<AppStateManager>.Instance.GetUser().device;
		SingletonBase<AppStateManager>.Instance.Restore();
		SingletonBase<AppStateManager>.Instance.SetNewUser(user);
		SingletonBase<AppStateManager>.Instance.SaveAppState();
		SingletonBase<ZenririoNetworkManager>.Instance.RetrySync();
		// Waits for the preloader after RetrySync, bounded by the 10f timeout. Only hasFailed
		// leads to the failure panel, so a timeout without a failure continues as a success.
		yield return new WaitUntilWithTimeoutRealtime(() => PreloaderManager.canContinue, 10f);
		if (PreloaderManager.hasFailed)
		{
			InputManager.uiInputDisabled = false;
			SingletonBase<Router>.Instance.StartRoute("FAILURE_PANEL", new FailurePanelParams
			{
				fromRoute = "MAIN_MENU_LOADER"
			});
			UITransitionCanvas.panicButtonEnabled = true;
			yield break;
		}
		Debug.Log("before fadein");
		yield return UITransitionCanvas.WaitForFadeIn(null, -1f, UITransitionCanvas.FadeType.FadeIn);
		AdjustManager.Restore();
		Debug.Log("after fade in");
		bool emptyRouteFlag = false;
		// The EMPTY_ROUTE action sets the flag, and the coroutine waits for it, so MAIN_MENU
		// starts only after the empty route has run its action.
		EmptyRouteParam p = new EmptyRouteParam();
		p.action = delegate
		{
			emptyRouteFlag = true;
		};
		SingletonBase<Router>.Instance.StartRouteInstant("EMPTY_ROUTE", p);
		yield return new UnityEngine.WaitUntil(() => emptyRouteFlag);
		SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
		UITransitionCanvas.panicButtonEnabled = true;
		facebookLoginCallback(obj: true);
	}

	private void OnFacebookUserDataLoaded(FB_Result result)
	{
		SPFacebook.OnUserDataRequestCompleteAction -= OnFacebookUserDataLoaded;
		if (result.Error == null)
		{
			Debug.Log("Loaded in as facebook user data: " + Singleton<SPFacebook>.Instance.userInfo.FirstName + " " + Singleton<SPFacebook>.Instance.userInfo.LastName);
			if (facebookLoggedIn)
			{
				Debug.Log("Loading facebook friends - already logged in");
				// Up to 1000 friends are requested. The delegate ignores their result, so the
				// login still reports true when the friends step fails.
				LoadFacebookFriends(1000, delegate
				{
					facebookLoginCallback(obj: true);
				});
			}
			else
			{
				facebookLoginCallback(obj: true);
			}
		}
		else
		{
			Debug.LogError(result.Error);
			facebookLoginCallback(obj: false);
			Debug.Log("Unable to load facebook user data");
		}
	}

	public void LoadFacebookFriends(int amount, Action<bool> cb)
	{
		friendsCallback = cb;
		SPFacebook.OnFriendsDataRequestCompleteAction += OnFacebookFriendsDataLoaded;
		Singleton<SPFacebook>.Instance.LoadFrientdsInfo(amount);
	}

	private void OnFacebookFriendsDataLoaded(FB_Result res)
	{
		// Unsubscribing first keeps repeated loads from stacking handlers.
		SPFacebook.OnFriendsDataRequestCompleteAction -= OnFacebookFriendsDataLoaded;
		if (res.Error == null)
		{
			Debug.Log("Loaded " + Singleton<SPFacebook>.Instance.friendsList.Count + " facebook friends.");
			// Friend ids go to the server. The returned list is saved only on success, and the
			// callback gets the server's success flag.
			SingletonBase<ZenririoNetworkManager>.Instance.apiFriends.PostFriends(delegate(List<StateFriend> friends, bool success)
			{
				if (success)
				{
					SingletonBase<AppStateManager>.Instance.GetUser().SaveFriends(friends);
				}
				friendsCallback(success);
			}, Singleton<SPFacebook>.Instance.friendsIds);
		}
		else
		{
			Debug.Log("Facebook friends data load failed");
			if (friendsCallback != null)
			{
				friendsCallback(false);
			}
		}
	}
}
