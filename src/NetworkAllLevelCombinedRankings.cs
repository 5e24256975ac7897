/*
 * Holds combined rankings for many levels and answers two queries over them with LINQ: for one
 * scope (world, region or friends) it collects the player's own entry from every level, or it
 * returns one level's ranking table by name. ToString renders the whole structure as JSON through
 * JsonUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkAllLevelCombinedRankings
{
    public NetworkLevelCombinedRankings[] levels;

    public NetworkAllLevelCombinedRankings () {
    }

    /// <summary>
    /// Takes the first isPlayer entry per level and drops levels with none, keeping level order;
    /// for example, levels A (player listed) and B (player absent) give a one-item list from A. An
    /// unhandled enum value returns an empty list.
    /// </summary>
    public List<NetworkLevelRank> GetPlayerRankings(HighscoreType type)
    {
        switch (type) {
            case HighscoreType.world:
                return levels.Select((l) => (l.world.rankings.FirstOrDefault((r) => r.isPlayer))).Where((r) => r != null).ToList();
            case HighscoreType.region:
                return levels.Select((l) => (l.region.rankings.FirstOrDefault((r) => r.isPlayer))).Where((r) => r != null).ToList();
            case HighscoreType.friends:
                return levels.Select((l) => (l.friends.rankings.FirstOrDefault((r) => r.isPlayer))).Where((r) => r != null).ToList();
        }
        return new List<NetworkLevelRank>(); 
    }

    /// <summary>
    /// Matches the first level whose levelName equals the argument, so duplicate names return the
    /// earlier one; no match or an unhandled type gives null.
    /// </summary>
    public NetworkLevelRankings GetLevelRankings(HighscoreType type, string levelName)
    {
        NetworkLevelCombinedRankings levelRank = new NetworkLevelCombinedRankings();
        levelRank = levels.FirstOrDefault((l) => l.levelName == levelName);

        if (levelRank != null)
        {
            switch (type)
            {
                case HighscoreType.world:
                    return levelRank.world;
                case HighscoreType.region:
                    return levelRank.region;
                case HighscoreType.friends:
                    return levelRank.friends;
            }
        }
        return null;
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
