// Stand-in for Stan's Assets' SPFacebook: signed out; Login succeeds only for the user set with SetSignedInUser, else it is cancelled.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Login finishes at once, with no dialog or network call: the session becomes whatever
/// SetSignedInUser left, and OnAuthCompleteAction fires before Login returns.
/// </summary>
public class SPFacebook : SA.Common.Pattern.Singleton<SPFacebook>
{
	static FB_UserInfo deviceUser;
	static List<FB_UserInfo> deviceFriends = new List<FB_UserInfo>();

	public static event Action OnInitCompleteAction;
	public static event Action<FB_Result> OnAuthCompleteAction;
	public static event Action<bool> OnFocusChangedAction;
	public static event Action OnLogOut;
	public static event Action<FB_Result> OnUserDataRequestCompleteAction;
	public static event Action<FB_Result> OnFriendsDataRequestCompleteAction;

	FB_UserInfo session;
	public FB_UserInfo userInfo;
	public List<FB_UserInfo> friendsList = new List<FB_UserInfo>();

	public bool IsLoggedIn => session != null;
	public string UserId => session != null ? session.Id : string.Empty;
	public List<string> friendsIds => friendsList.Select(f => f.Id).ToList();

	/// <summary>The account the device signs in with, and its friends; null leaves none, so Login is cancelled.</summary>
	public static void SetSignedInUser(FB_UserInfo user, params FB_UserInfo[] friends)
	{
		deviceUser = user;
		deviceFriends = new List<FB_UserInfo>(friends);
	}

	public void Init()
	{
		OnInitCompleteAction?.Invoke();
	}

	public void Login()
	{
		session = deviceUser;
		Debug.Log(session != null ? "SPFacebook: logged in as " + session.Id : "SPFacebook: login cancelled");
		OnAuthCompleteAction?.Invoke(new FB_Result(session != null ? null : "User cancelled login"));
	}

	public void Logout()
	{
		session = null;
		userInfo = null;
		friendsList = new List<FB_UserInfo>();
		OnLogOut?.Invoke();
	}

	public void LoadUserData()
	{
		if (session != null) userInfo = session;
		OnUserDataRequestCompleteAction?.Invoke(new FB_Result(session != null ? null : "Not logged in"));
	}

	public void LoadFrientdsInfo(int limit)
	{
		// Friends come from the list given to SetSignedInUser, cut to the first limit entries, so
		// a limit of 0 leaves an empty list.
		if (session != null) friendsList = deviceFriends.Take(limit).ToList();
		OnFriendsDataRequestCompleteAction?.Invoke(new FB_Result(session != null ? null : "Not logged in"));
	}
}
