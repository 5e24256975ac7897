/*
 * Keeps two per-level leaderboard caches, each with world, region and friends boards. One is
 * filled from server responses for online play; the other is persisted as JSON in the persistent
 * data folder for offline play. Initialize builds both as empty skeletons from the level list,
 * then loads the offline copy from disk or, on first run, seeds it from bundled replay resources
 * and writes it out. Server results update either cache, and the player's own best time is merged
 * into the offline boards. GetCombinedRankings initializes lazily and returns the online cache
 * while RabbitNetwork reports online, otherwise the offline one.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class OfflineData
{
    /// <summary>
    /// Set by Initialize once loading has run, so GetCombinedRankings triggers initialization only
    /// once.
    /// </summary>
    static bool isInitialized = false;
    static NetworkAllLevelCombinedRankings allRankings;
    static NetworkAllLevelCombinedRankings offlineRankings;
    static string offlineCombinedRankingsFileName = "offlinerankings.json";
    static string offlineReplaysPath = "OfflineReplays/";

    /// <summary>
    /// Builds one entry per level, in the order of Data's level list, each with empty world, region
    /// and friends boards that carry the level name and board type. Every call returns new objects,
    /// so the two caches never share boards.
    /// </summary>
    static NetworkAllLevelCombinedRankings InitializeRankingCombinedRankings()
    {
        NetworkAllLevelCombinedRankings allRankings = new NetworkAllLevelCombinedRankings();
        List<LevelDataEntry> levelDataList = Data.GetLevelDataList();
        List<NetworkLevelCombinedRankings> allLevelCombinedRankingsList = new List<NetworkLevelCombinedRankings>();

        foreach (LevelDataEntry entry in levelDataList)
        {
            NetworkLevelCombinedRankings levelCombinedRankings = new NetworkLevelCombinedRankings();
            levelCombinedRankings.levelName = entry.levelName;

            levelCombinedRankings.world = new NetworkLevelRankings();
            levelCombinedRankings.world.levelName = levelCombinedRankings.levelName;
            levelCombinedRankings.world.rankings = new NetworkLevelRank[0];
            levelCombinedRankings.world.type = HighscoreType.world;

            levelCombinedRankings.region = new NetworkLevelRankings();
            levelCombinedRankings.region.levelName = levelCombinedRankings.levelName;
            levelCombinedRankings.region.rankings = new NetworkLevelRank[0];
            levelCombinedRankings.region.type = HighscoreType.region;

            levelCombinedRankings.friends = new NetworkLevelRankings();
            levelCombinedRankings.friends.levelName = levelCombinedRankings.levelName;
            levelCombinedRankings.friends.rankings = new NetworkLevelRank[0];
            levelCombinedRankings.friends.type = HighscoreType.friends;

            allLevelCombinedRankingsList.Add(levelCombinedRankings);
        }

        allRankings.levels = allLevelCombinedRankingsList.ToArray();
        return allRankings;
    }

    /// <summary>
    /// Merges one player's time into a board expected to be sorted by ascending winTime. The rank
    /// is copied so that the same playerRank can be merged into all three boards without sharing
    /// one object.
    /// </summary>
    static void UpdateOfflineRankingsWithPlayer(NetworkLevelRankings rankings, NetworkLevelRank playerRank)
    {
        NetworkLevelRank newRank = new NetworkLevelRank();
        newRank.id = playerRank.id;
        newRank.isPlayer = playerRank.isPlayer;
        newRank.levelName = playerRank.levelName;
        newRank.name = playerRank.name;
        newRank.winTime = playerRank.winTime;

        List<NetworkLevelRank> rankingsList = rankings.GetRankingsList();
        // Drops any earlier entry with the same id and any entry flagged as the player, so the
        // board keeps at most one player row.
        rankingsList.RemoveAll(rank => (rank.id == newRank.id || rank.isPlayer) );
        // The player lands right after the last strictly faster time, ahead of equal times. With
        // times 10, 20 and 30 and a new time of 20, the last smaller time is at index 0, so the
        // insert goes to index 1. With no faster time, the index is -1 and the insert goes to
        // index 0.
        int newIndex = rankingsList.FindLastIndex(rank => rank.winTime < newRank.winTime);
        rankingsList.Insert(newIndex + 1, newRank);
        rankings.rankings = rankingsList.ToArray();

        // Rankings in the list is the place - 1
        // Reset all the ranks so it is filled correctly
        for (int i = 0; i < rankings.rankings.Length; ++i)
        {
            rankings.rankings[i].rank = i + 1;
        }
    }

    /// <summary>
    /// Builds the player's entry from the level's own winTime and merges it into all three offline
    /// boards of that level. The changes stay in memory; this method does not call
    /// WriteOfflineRankings.
    /// </summary>
    public static void UpdateOfflineCombinedRankingsLevelWithPlayer(NetworkLevelBase level, NetworkUser player)
    {
        NetworkLevelRank playerRank = new NetworkLevelRank();
        playerRank.id = player.id;
        playerRank.isPlayer = true;
        playerRank.levelName = level.name;
        playerRank.name = player.name;
        playerRank.winTime = level.winTime;

        NetworkLevelCombinedRankings levelCombinedRanking = offlineRankings.levels.FirstOrDefault(l => l.levelName == level.name);
        if (levelCombinedRanking != null)
        {
            UpdateOfflineRankingsWithPlayer(levelCombinedRanking.world, playerRank);
            UpdateOfflineRankingsWithPlayer(levelCombinedRanking.region, playerRank);
            UpdateOfflineRankingsWithPlayer(levelCombinedRanking.friends, playerRank);
        }
        else
        {
            Debug.Log("Cannot find offline level??");
            return;
        }
    }

    /// <summary>
    /// Replaces one offline board with the server's first 20 rows, appends the player if they
    /// appear further down, then saves the whole offline cache to disk.
    /// </summary>
    public static void UpdateOfflineRankingLevel(NetworkRankings rankings, string levelName, HighscoreType type, NetworkUser player)
    {
        NetworkLevelCombinedRankings levelCombinedRanking = offlineRankings.levels.FirstOrDefault(l => l.levelName == levelName);
        NetworkLevelRankings levelRankings = null;
        if (levelCombinedRanking != null)
        {
            switch (type)
            {
                case HighscoreType.world:
                    levelRankings = levelCombinedRanking.world;
                    break;
                case HighscoreType.region:
                    levelRankings = levelCombinedRanking.region;
                    break;
                case HighscoreType.friends:
                    levelRankings = levelCombinedRanking.friends;
                    break;
                default:
                    break;
            }
        }
        else
        {
            Debug.Log("Cannot find level??");
            return;
        }

        bool foundPlayer = false;
        // ToArray forces the Select to run here, which sets foundPlayer before it is checked
        // below; a lazy sequence would leave it false. int.Parse throws if a server rank is not a
        // whole number.
        levelRankings.rankings = rankings.GetRankingsList().Take(20).Select((rank) => 
        {
            NetworkLevelRank levelRank = new NetworkLevelRank();
            levelRank.id = rank.id;
            if(levelRank.id == player.id)
            {
                foundPlayer = true;
                levelRank.isPlayer = true;
            }
            levelRank.levelName = levelName;
            levelRank.name = rank.name;
            levelRank.rank = int.Parse(rank.rank);
            levelRank.winTime = rank.winTime;
            return levelRank;
        }).ToArray();

        // A player outside the top 20 is added as a 21st row with rank 21, whatever their real
        // place. For example, a player ranked 57 shows as 21.
        if(!foundPlayer)
        {
            NetworkRank playerRank = rankings.GetRankingsList().FirstOrDefault(rank=> rank.id == player.id);
            if(playerRank != null)
            {
                NetworkLevelRank levelRank = new NetworkLevelRank();
                levelRank.id = playerRank.id;
                levelRank.isPlayer = true;
                levelRank.levelName = levelName;
                levelRank.name = playerRank.name;
                levelRank.winTime = playerRank.winTime;
                levelRank.rank = 21;
                levelRankings.rankings = levelRankings.rankings.Concat(new[] { levelRank }).ToArray();
            }
        }

        WriteOfflineRankings(offlineRankings);
    }

    /// <summary>
    /// Merges the player's stored best result into every offline level that has network level data
    /// with a non-empty name; all other levels are left as they are.
    /// </summary>
    public static void FillOfflineCombinedRankingsWithPlayerData(NetworkUser player)
    {
        foreach (NetworkLevelCombinedRankings rankings in offlineRankings.levels)
        {
            LevelDynamicData levelDynamicData = Data.GetLevelDynamicData(rankings.levelName);
            if (levelDynamicData != null && levelDynamicData.networkLevelBase != null && !string.IsNullOrEmpty(levelDynamicData.networkLevelBase.name))
            {
                UpdateOfflineCombinedRankingsLevelWithPlayer(levelDynamicData.networkLevelBase, player);
            }
        }
    }

    /// <summary>
    /// Gives all three boards the same list, ranked by position in levels.Levels starting at 1, so
    /// the source must already be in finishing order. Unknown level names are ignored.
    /// </summary>
    static void FillOfflineCombinedRankingsLevel(string levelName, NetworkLevels levels)
    {
        NetworkLevelCombinedRankings levelCombinedRanking = offlineRankings.levels.FirstOrDefault(l => l.levelName == levelName);
        if (levelCombinedRanking != null)
        {
            levelCombinedRanking.world.rankings = levels.Levels.Select((rank, i) => new NetworkLevelRank { id = rank.User.id, levelName = rank.name, name = rank.User.name, rank = i + 1, winTime = rank.winTime }).ToArray();
            levelCombinedRanking.region.rankings = levels.Levels.Select((rank, i) => new NetworkLevelRank { id = rank.User.id, levelName = rank.name, name = rank.User.name, rank = i + 1, winTime = rank.winTime }).ToArray();
            levelCombinedRanking.friends.rankings = levels.Levels.Select((rank, i) => new NetworkLevelRank { id = rank.User.id, levelName = rank.name, name = rank.User.name, rank = i + 1, winTime = rank.winTime }).ToArray();
        }
    }

    /// <summary>
    /// Depends on offlineRankings already holding the skeleton, because the first-run branch
    /// iterates it. A successful read replaces the skeleton entirely.
    /// </summary>
    static void FillOfflineCombinedRankings()
    {
        NetworkAllLevelCombinedRankings rankings = ReadOfflineRankings();
        if (rankings != null)
        {
            Debug.Log("Reading offline rankings from file");
            offlineRankings = rankings;
        }
        else
        {
            Debug.Log("Generating offline rankings for the first time");
            foreach (NetworkLevelCombinedRankings levelCombinedRanking in offlineRankings.levels)
            {
                // A level with no bundled replay data, or with an empty list, gets empty boards
                // rather than being skipped.
                NetworkLevels l = GetBestGamesFromFileSync(levelCombinedRanking.levelName);
                if (l == null)
                {
                    l = new NetworkLevels();
                    l.Levels = new NetworkLevel[0];
                }
                levelCombinedRanking.world.rankings = l.Levels.Select((rank, i) => new NetworkLevelRank { id = rank.User.id, levelName = rank.name, name = rank.User.name, rank = i + 1, winTime = rank.winTime }).ToArray();
                levelCombinedRanking.region.rankings = l.Levels.Select((rank, i) => new NetworkLevelRank { id = rank.User.id, levelName = rank.name, name = rank.User.name, rank = i + 1, winTime = rank.winTime }).ToArray();
                levelCombinedRanking.friends.rankings = l.Levels.Select((rank, i) => new NetworkLevelRank { id = rank.User.id, levelName = rank.name, name = rank.User.name, rank = i + 1, winTime = rank.winTime }).ToArray();
            }
            WriteOfflineRankings(offlineRankings);
        }
    }

    public static void Initialize()
    {
        if (!isInitialized)
        {
            PreloaderManager.StartOfflineDataLoading();
            InitializeCombinedRankings();
            isInitialized = true;
        }
    }

    public static void InitializeCombinedRankings()
    {
        // The skeleton is built in two separate calls so that later edits to one cache never show
        // up in the other.
        allRankings = InitializeRankingCombinedRankings();
        offlineRankings = InitializeRankingCombinedRankings();
        FillOfflineCombinedRankings();
        PreloaderManager.SetOfflineDataDone();
        Debug.Log("done initializng combined rankings");
    }

    /// <summary>
    /// The online check runs on every call, so the returned cache can switch while the app runs.
    /// </summary>
    public static NetworkAllLevelCombinedRankings GetCombinedRankings()
    {
        if (!isInitialized)
        {
            Initialize();
        }

        if (RabbitNetwork.isOnline)
        {
            return allRankings;
        }
        else
        {
            return offlineRankings;
        }        
    }

    /// <summary>
    /// Replaces each online level slot with the same-named level from combined, by reference. Slots
    /// with no match keep their old data, and levels found only in combined are ignored. The online
    /// cache must already exist, so Initialize has to run first.
    /// </summary>
    public static void SetCombinedRankings(NetworkAllLevelCombinedRankings combined)
    {
        Debug.Log("setting all rankings");
        for (int i = 0; i < allRankings.levels.Length; ++i)
        {
            var levelCombinedRanking = combined.levels.FirstOrDefault(l => l.levelName == allRankings.levels[i].levelName);
            if (levelCombinedRanking != null)
            {
                allRankings.levels[i] = levelCombinedRanking;
            }
        }
    }

    /// <summary>
    /// Marks all three online boards of the level as stale and not in progress. It does nothing
    /// when the online cache has not been built.
    /// </summary>
    public static void SetNeedUpdatingCombinedRankingsLevel(string levelName)
    {
        if (allRankings != null)
        {
            NetworkLevelCombinedRankings levelCombinedRanking = allRankings.levels.FirstOrDefault(l => l.levelName == levelName);
            if (levelCombinedRanking != null)
            {
                levelCombinedRanking.world.needUpdate = true;
                levelCombinedRanking.world.isUpdating = false;
                levelCombinedRanking.region.needUpdate = true;
                levelCombinedRanking.region.isUpdating = false;
                levelCombinedRanking.friends.needUpdate = true;
                levelCombinedRanking.friends.isUpdating = false;
            }
            else
            {
                Debug.Log("Cannot find level??");
                return;
            }
        }
    }

    /// <summary>
    /// Online counterpart of UpdateOfflineRankingLevel: it keeps every server row, only flags the
    /// player, clears both update flags and does not touch disk.
    /// </summary>
    public static void UpdateCombinedRankingsLevel(NetworkRankings rankings, string levelName, HighscoreType type, int playerId)
    {
        NetworkLevelCombinedRankings levelCombinedRanking = allRankings.levels.FirstOrDefault(l => l.levelName == levelName);
        NetworkLevelRankings levelRankings = null;
        if (levelCombinedRanking != null)
        {
            switch (type)
            {
                case HighscoreType.world:
                    levelRankings = levelCombinedRanking.world;
                    break;
                case HighscoreType.region:
                    levelRankings = levelCombinedRanking.region;
                    break;
                case HighscoreType.friends:
                    levelRankings = levelCombinedRanking.friends;
                    break;
                default:
                    break;
            }
        }
        else
        {
            Debug.Log("Cannot find level??");
            return;
        }

        levelRankings.rankings = rankings.GetRankingsList().Select((rank) =>
        {
            NetworkLevelRank levelRank = new NetworkLevelRank();
            levelRank.id = rank.id;
            if(levelRank.id == playerId)
            {
                levelRank.isPlayer = true;
            }
            levelRank.levelName = levelName;
            levelRank.name = rank.name;
            levelRank.rank = int.Parse(rank.rank);
            levelRank.winTime = rank.winTime;
            return levelRank;
        }).ToArray();
        levelRankings.needUpdate = false;
        levelRankings.isUpdating = false;
    }

    /// <summary>
    /// Makes sure the replay files exist in persistent storage, then parses the level's replay
    /// text. Returns null when there is no text or the parsed level list is empty.
    /// </summary>
    public static NetworkLevels GetBestGamesFromFileSync(string levelName)
    {
        CopyFilesToPresistentIfNeeded(levelName);
        string fileText = GetBestGameFromPersistent(levelName);
        if (fileText != null)
        {
            NetworkLevels levels = JsonUtility.FromJson<NetworkLevels>(fileText);
            if (levels.Levels.Length > 0)
            {
                return levels;
            }
        }
        return null;
    }

    /// <summary>
    /// Loads the TextAsset from Resources under OfflineReplays/ plus the URL-escaped level name,
    /// and returns null when no such asset exists.
    /// </summary>
    static string GetBestGameFromPersistent(string levelName)
    {
        var prepath = offlineReplaysPath + WWW.EscapeURL(levelName);
        var path = Application.persistentDataPath + "/" + offlineReplaysPath + WWW.EscapeURL(levelName);
        TextAsset t = Resources.Load(prepath) as TextAsset;
        if (t == null)
        {
            return null;
        }
        return t.text;
    }

    /// <summary>
    /// On the first call the folder does not exist, so it is created and every level's file is
    /// seeded. Later calls copy only the requested level, and only when its file is missing, so
    /// existing files are never overwritten.
    /// </summary>
    static void CopyFilesToPresistentIfNeeded(string levelName)
    {
        var path = Application.persistentDataPath + "/" + offlineReplaysPath;
        var levelNamePath = path + WWW.EscapeURL(levelName);
        if (Directory.Exists(path))
        {
            if (!File.Exists(levelNamePath))
            {
                CopyFromResourceToPersistent(levelName);
            }
        }
        else
        {
            Directory.CreateDirectory(path);
            List<LevelDataEntry> levelDataList = Data.GetLevelDataList();
            foreach (LevelDataEntry entry in levelDataList)
            {
                CopyFromResourceToPersistent(entry.levelName);
            }
        }
    }

    /// <summary>
    /// A level with no bundled asset gets a file holding the ToString of an empty NetworkLevels. A
    /// write failure is logged with the resource path and then rethrown.
    /// </summary>
    static void CopyFromResourceToPersistent(string levelName)
    {
        var prepath = offlineReplaysPath + WWW.EscapeURL(levelName);
        var path = Application.persistentDataPath + "/" + offlineReplaysPath + WWW.EscapeURL(levelName);
        TextAsset t = Resources.Load(prepath) as TextAsset;

        if (t != null)
        {
            try
            {
                SaveBestGamesToFile(levelName, t.text);
            }
            catch (System.Exception)
            {
                Debug.LogError("missing file:" + prepath);
                throw;
            }
        }
        else
        {
            NetworkLevels emptyLevels = new NetworkLevels();
            emptyLevels.Levels = new NetworkLevel[0];
            SaveBestGamesToFile(levelName, emptyLevels.ToString());
        }
    }

    /// <summary>
    /// The file name is URL-escaped the same way as the copy helpers, so the names match. An
    /// existing file is overwritten.
    /// </summary>
    public static void SaveBestGamesToFile(string fileName, string fileText)
    {
        var path = Application.persistentDataPath + "/" + offlineReplaysPath + WWW.EscapeURL(fileName);

        File.WriteAllText(path, fileText);
    }

    /// <summary>
    /// Saves the new replay data, rebuilds the level's three offline boards from it, then merges
    /// the player's own result. The merge must come after the rebuild, because the rebuild replaces
    /// the boards and would drop the player's row.
    /// </summary>
    public static void SaveBestGamesToFile(string levelName, NetworkLevels levels, NetworkUser player)
    {
        SaveBestGamesToFile(levelName, levels.ToString());
        FillOfflineCombinedRankingsLevel(levelName, levels);
        LevelDynamicData levelDynamicData = Data.GetLevelDynamicData(levelName);
        
		if (levelDynamicData != null && levelDynamicData.networkLevelBase != null && !string.IsNullOrEmpty(levelDynamicData.networkLevelBase.name))
        {
            UpdateOfflineCombinedRankingsLevelWithPlayer(levelDynamicData.networkLevelBase, player);
        }
    }

    public static void WriteOfflineRankings(NetworkAllLevelCombinedRankings rankings)
    {
        var path = Application.persistentDataPath + "/" + offlineCombinedRankingsFileName;
        File.WriteAllText(path, JsonUtility.ToJson(rankings));
    }

    /// <summary>
    /// Returns null when the file is absent, which FillOfflineCombinedRankings treats as the first
    /// run.
    /// </summary>
    public static NetworkAllLevelCombinedRankings ReadOfflineRankings()
    {
        var path = Application.persistentDataPath + "/" + offlineCombinedRankingsFileName;
        if (!File.Exists(path))
        {
            return null;
        }

        return JsonUtility.FromJson<NetworkAllLevelCombinedRankings>(File.ReadAllText(path));
    }
}
