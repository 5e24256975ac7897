/*
 * Keeps short-lived client state and persists it as one versioned TempState binary file under the
 * persistent data path: recently played levels, per-level leaderboards cached by level name, and
 * the user's arena, level and best ranks. Init creates empty collections and then overlays
 * whatever the file holds. Every mutating method rewrites the whole file. Rank fetches go through
 * the network manager and report back through two events, one for a single level and one for the
 * three user rank lists together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

[Serializable]
public class StateTemporary
{
	public List<StateLevelPlay> lastPlayedList;
	public StateLevelPlay lastPlayedLevel;

	public Dictionary<string, StateLevelPlayRankLists> levelRankings;

	public StateUserRankLists arenaRanks;
	public StateUserRankLists levelRanks;
	public StateUserRankLists bestRanks;

	/// <summary>
	/// The backing delegate is kept out of serialization, so subscribers are not written out with
	/// this object.
	/// </summary>
	[field: NonSerialized]
	private event Action<string, StateLevelPlayRankLists> OnRankingsUpdate;
	[field: NonSerialized]
    private event Action<StateUserRankLists, StateUserRankLists, StateUserRankLists> OnUserRankingsUpdate;

    public void AddRankingsUpdateListener(Action<string, StateLevelPlayRankLists> listener)
	{
		OnRankingsUpdate += listener;
	}

	public void RemoveRankingsUpdateListener(Action<string, StateLevelPlayRankLists> listener)
	{
		OnRankingsUpdate -= listener;
	}

	void OnRankingsUpdateHandle(string levelName, StateLevelPlayRankLists ranks)
	{
		if (OnRankingsUpdate != null)
		{
			OnRankingsUpdate(levelName, ranks);
		}
	}

	public void AddUserRankingsUpdateListener(Action<StateUserRankLists, StateUserRankLists, StateUserRankLists> listener)
	{
		OnUserRankingsUpdate += listener;
	}

	public void RemoveUserRankingsUpdateListener(Action<StateUserRankLists, StateUserRankLists, StateUserRankLists> listener)
	{
		OnUserRankingsUpdate -= listener;
	}

	void OnUserRankingsUpdateHandle(StateUserRankLists inArenaRanks, StateUserRankLists inLevelRanks, StateUserRankLists inBestRanks)
	{
		if (OnUserRankingsUpdate != null)
		{
			OnUserRankingsUpdate(inArenaRanks, inLevelRanks, inBestRanks);
		}
	}

	/// <summary>
	/// A file carrying any other version number is deleted on load instead of being read.
	/// </summary>
	private static int TEMP_STATE_VERSION = 10;

	private string tempStateFilePath
	{
		get { return Application.persistentDataPath + "/tempstate.sris"; }
		set { }
	}

	public void Init()
	{
		if (AppStateManager.DEBUG_MODE)
		{
			DebugInit();
		}

		// Only the two collections are reset here; lastPlayedLevel and the three user rank fields
		// keep their values unless the file supplies non-null ones.
		lastPlayedList = new List<StateLevelPlay>();
		levelRankings = new Dictionary<string, StateLevelPlayRankLists>();
		LoadTempState();
	}

	private void DebugInit()
	{
	}

	public void UpdateUserRanks()
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(_UpdateUserRanks());
	}

	private IEnumerator _UpdateUserRanks()
    {
		bool arenaRanksGet = false;
		bool levelRanksGet = false;
		bool bestRanksGet = false;

		// All three requests are issued before the wait. Each callback sets its flag even on
		// failure, so the wait ends once every request has answered, and a failed list keeps its
		// previous value, possibly null.
		SingletonBase<ZenririoNetworkManager>.Instance.apiLeaderboard.GetRanking((inArenaRanks, success) =>
		{
			if (success)
			{
				arenaRanks = inArenaRanks;
			}

			arenaRanksGet = true;
		}, ApiLeaderboardScoreType.Arena, true);

		SingletonBase<ZenririoNetworkManager>.Instance.apiLeaderboard.GetRanking((inLevelRanks, success) =>
		{
			if (success)
			{
				levelRanks = inLevelRanks;
			}

			levelRanksGet = true;
		}, ApiLeaderboardScoreType.Level, true);

		SingletonBase<ZenririoNetworkManager>.Instance.apiLeaderboard.GetRanking((inBestRanks, success) =>
		{
			if (success)
			{
				bestRanks = inBestRanks;
			}

			bestRanksGet = true;
		}, ApiLeaderboardScoreType.Best, true);

		yield return new WaitUntil(() => arenaRanksGet && levelRanksGet && bestRanksGet);

        // These results are not written to the temp file here; they reach disk only with the next
        // SaveTempState call.
        OnUserRankingsUpdateHandle(arenaRanks, levelRanks, bestRanks);
		yield break;
	}

	public void UpdateRankingsForLevel(string levelName)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.GetLevelPlayLeaderboard(SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(levelName), new Action<StateLevelPlayRankLists>(ranks =>
		{
			// An empty global list is not cached, so listeners get the previously cached rankings
			// instead, or null if there are none.
			if (ranks.global.Count > 0)
			{
				SaveRankingsForLevel(levelName, ranks);
			}
			else
			{
				OnRankingsUpdateHandle(levelName, GetRankingsForLevel(levelName));
			}
		}));
	}

	public void SaveRankingsForLevel(string levelName, StateLevelPlayRankLists ranks)
	{
		if (!levelRankings.ContainsKey(levelName))
		{
			levelRankings.Add(levelName, ranks);
		}
		else
		{
			levelRankings[levelName] = ranks;
		}

		// The whole temp state is written to disk before listeners hear of the change.
		SaveTempState();

		OnRankingsUpdateHandle(levelName, ranks);
	}

	public StateLevelPlayRankLists GetRankingsForLevel(string levelName)
	{
		if(levelRankings.ContainsKey(levelName))
		{
			return levelRankings[levelName];
		}

		return null;
	}

	public StateLevelPlayRank GetPlayerRankForlevel(string levelName)
	{
		if (levelRankings.ContainsKey(levelName))
		{
            // Looks only in the global list for the current user's id; gives null when the level
            // has no cached rankings or the user is not listed.
            return levelRankings[levelName].global.FirstOrDefault(p => p.user.id == SingletonBase<AppStateManager>.Instance.GetUser().id);
        }

        return null;
	}

	public void SaveLastPlayedLevel(StateLevelPlay levelPlay)
	{
		// Entries are keyed by level name: an existing entry stays in the list and is passed to
		// StateLevelPlay.Copy with the new play, so repeated saves of one level add no second
		// entry.
		if (lastPlayedList.Exists(l => l.level.name == levelPlay.level.name))
		{
			StateLevelPlay.Copy(levelPlay, lastPlayedList.FirstOrDefault(l => l.level.name == levelPlay.level.name));
		}
		else
		{
			lastPlayedList.Add(levelPlay);
		}

		SaveTempState();
	}

	public StateLevelPlay GetLastPlayedLevel(string levelName)
	{
		return lastPlayedList.FirstOrDefault(l => l.level.name == levelName);
	}

	public void SetLastPlayedLevel(StateLevelPlay levelPlay)
	{
		lastPlayedLevel = levelPlay;
		SaveTempState();
	}

	public StateLevelPlay GetLastPlayedLevel()
	{
		return lastPlayedLevel;
	}

	public void Restore()
	{
		// Deleting the file first means the reload inside Init finds no stored data.
		AppStateSerializer.RemoveBinaryFile(tempStateFilePath);
		Init();
	}

	public void SaveTempState()
	{
        TempState tempState = new TempState(lastPlayedList, lastPlayedLevel, levelRankings, arenaRanks, levelRanks, bestRanks);
		tempState.version = TEMP_STATE_VERSION;

		AppStateSerializer.WriteToBinaryFile<TempState>(tempStateFilePath, tempState);
	}

	public bool LoadTempState()
	{
		try
		{
			var tempState = AppStateSerializer.ReadFromBinaryFile<TempState>(tempStateFilePath);

			// On a version mismatch the file is removed and false is returned, leaving the fields
			// as Init set them.
			if (tempState.version != TEMP_STATE_VERSION)
			{
				AppStateSerializer.RemoveBinaryFile(tempStateFilePath);
				return false;
			}

			// Each field is replaced only when the stored value is non-null, so parts missing from
			// the file keep their current values.
			if (tempState.lastPlayedList != null)
				this.lastPlayedList = tempState.lastPlayedList;

			if (tempState.lastPlayedLevel != null)
				this.lastPlayedLevel = tempState.lastPlayedLevel;

			if (tempState.levelRankings != null)
				this.levelRankings = tempState.levelRankings;

			if (tempState.arenaRanks != null)
				this.arenaRanks = tempState.arenaRanks;

			if (tempState.levelRanks != null)
				this.levelRanks = tempState.levelRanks;

			if (tempState.bestRanks != null)
				this.bestRanks = tempState.bestRanks;

			return true;
		}
		catch (Exception x)
		{
			Debug.Log(x.Message);
			AppStateSerializer.RemoveBinaryFile(tempStateFilePath);
		}

		return false;
	}
}
