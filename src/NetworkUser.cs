using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The legacy leaderboard account, also the JSON the legacy server sends and receives. It is kept
/// in PlayerPrefs: "NetworkUser" holds the account as JSON, and "NetworkUser.OnServer" is 1 once
/// the server knows it, 0 for an account made offline.
/// </summary>
[Serializable]
public class NetworkUser
{
    const string playerKey = "NetworkUser";
    const string onServerKey = "NetworkUser.OnServer";

    public int id;
    public string name;
    public string username;
    public string authToken;
    public string country;
    public string facebookId;
    public string appleId;
    public string deviceToken;
    public int coins;
    public int skinId;
    public string skinName;
    public bool notificationsEnabled;
    public List<NetworkLevelBase> Levels = new List<NetworkLevelBase>();
    public List<NetworkUserSkin> Skins = new List<NetworkUserSkin>();
    public List<NetworkFriendUser> Friends = new List<NetworkFriendUser>();

    /// <summary>
    /// Set once this session has loaded the account from the server; never saved.
    /// </summary>
    [NonSerialized]
    public bool filledDataFromServer;

    public NetworkUser()
    {
    }

    public NetworkUser(string inName)
    {
        name = inName;
    }

    public static bool IsPlayerSaved()
    {
        return PlayerPrefs.HasKey(playerKey);
    }

    public static bool IsPlayerSavedOnServer()
    {
        return PlayerPrefs.GetInt(onServerKey, 0) == 1;
    }

    public void SaveAsPlayer()
    {
        Save(true);
    }

    public void SaveAsNotLoggedInPlayer()
    {
        Save(false);
    }

    void Save(bool onServer)
    {
        PlayerPrefs.SetString(playerKey, ToString());
        PlayerPrefs.SetInt(onServerKey, onServer ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void FillSavedPlayerData()
    {
        JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(playerKey), this);
    }

    /// <summary>
    /// Merges the server's runs into the local level data, then uploads the local runs the server
    /// lacks or that beat the server's, and the skins unlocked on the device.
    /// </summary>
    public void SyncPlayerData()
    {
        Data.UpdateLevelDynamicDataListWithNetworkData(this);
        Data.UpdateNetworkWithDynamicData(this);
        Data.UpdateOnlineWithUnlockedSkins();
    }

    /// <summary>
    /// A run replaces the stored run of the same level name.
    /// </summary>
    public void AddOrReplaceLevel(NetworkLevelBase level)
    {
        int index = Levels.FindIndex(l => l.name == level.name);
        if (index >= 0)
        {
            Levels[index] = level;
        }
        else
        {
            Levels.Add(level);
        }
    }

    public List<NetworkFriendUser> GetFriendList()
    {
        return Friends;
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
