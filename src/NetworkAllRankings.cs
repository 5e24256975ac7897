/*
 * Turns flat ranking rows from three scopes (global, region and friends) into tables per level.
 * GetCombinedRankings takes the list of levels from the global rows. For each level it filters
 * each scope's rows by level name, sorts them by rank and converts them to NetworkLevelRank
 * entries, marking the player's own rows. NetworkAllRankings and NetworkLevelRank both print
 * themselves as JSON through JsonUtility.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ranking row for one level in one scope; rank orders the rows within a level.
/// </summary>
[System.Serializable]
public class NetworkAllRank
{
    public string username;
    public string levelname;
    public float winTime;
    public int rank;
    public int id;
}

/// <summary>
/// Holds the three scope arrays. Each must be non-null before GetCombinedRankings, which enumerates
/// all of them.
/// </summary>
[System.Serializable]
public class NetworkAllRankings
{
    public NetworkAllRank[] global;
    public NetworkAllRank[] region;
    public NetworkAllRank[] friends;

    public NetworkAllLevelCombinedRankings GetCombinedRankings(int playerId)
    {
        NetworkAllLevelCombinedRankings result = new NetworkAllLevelCombinedRankings();

        List<string> levelNames = new List<string>();
        List <NetworkLevelCombinedRankings> combinedList = new List<NetworkLevelCombinedRankings>();

        // Level names come only from the global rows, in order of first appearance. Region or
        // friends rows for a level missing from global are left out. Example: global rows for
        // levels A, B, A give tables A then B, and friends rows for level C are dropped.
        foreach (var allRank in global)
        {
            if (!levelNames.Exists(s => s == allRank.levelname))
            {
                levelNames.Add(allRank.levelname);

                NetworkLevelCombinedRankings nlcr = new NetworkLevelCombinedRankings();
                nlcr.levelName = allRank.levelname;

                combinedList.Add(nlcr);
            }
        }

        foreach (var combined in combinedList)
        {
            combined.world = new NetworkLevelRankings();
            combined.world.type = HighscoreType.world;
            combined.world.levelName = combined.levelName;

            // OrderBy sorts by ascending rank and keeps the input order for equal ranks.
            List<NetworkLevelRank> listRank = global.Where(allRank => allRank.levelname == combined.world.levelName).OrderBy(allRank => allRank.rank).Select(allRank =>
            {
                NetworkLevelRank a = new NetworkLevelRank();
                a.id = allRank.id;

                // Rows whose id equals playerId are marked as the player's. If the id repeats,
                // more than one row is marked.
                if(a.id == playerId)
                {
                    a.isPlayer = true;
                }

                a.name = allRank.username;
                a.rank = allRank.rank;
                a.winTime = allRank.winTime;
                a.levelName = combined.levelName;
                return a;
            }).ToList();
            combined.world.rankings = listRank.ToArray();

            combined.region = new NetworkLevelRankings();
            combined.region.type = HighscoreType.region;
            combined.region.levelName = combined.levelName;

            // The region and friends tables repeat the world table's steps on their own arrays. A
            // level with no rows in a scope gets an empty array.
            List<NetworkLevelRank> listRegion = region.Where(allRank => allRank.levelname == combined.region.levelName).OrderBy(allRank => allRank.rank).Select(allRank =>
            {
                NetworkLevelRank a = new NetworkLevelRank();
                a.id = allRank.id;

                if (a.id == playerId)
                {
                    a.isPlayer = true;
                }

                a.name = allRank.username;
                a.rank = allRank.rank;
                a.winTime = allRank.winTime;
                a.levelName = combined.levelName;
                return a;
            }).ToList();
            combined.region.rankings = listRegion.ToArray();

            combined.friends = new NetworkLevelRankings();
            combined.friends.type = HighscoreType.friends;
            combined.friends.levelName = combined.levelName;

            List<NetworkLevelRank> listFriends = friends.Where(allRank => allRank.levelname == combined.friends.levelName).OrderBy(allRank => allRank.rank).Select(allRank =>
            {
                NetworkLevelRank a = new NetworkLevelRank();
                a.id = allRank.id;

                if (a.id == playerId)
                {
                    a.isPlayer = true;
                }

                a.name = allRank.username;
                a.rank = allRank.rank;
                a.winTime = allRank.winTime;
                a.levelName = combined.levelName;
                return a;
            }).ToList();
            combined.friends.rankings = listFriends.ToArray();
        }

        result.levels = combinedList.ToArray();

        return result;
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}

/// <summary>
/// A ranking row as shown in one level table, with isPlayer set by GetCombinedRankings.
/// </summary>
[System.Serializable]
public class NetworkLevelRank
{
    public string levelName;
    public string name;
    public float winTime;
    public int rank;
    public int id;
    public bool isPlayer;

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
