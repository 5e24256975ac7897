/*
 * Collects the AchievementBase components under this object at Start, initialises them, and routes
 * level, player and game events from LevelManager and EventManager to the achievements still
 * active. originalList keeps every achievement for counts and listing. activeList loses those
 * whose Completed() is true, and their GameObjects are deactivated. Pending buffered completions
 * are flushed at startup and whenever a level ends. UpdateCount rebuilds the per-rarity totals,
 * and achievements also call it after they change state. Queued GameCenter messages are only
 * logged when drained.
 */
using System.Collections.Generic;
using UnityEngine;

public enum AchievementRarity
{
    Common,
    Rare,
    Epic
}

public enum AchievementCategory
{
    group1,
    group2,
    group3,
    group4,
    group5,
    group6,
    group7
}

/// <summary>
/// Inspector pairing of a category with a display name, searched by GetCategoryName.
/// </summary>
[System.Serializable]
public class CategoryNameLink
{
    public AchievementCategory category;
    public string name;
}

public class AchievementsManager : SingletonBase<AchievementsManager>
{
    private int commonTotal;
    private int commonFinished;
    private int rareTotal;
    private int rareFinished;
    private int epicTotal;
    private int epicFinished;
    private int allTotal;
    private int allCompleted;
    /// <summary>
    /// Every achievement found at Start, including completed and deactivated ones; only activeList
    /// is pruned.
    /// </summary>
    private List<AchievementBase> originalList = new List<AchievementBase>();
    /// <summary>
    /// Achievements that receive events; pruned by CheckAchievemntsFinished and rebuilt by
    /// ResetAllAchievements.
    /// </summary>
    private List<AchievementBase> activeList = new List<AchievementBase>();
    private Queue<GameCenterMessageHolder> messageQueue = new Queue<GameCenterMessageHolder>();

    public List<CategoryNameLink> categoryNames = new List<CategoryNameLink>();
    
    private void Start()
    {
        InitAllAchievments();
    }

    private void InitAllAchievments()
    {
        // Without includeInactive, GetComponentsInChildren skips inactive GameObjects, so
        // achievements already disabled here are never registered.
        var achievs = GetComponentsInChildren<AchievementBase>();
        foreach (var achiev in achievs)
        {
            originalList.Add(achiev);
        }
        activeList = new List<AchievementBase>(originalList);

        // Init must run before the pruning below because it loads the stored status that
        // Completed() reads. The pruning runs before the flush, so achievements finished by the
        // flush stay in activeList until the next GameStart.
        foreach (var achiev in activeList)
        {
            achiev.Init();
        }

        CheckAchievemntsFinished();
        DoBufferFinish();
        ShowMessageQueue();
        UpdateCount();
    }

