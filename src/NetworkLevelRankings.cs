/*
 * One scope's ranking table for a level, with flags for refresh tracking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkLevelRankings
{
    public HighscoreType type;
    public string levelName;
    public NetworkLevelRank[] rankings;

    /// <summary>
    /// Only isUpdating is excluded; needUpdate is serialized with the other fields.
    /// </summary>
    [NonSerialized]
    public bool isUpdating;
    public bool needUpdate;

    public NetworkLevelRankings () {
    }

    public List<NetworkLevelRank> GetRankingsList()
    {
        return new List<NetworkLevelRank>(rankings);
    }
}
