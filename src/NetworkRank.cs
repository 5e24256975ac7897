/*
 * NetworkRank keeps rank as a string and winTime as a float; NetworkRankings wraps the ranks
 * array, and GetRankingsList returns a new List copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkRank
{
    public string name;
    public string rank;
    public float winTime;
    public int id;
    
    public NetworkRank()
    {
    }
}

[Serializable]
public class NetworkRankings
{
    public NetworkRank[] ranks;

    public NetworkRankings()
    {
    }
    public List<NetworkRank> GetRankingsList()
    {
        return new List<NetworkRank>(ranks);
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
