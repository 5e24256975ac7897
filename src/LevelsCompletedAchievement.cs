/*
 * Tracks whether every level in a list has been finished, using the finished flag on each level's
 * play state from AppStateManager, and buffers completion once all are. Init copies levelNames
 * into mainList, checks once, then starts a coroutine that checks again after a network user is
 * available. A LevelWon in a listed level triggers another check. Subclasses change the list and
 * the per-level test through FillMainList and GetLevelFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelsCompletedAchievement : AchievementBase
{
    public string inID;
    public List<string> levelNames = new List<string>();
    protected List<string> mainList;

    public override void Init()
    {
        iD = inID;
        // A stored 2 ends Init early, leaving mainList null and starting no coroutine.
        if (PlayerPrefs.GetInt(prefsPrefix + iD, 0) == 2)
        {
            Debug.LogWarning("levelcomplete already finished:" + iD);
            completed = true;
            bufferDone = true;
            return;
        }
        FillMainList();
        CheckIfCompleted(true);
        StartCoroutine(WaitForNetworkLevelSync());
    }

    protected IEnumerator WaitForNetworkLevelSync()
    {
        if (Completed())
        {
            yield break;
        }
        // Waits three frames, then polls every ten seconds until the preloader allows continuing
        // and a network user is available.
        yield return null;
        yield return null;
        yield return null;
        while (true)
        {
            if (PreloaderManager.canContinue && ZenririoNetworkManager.Instance.IsUserAvailable())
            {
                break;
            }
            yield return new WaitForSeconds(10f);
        }
        CheckIfCompleted(true);
    }

    protected float GetPercentCompleted()
    {
        if (mainList == null)
        {
            return 0f;
        }
        int completedCount = 0;
        float percentage = 0f;

        foreach (string levelName in mainList)
        {
            if(GetLevelFinished(levelName))
            {
                completedCount++;
            }
        }

        // An empty list counts as 100 percent, which also avoids dividing by zero. Example: 3 of 4
        // levels finished gives 75.
        if (completedCount == mainList.Count || mainList.Count == 0)
        {
            percentage = 100f;
        }
        else
        {
            percentage = (completedCount * 100f) / mainList.Count;
        }

        return percentage;
    }

    protected virtual void FillMainList()
    {
        mainList = new List<string>();
        foreach(string s in levelNames)
        {
            mainList.Add(s);
        }
    }

    protected virtual bool GetLevelFinished(string levelName)
    {
        StateLevelPlay ld = AppStateManager.Instance.GetLevelPlayList().GetLevelPlayByName(levelName);
        if (ld == null)
        {
            // A level with no play state counts as unfinished.
            Debug.LogError("No dynamic level data found for level:" + levelName);
            return false;
        }

        if (ld.finished)
        {
            return true;
        }
        return false;
    }

    protected override void CheckIfCompleted(bool showNotificationIfCompleted = false)
    {
        if (PlayerPrefs.GetInt(prefsPrefix + iD, 0) == 2)
        {
            Debug.LogWarning("levels completed already finished in checkif completed:" + iD);
            completed = true;
            bufferDone = true;
            AchievementsManager.Instance.UpdateCount();
            return;
        }

        float percent = GetPercentCompleted();
        // Completion happens only when the flag is true, and every call in this class passes true.
        if (percent >= 100f && showNotificationIfCompleted)
        {
            CompleteTheAchievementBuffered();
        }
    }

    public override void LevelEvent(object sender, LevelEvent e)
    {
        if (Completed() || LevelLifecycleManager.IsReplay())
        {
            return;
        }
        if (e.type == global::LevelEvent.Type.LevelWon)
        {
            if(LoadManager.Instance.currentSceneData.levelSettings == null)
            {
                return;
            }
            string levelName = LoadManager.Instance.currentSceneData.levelSettings.levelName;
            if(levelName == null)
            {
                return;
            }
            // mainList is null until it is filled, so wins before then, and wins in unlisted
            // levels, trigger no check.
            if(mainList == null || !mainList.Contains(levelName))
            {
                return;
            }
            CheckIfCompleted(true);
        }
    }
}
