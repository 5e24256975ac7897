using System;
using System.Collections.Generic;

/// <summary>
/// Temporary cache written apart from the main state; entries may be overwritten by server data.
/// </summary>
[Serializable]
public class TempState
{
	public int version;                                                     //version number errorrs on import (due new variables) will just lead to skipping the temp file
	public List<StateLevelPlay> lastPlayedList;                             //last played list of levels (just for temp because server will interfere)
	public StateLevelPlay lastPlayedLevel;                                  //last played level (for custom level play-via-import)
	public Dictionary<string, StateLevelPlayRankLists> levelRankings;       //levelRankings by levelName (to speed up leaderboard screen, just for temp because server will interfere)
	public StateUserRankLists arenaRanks;                    				//arena Leaderboards (to show evt. contribution)
	public StateUserRankLists levelRanks;                    				//level Leaderboards (to show evt. contribution)
	public StateUserRankLists bestRanks;				                    //best times (to allow offline anzeige)

	/// <summary>
	/// Stores the given references as they are, so later changes to those objects show in this
	/// state until it is serialized.
	/// </summary>
	public TempState(List<StateLevelPlay> inLastPlayedList,
		StateLevelPlay inLastPlayedLevel,
		Dictionary<string,StateLevelPlayRankLists> inLevelRankings, StateUserRankLists inArenaRanks, StateUserRankLists inLevelRanks, StateUserRankLists inBestRanks)
	{
		lastPlayedLevel = inLastPlayedLevel;
		lastPlayedList = inLastPlayedList;
		levelRankings = inLevelRankings;
		arenaRanks = inArenaRanks;
		levelRanks = inLevelRanks;
		bestRanks = inBestRanks;
	}
}