    private void OnEnable()
    {
        // Skips subscribing when enabled outside play mode, and OnDisable mirrors the check so
        // only listeners that were added get removed.
        if (!Application.isPlaying)
        {
            return;
        }

        LevelManager.AddLevelEventListener(LevelEventRecieved);
        EventManager.AddPlayerEventListener(PlayerEventRecieved);
        EventManager.AddGameEventsListener(GameEventRecieved);
    }
    private void OnDisable()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
        EventManager.RemovePlayerEventListener(PlayerEventRecieved);
        EventManager.RemoveGameEventsListener(GameEventRecieved);
    }

    private void ShowMessageQueue()
    {
        while(messageQueue.Count > 0)
        {
            GameCenterMessageHolder msg = messageQueue.Dequeue();
            Debug.LogWarning("Gamecenter show msg:" + msg.title + "::" + msg.text);
        }
    }

    void CheckAchievemntsFinished()
    {
        // Iterates a copy because removing from activeList inside its own foreach would throw.
        foreach(var achiev in new List<AchievementBase>(activeList))
        {
            if (achiev.Completed())
            {
                activeList.Remove(achiev);
                achiev.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateCount()
    {
        // Counts are rebuilt from zero over originalList on each call. For example, three Common
        // achievements with one fully done give commonTotal 3 and commonFinished 1. allTotal
        // counts every achievement whatever its rarity.
        commonTotal = commonFinished = rareTotal = rareFinished = epicTotal = epicFinished = allTotal = allCompleted = 0;
        foreach (var achiev in originalList)
        {
            switch (achiev.GetRarity())
            {
                case AchievementRarity.Common:
                    commonTotal++;
                    if (achiev.Completed())
                    {
                        commonFinished++;
                    }
                    break;
                case AchievementRarity.Rare:
                    rareTotal++;
                    if (achiev.Completed())
                    {
                        rareFinished++;
                    }
                    break;
                case AchievementRarity.Epic:
                    epicTotal++;
                    if (achiev.Completed())
                    {
                        epicFinished++;
                    }
                    break;
                default:
                    break;
            }
            allTotal++;
            if (achiev.Completed())
            {
                allCompleted++;
            }
        }
    }

    private void DoBufferFinish()
    {
        // Each achievement checks its own stored status, so only those at status 1 do anything
        // here.
        foreach (var achiev in activeList)
        {
            achiev.CompleteBufferedAchievement();
        }
    }

    private void LevelEventRecieved(object sender, LevelEvent e)
    {

        if (activeList == null)
        {
            return;
        }

        foreach (var achiev in activeList)
        {
            achiev.LevelEvent(sender, e);
        }

        // Achievements see the event before the flush below, so one buffered on LevelWon is
        // finished within the same event.
        if (e.type == LevelEvent.Type.GameStart)
        {
            // Drops achievements that finished during the previous level, so they stop receiving
            // events.
            CheckAchievemntsFinished();
        }
        else if (
            e.type == LevelEvent.Type.LevelLost ||
            e.type == LevelEvent.Type.LevelWon ||
            e.type == LevelEvent.Type.LevelExit ||
            e.type == LevelEvent.Type.ReplayFinished ||
            e.type == LevelEvent.Type.StopLevel
            )
        {
            DoBufferFinish();
            ShowMessageQueue();
        }
    }

    private void PlayerEventRecieved(object sender, PlayerEvent e)
    {
        foreach(var achiev in activeList)
        {
            achiev.PlayerEvent(sender, e);
        }
    }

    private void GameEventRecieved(object sender, GameEvent e)
    {
        foreach (var achiev in activeList)
        {
            achiev.GameEventRecieved(sender, e);
        }
    }

    public void ResetAllAchievements()
    {
        foreach(var achiev in originalList)
        {
            achiev.ResetProgress();
            achiev.gameObject.SetActive(true);
        }
        // Every achievement rejoins event routing after its progress is cleared.
        activeList = new List<AchievementBase>(originalList);
        UpdateCount();
    }

    public void EnqueueMessage(GameCenterMessageHolder msg)
    {
        messageQueue.Enqueue(msg);
    }

    public List<AchievementBase> GetAchievementList()
    {
        return originalList;
    }

    public int GetAllCount()
    {
        return allTotal;
    }

    public int GetAllCompleted()
    {
        return allCompleted;
    }

    public int GetCommonCount()
    {
        return commonTotal;
    }

    public int GetCommonCompleted()
    {
        return commonFinished;
    }

    public int GetRareCount()
    {
        return rareTotal;
    }

    public int GetRareCompleted()
    {
        return rareFinished;
    }

    public int GetEpicCount()
    {
        return epicTotal;
    }

    public int GetEpicCompleted()
    {
        return epicFinished;
    }

    public string GetCategoryName(AchievementCategory category)
    {
        // The first matching link wins, and a category with no link gets the fixed fallback name.
        foreach(var link in categoryNames)
        {
            if(link.category == category)
            {
                return link.name;
            }
        }
        return "GROUP";
    }
}
