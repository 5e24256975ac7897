/*
 * Requires every level in worlds 0 and 1 that has a non-cutscene play state to have all three
 * stars: par time, coins and no respawn. Init skips the base list setup and starts
 * GetVerifiedAllLevels instead. That coroutine builds candidates from level data, waits for the
 * preloader and a network user, keeps the names that match a play state, and only then assigns
 * mainList and checks. Until then mainList is null, so the percentage is 0 and level wins are
 * ignored.
 */
using System.Collections;
using System.Collections.Generic;

public class LevelsCompletedWithAllChallengesAchievement : LevelsCompletedAchievement
{
    public override void Init()
    {
        iD = "AllLevelsAllChallenges";
        if (UnityEngine.PlayerPrefs.GetInt(prefsPrefix + iD, 0) == 2)
        {
            UnityEngine.Debug.LogWarning("all levels with all achievemnts already finished:" + iD);
            completed = true;
            bufferDone = true;
            return;
        }
        StartCoroutine(GetVerifiedAllLevels());
    }

    protected override void FillMainList()
    {
        mainList = new List<string>();

        UnityEngine.Debug.LogError("1");

        // Keeps named levels that have a play state and are not cutscenes.
        foreach (LevelDataEntry ld in Data.GetLevelDataList())
        {
            if(string.IsNullOrEmpty(ld.levelName))
            {
                continue;
            }
            StateLevelPlay dynData = AppStateManager.Instance.GetLevelPlayList().GetLevelPlayByName(ld.levelName);
            if(dynData == null)
            {
                continue;
            }
            if(dynData.isCutscene)
            {
                continue;
            }

            UnityEngine.Debug.LogError("level adding to allLevelsAllChalklneges:" + ld.levelName);
            mainList.Add(ld.levelName);
        }
    }

    IEnumerator GetVerifiedAllLevels()
    {
        List<string> potentialAllLevelsNames = new List<string>();
        foreach (LevelDataEntry ld in Data.GetLevelDataList())
        {
            if (ld.worldNumber != 0 && ld.worldNumber != 1)
            {
                continue;
            }
            potentialAllLevelsNames.Add(ld.levelName);
        }
        yield return new UnityEngine.WaitUntil(() => PreloaderManager.canContinue && ZenririoNetworkManager.Instance.IsUserAvailable());
        List<StateLevelPlay> lst = AppStateManager.Instance.GetLevelPlayList().GetList();
        // Loops over a copy so names can be removed from the list being filtered.
        foreach (string levelName in new List<string>(potentialAllLevelsNames))
        {
            bool found = false;
            foreach (StateLevelPlay dyndata in lst)
            {
                if (dyndata.level.name != levelName)
                {
                    continue;
                }
                // A cutscene entry does not count as a match, so a name with only cutscene entries
                // is dropped.
                if(dyndata.isCutscene)
                {
                    continue;
                }
                found = true;
                break;
            }
            if (!found)
            {
                potentialAllLevelsNames.Remove(levelName);
            }
        }
        // If no candidate survives, the empty list scores 100 percent and the achievement
        // completes.
        mainList = potentialAllLevelsNames;
        CheckIfCompleted(true);
    }

    protected override bool GetLevelFinished(string levelName)
    {
        StateLevelPlay ld = AppStateManager.Instance.GetLevelPlayList().GetLevelPlayByName(levelName);
        if (ld == null)
        {
            UnityEngine.Debug.LogError("No dynamic level data found for level:" + levelName);
            return false;
        }

        // All three star flags must be set; a level won without one of them still counts as not
        // done.
        if (ld.GetLevelStars().star1ParTime &&
            ld.GetLevelStars().star2Coins &&
            ld.GetLevelStars().star3NoRespawn)
        {
            return true;
        }
        return false;
    }
}
