/*
 * Groups one level's world, region and friends rankings under its levelName.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkLevelCombinedRankings
{
    public string levelName;
    public NetworkLevelRankings world;
    public NetworkLevelRankings region;
    public NetworkLevelRankings friends;

    public NetworkLevelCombinedRankings () {
    }
}
