using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Caches one leaderboard list and reloads it only after ForceUpdate or before the first load
/// succeeds.
/// </summary>
public class GlobalHighscoreHandler
{
	public HighscoreType type;

	bool loadingList;
	NetworkHighscoreList listObject;
	bool needUpdating = true;

	public GlobalHighscoreHandler(HighscoreType inType)
	{
		type = inType;
	}

	public void ForceUpdate()
	{
		needUpdating = true;
	}

	public void GetList(int count, int around, Action<List<NetworkHighscoreRow>> cb)
	{
		// Friends not yet uploaded are sent first, and the method then calls itself again; if the
		// upload fails, the cached list is returned, or an empty list if none has been loaded yet.
		if (type == HighscoreType.friends && SingletonBase<RabbitNetworkManager>.Instance.IsFacebookLoadedFriendsNotSaved())
		{
			ForceUpdate();
			Debug.Log("Updating server friend list");
			// We saved our friend list from Facebook, but we're closed before we could upload it to the server.
			SingletonBase<RabbitNetworkManager>.Instance.SetUpFacebookFriends((string err, object res) => {
				if (string.IsNullOrEmpty(err))
				{
					Debug.Log("Updated server friend list!");
					GetList(count, around, cb);
				}
				else
				{
					cb(listObject != null ? listObject.GetRankingsList() : new List<NetworkHighscoreRow>());
				}
			});
		}
		else if (listObject != null && !needUpdating)
		{
			cb(listObject.GetRankingsList());
		}
		else if (!loadingList)
		{
			loadingList = true;
			RabbitNetworkManager.Instance.GetHighscoresByReplayType(type, count, around, (string err, object res) => {
				if (string.IsNullOrEmpty(err))
				{
					listObject = res as NetworkHighscoreList;
					cb(listObject.GetRankingsList());
					needUpdating = false;
				}
				else
				{
					Debug.LogError(err);
				}
				loadingList = false;
			});
		}
	}

}

public class GlobalHighscoreHandlersHelper
{

	public static GlobalHighscoreHandler friendsHandler = null;
	public static GlobalHighscoreHandler regionHandler;
	public static GlobalHighscoreHandler worldHandler;
	static bool initialized = false;

	public GlobalHighscoreHandlersHelper()
	{
	}

	/// <summary>
	/// The first call creates the handlers; later calls only mark them for reload.
	/// </summary>
	public static void Init()
	{
		if (!initialized)
		{
			friendsHandler = new GlobalHighscoreHandler(HighscoreType.friends);
			regionHandler = new GlobalHighscoreHandler(HighscoreType.region);
			worldHandler = new GlobalHighscoreHandler(HighscoreType.world);
			initialized = true;
		}
		else
		{
			friendsHandler.ForceUpdate();
			regionHandler.ForceUpdate();
			worldHandler.ForceUpdate();
		}

	}
}
