/*
 * Holds the state of one loaded level and the player's recorded actions for it. SceneData.Init
 * builds a fresh instance from a level request, filling in level data, play settings and, when
 * they apply, the daily challenge and arena. Init reuses the previous PlayerActionsData when the
 * world number and index match. PlayerActionsData keeps events, split times and win and death
 * times. GetTimeSplitsArray lays out the splits by id with the win time last.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

//container for data of the current level
public class SceneData
{
	public LevelDataEntry levelData;											
	public LevelDynamicData levelDynamicData;										
	public StateLevelPlay levelPlay;

	public StateUserChallenge levelChallenge;                               
	public List<NetworkLevel> opponentActionsList;

	public PlayMode	playMode;
	public RankScope replayScope;					//highscore scope from which the replay has been generated
	public StateArena arena;

	public bool noOpponentList;

	public PlayerActionsData playerActionsData = new PlayerActionsData(0, 0);

    public LevelSettings levelSettings;
    public LevelState? lastStateBeforePause;
    public LevelState levelState = LevelState.Stopped;
    public Timer levelTimer;
    public int timeSplitsOnLevelCount;

	public LevelPlayMode levelPlayMode;

	public static SceneData Init(NewLevelRequest req, LevelDataEntry nextLevelData, SceneData lastSceneData)
	{
		var data = new SceneData()
		{
			playMode = req.playMode
		};

		// A null level becomes the empty entry with world number and index -1, the same fallback
		// LoadManager uses.
		if (nextLevelData == null)
		{
			Debug.Log("LevelData null, setting empty one.");
			nextLevelData = Data.GetEmptyLevelDataEntry(-1, -1);
		}

		data.levelData = nextLevelData;
		data.levelDynamicData = Data.GetLevelDynamicData(data.levelData);
		data.levelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(data.levelData.levelName);
		data.levelPlayMode = req.levelPlayMode;
		data.replayScope = req.replayScope;
		data.arena = req.arena;

		if (req.levelPlayMode == LevelPlayMode.DailyChallenge)
		{
			data.levelChallenge = SingletonBase<AppStateManager>.Instance.GetChallengeList().GetActiveChallenge();
		}

		// The same world number and index as the previous scene's actions keeps the same
		// PlayerActionsData object, so events and win and death times carry over. A different
		// level starts a new one. ResetData afterwards clears only the time splits.
		if (lastSceneData != null && nextLevelData.Equals(lastSceneData.playerActionsData.worldNumber, lastSceneData.playerActionsData.worldIndex))
		{
			data.playerActionsData = lastSceneData.playerActionsData;
		}
		else
		{
			data.playerActionsData = new PlayerActionsData(nextLevelData.worldNumber, nextLevelData.worldIndex);
		}

		//ALWAYS RESET DATA
		data.playerActionsData.ResetData();

		return data;
	}

	public bool IsPlayingOrPaused()
	{
		if (this.levelState == LevelState.Playing ||
			this.levelState == LevelState.Paused)
		{
			return true;
		}
		return false;
	}

    public int CoinsLeftOnLevel()
    {
        return CoinsLeftOnLevelArray().Length;
    }

    /// <summary>
    /// FindGameObjectsWithTag returns only active objects, so inactive coin objects are not
    /// counted.
    /// </summary>
    GameObject[] CoinsLeftOnLevelArray()
    {
        return GameObject.FindGameObjectsWithTag(TAGS.COIN);
    }

    public GameObject GetStartPosition()
    {
        return GameObject.FindGameObjectWithTag(TAGS.START_POSITION);
    }
}

public class PlayerActionsData
{
    public List<PlayerEvent> playerEvents = new List<PlayerEvent>();
    public int worldNumber;
    public int worldIndex;

    /// <summary>
    /// Infinity stands for no win or death recorded yet.
    /// </summary>
    public float winTime = Mathf.Infinity;
    public float deathTime = Mathf.Infinity;

    public List<TimeSplitEntry> timeSplits = new List<TimeSplitEntry>();
    public ActionCombinedEvents combinedEvents;

    public PlayerActionsData(int inWorldNumber, int inWorldIndex)
    {
        worldNumber = inWorldNumber;
        worldIndex = inWorldIndex;
    }

    public float[] GetTimeSplitsArray(int timeSplitsOnLevelCount)
    {
        // The length is the split count plus one. Slot i holds the time of the split with id i, or
        // Infinity if none was recorded, and the last slot holds winTime. Example: 2 splits, one
        // entry with id 1 at 12.5, and winTime 30 give [Infinity, 12.5, 30]. Duplicate ids use the
        // first entry, and ids outside the range are ignored.
        float[] t = new float[timeSplitsOnLevelCount + 1];

        for (int i = 0; i < timeSplitsOnLevelCount; i++)
        {
            TimeSplitEntry foundTS = timeSplits.FirstOrDefault(x => x.id == i);
            if (foundTS == null)
            {
                t[i] = Mathf.Infinity;
            }
            else
            {
                t[i] = foundTS.time;
            }
        }

        t[timeSplitsOnLevelCount] = winTime;

        Debug.Log("timeSplitArray:");
        for (int i = 0; i < timeSplitsOnLevelCount + 1; i++)
        {
            Debug.Log("i:" + i + " time:" + t[i]);
        }

        return t;
    }

    public void ResetData()
    {
        // Only the time splits are cleared; events and win and death times stay.
        timeSplits.Clear();
    }
}
