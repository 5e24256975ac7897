/*
 * Holds the player's per-level progress records and keeps them in step with lists that arrive from
 * elsewhere, carrying replays and animation flags over from existing records by id. Every SetList
 * or ReInit ends with SetCutscenes and then CleanUp, so cutscene flags match Data.cutsceneNames
 * and records whose level name has no level data entry are dropped. Navigation, unlocking and win
 * saving all work on a copy ordered by sequence. Saving a win sends the record through the network
 * manager, and its callback either unlocks the next record or raises the unlock-fail event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class StateLevelPlayList
{
    #region EVENTS

    /// <summary>
    /// The delegate backing fields are marked NonSerialized, so serializers that honor the
    /// attribute skip the subscribers.
    /// </summary>
    [field: NonSerialized]
    private event Action<StateLevelPlay> OnLevelUnlock;
    [field: NonSerialized]
    private event Action<StateLevelPlay> OnUnlockFail;

    /// <summary>
    /// Set by OnNextLevelUnlockFail to the record whose unlock failed and cleared at each
    /// SaveWinOnLevel. It is not serialized, so it does not outlive a save.
    /// </summary>
    [NonSerialized]
    public StateLevelPlay lastFailedUnlock 	= null;

    public void AddLevelUnlockListener(Action<StateLevelPlay> listener)
    {
        OnLevelUnlock += listener;
    }

    public void RemoveLevelUnlockListener(Action<StateLevelPlay> listener)
    {
        OnLevelUnlock -= listener;
    }

    public void AddLevelUnlockFailListener(Action<StateLevelPlay> listener)
    {
        OnUnlockFail += listener;
    }
    
    public void RemoveLevelUnlockFailListener(Action<StateLevelPlay> listener)
    {
        OnUnlockFail -= listener;
    }
    
    private void OnNextLevelUnlock(StateLevelPlay play)
    {
        // Copying the delegate to a local before the null check means an unsubscribe between the
        // check and the call cannot leave a null to invoke.
        Action<StateLevelPlay> unlockHandler = OnLevelUnlock;
        if (unlockHandler != null)
        {
            unlockHandler(play);
        }
    }

    private void OnNextLevelUnlockFail(StateLevelPlay play)
    {
        // The failed target is stored before the listeners run, so a handler can already read
        // lastFailedUnlock.
        lastFailedUnlock = play;
        var unlockHandler = OnUnlockFail;
        if (unlockHandler != null)
        {
            unlockHandler(play);
        }
    }
    
    #endregion
    
    public List<StateLevelPlay> levelPlays;

    /// <summary>
    /// Must run before SetList, which reads levelPlays.Count and would throw on a null list.
    /// </summary>
    public void Init()
    {
        levelPlays = new List<StateLevelPlay>();

        if (AppStateManager.DEBUG_MODE)
            DebugInit();
    }

    void DebugInit()
    {
    }

    /// <summary>
    /// Reapplies the cutscene flags and the level-data filtering to the current records without
    /// merging any new list.
    /// </summary>
    public void ReInit()
    {
        //Update cutscene bool
        SetCutscenes();

        CleanUp();
    }
       
    /// <summary>
    /// On the first load (empty list) the incoming list is adopted as it is, by reference. After
    /// that, updatedList chooses between making the incoming list authoritative
    /// (ForcedUpdateLevelPlays) and keeping the local one (UpdateLevelPlays). SetCutscenes runs
    /// before CleanUp and both read play.level.name, so every record needs a non-null level.
    /// </summary>
    public void SetList(List<StateLevelPlay> inLevelPlays, bool updatedList = false)
    {
        if (levelPlays.Count == 0)
        {
            levelPlays = inLevelPlays;
        }
        else if (updatedList)
        {
            ForcedUpdateLevelPlays(inLevelPlays);
        }
        else
        {
            UpdateLevelPlays(inLevelPlays);
        }

        //Update cutscene bool
        SetCutscenes();

        CleanUp();
    }

    //if server list has changed label names, but id's stayed the same, we use the new labels, but adapt the infos from the old ones
    void ForcedUpdateLevelPlays(List<StateLevelPlay> inLevelPlays)
    {
        List<StateLevelPlay> newLevelPlays = new List<StateLevelPlay>();
        foreach (StateLevelPlay ilp in inLevelPlays)
        {
            if (ilp == null) continue;

            StateLevelPlay lp = levelPlays.FirstOrDefault(l => l.id == ilp.id);
            if (lp != null)
            {
                ilp.replay = lp.replay;
                ilp.levelInfoAnimationPlayed = lp.levelInfoAnimationPlayed;
            }

            newLevelPlays.Add(ilp);
        }

        levelPlays = newLevelPlays;
    }

    /// <summary>
    /// The local list stays authoritative. Each local record is swapped for the incoming record
    /// with the same id, which takes over replay and levelInfoAnimationPlayed; local-only records
    /// are kept, and incoming records with unknown ids are dropped. Example: local ids {1,2} and
    /// incoming ids {2,3} give the old record 1 and the new record 2.
    /// </summary>
    void UpdateLevelPlays(List<StateLevelPlay> inLevelPlays)
    {
        List<StateLevelPlay> newLevelPlays = new List<StateLevelPlay>();
        foreach (StateLevelPlay lp in levelPlays)
        {
            if (lp == null) continue;

            StateLevelPlay ilp = inLevelPlays.FirstOrDefault(l => l.id == lp.id);

            if (ilp != null)
            {
                ilp.replay = lp.replay;
                ilp.levelInfoAnimationPlayed = lp.levelInfoAnimationPlayed;

                newLevelPlays.Add(ilp);
            }
            else
            {
                newLevelPlays.Add(lp);
            }
        }

        levelPlays = newLevelPlays;
    }

    /// <summary>
    /// Adds an unlocked, locally built record for each level data entry that has no record of that
    /// name yet. Its sequence of 999 sorts it after records with lower sequences, and finished and
    /// stars come from the stored star flags.
    /// </summary>
    void SetCustomLevels()
    {
        IEnumerable levelData = Data.GetLevelDataList();                

        foreach (LevelDataEntry ld in levelData)
        {
            LevelDynamicData ldd = Data.GetLevelDynamicData(ld);

            if (GetLevelPlayByName(ld.levelName) == null)
            {
                StateLevelPlay lp = new StateLevelPlay();
                lp.finished = ldd.levelStars.star1ParTime;
                lp.unlocked = true;
                lp.isCutscene = ldd.isCutscene;
                lp.replayUnlocked = false;
                lp.sequence = 999;
                lp.level = new StateLevel();
                lp.level.name = ld.levelName;
                lp.level.coins = ld.coinCount;
                lp.stars = new bool[3]
                {
                    ldd.levelStars.star1ParTime,
                    ldd.levelStars.star2Coins,
                    ldd.levelStars.star3NoRespawn
                };

                // Wenn wir lokal einen neuen State anlegen, holen wir uns initial die Remote-Ziel-Zeit
                // So kann der User das Level direkt beenden, ohne auf den Server-Call warten zu müssen
                if (ldd.networkLevelBase != null)
                {
                    lp.time = ldd.networkLevelBase.winTime;
                }

                levelPlays.Add(lp);
            }
        }
    }

    /// <summary>
    /// Overwrites isCutscene on every record, so any flag set elsewhere is replaced by membership
    /// in Data.cutsceneNames.
    /// </summary>
    void SetCutscenes()
    {
        // Get List of Cutscene Levels defined in Data.cs
        foreach (StateLevelPlay play in levelPlays)
        {
            if(Data.cutsceneNames.Contains(play.level.name))
            {
                play.isCutscene = true;
            }
            else
            {
                play.isCutscene = false;
            }
        }
    }

    /// <summary>
    /// Builds a new list instead of removing in place. A record survives only when
    /// Data.GetLevelDataEntry returns an entry with a non-empty levelName.
    /// </summary>
    void CleanUp()
    {
        List<StateLevelPlay> newPlays = new List<StateLevelPlay>();

        // Sanitization Loop
        foreach (StateLevelPlay play in levelPlays)
        {
            LevelDataEntry ld = Data.GetLevelDataEntry(play.level.name);

            if (ld!=null && !string.IsNullOrEmpty(ld.levelName))
            {
                newPlays.Add(play);
            }
        }

        levelPlays = newPlays;
    }

    public List<StateLevelPlay> GetList()
    {
        return levelPlays;
    }

    /// <summary>
    /// Returns a new list on each call, and OrderBy is stable, so records with equal sequence keep
    /// their stored order. Changing the returned list leaves levelPlays alone, but its records are
    /// the same objects.
    /// </summary>
    public List<StateLevelPlay> GetOrderedList()
    {
        var orderedList = levelPlays.OrderBy(lp => lp.sequence).ToList<StateLevelPlay>();

        return orderedList;
    }

    /// <summary>
    /// Returns the first match or null; the name and sequence lookups below work the same way.
    /// </summary>
    public StateLevelPlay GetLevelPlayById(int id)
    {
        return levelPlays.FirstOrDefault(lp => lp.id == id);
    }

    public StateLevelPlay GetLevelPlayByName(string name)
    {
        return levelPlays.FirstOrDefault(lp => lp.level.name == name);
    }

    public StateLevelPlay GetLevelPlayBySequence(int seq)
    {
        return levelPlays.FirstOrDefault(lp => lp.sequence == seq);
    }

    /// <summary>
    /// Unlike UnlockLevelPlay, this saves the app state but raises no unlock event. An unknown name
    /// does nothing.
    /// </summary>
    public void UnlockLevelPlayLocalByName(string name)
    {
        StateLevelPlay lp = GetLevelPlayByName(name);
        if (lp != null)
        {
            lp.unlocked = true;
            SingletonBase<AppStateManager>.Instance.SaveAppState();
        }
    }
        
    /// <summary>
    /// Null input is ignored. The state is saved before listeners are notified, so the unlock is
    /// already saved when the handlers run.
    /// </summary>
    public void UnlockLevelPlay(StateLevelPlay levelPlay) {
        if (levelPlay != null) {
            levelPlay.unlocked = true;
            SingletonBase<AppStateManager>.Instance.SaveAppState();
       
            OnNextLevelUnlock(levelPlay);
        }
    }

    public void UnlockNextLevelPlay(StateLevelPlay levelPlay)
    {
        UnlockLevelPlay(GetNextLevelPlay(levelPlay));
    }

    /// <summary>
    /// The unlocked record with the highest sequence, or null when no record is unlocked.
    /// </summary>
    public StateLevelPlay GetLastUnlocked()
    {
        List<StateLevelPlay> orderedList = GetOrderedList();
         
        var lp = orderedList.LastOrDefault(l => l.unlocked);
        return lp;
    }
    
    /// <summary>
    /// True only when the first amount records in sequence order are all finished. Example: amount
    /// 3 with finished flags [true, true, false, ...] counts 2 and returns false. Having fewer than
    /// amount records also gives false, and amount 0 gives true.
    /// </summary>
    public bool FinishedLevelAmount(int amount)
    {
        List<StateLevelPlay> orderedList = GetOrderedList();
        if (orderedList.Count < amount)
        {
            return false;
        }

        int amountFinished = 0;
        for (int i = 0; i < amount; i++)
        {
            if (orderedList[i].finished)
                amountFinished++;
        }

        return amount == amountFinished;
    }

    /// <summary>
    /// Wraps around, so the record after the last in sequence is the first. A record that is not in
    /// the list has index -1 and yields the first record. An empty list throws
    /// DivideByZeroException from the modulo.
    /// </summary>
    public StateLevelPlay GetNextLevelPlay(StateLevelPlay levelPlay)
    {
        List<StateLevelPlay> orderedList = GetOrderedList();
        int index = orderedList.IndexOf(levelPlay);
        return  orderedList[(index + 1) % orderedList.Count];
    }

    /// <summary>
    /// Adding Count keeps the index non-negative. With 5 records, index 0 gives (5 + 0 - 1) % 5 =
    /// 4, the last record.
    /// </summary>
    public StateLevelPlay GetPrevLevelPlay(StateLevelPlay levelPlay)
    {
        List<StateLevelPlay> orderedList = GetOrderedList();
        int index = orderedList.IndexOf(levelPlay);
        return  orderedList[(orderedList.Count+ index -1) % orderedList.Count];
    }
    
    /// <summary>
    /// Because GetNextLevelPlay wraps, for the last record this reports whether the first record is
    /// locked.
    /// </summary>
    public bool IsNextLevelLocked(StateLevelPlay levelPlay)
    {
        StateLevelPlay nextLevelPlay = GetNextLevelPlay(levelPlay);
        return !nextLevelPlay.unlocked;
    }
    
    public bool IsPrevLevelLocked(StateLevelPlay levelPlay)
    {
        StateLevelPlay nextLevelPlay = GetPrevLevelPlay(levelPlay);
        return !nextLevelPlay.unlocked;
    }

    /// <summary>
    /// The id must match a record, because the overload dereferences it. This path always passes
    /// isCutscene false.
    /// </summary>
    public void SaveWinOnLevel(int id, float time, String replay, List<bool> stars)
    {
             
        StateLevelPlay levelPlay = GetLevelPlayById(id);
        SaveWinOnLevel(levelPlay, time, replay, stars, false);
    }

    /// <summary>
    /// Time and replay keep the best run. Once the record is finished, they are replaced only when
    /// the new time is less than or equal to the stored one, so a tie replaces the replay. Stars
    /// are replaced outright, not merged. After the local save, the record is sent with
    /// PutLevelPlay, and the callback decides whether the next record is unlocked.
    /// </summary>
    public void SaveWinOnLevel(StateLevelPlay level, float time, String replay, List<bool> stars, bool isCutscene = false)
    {
        if (level.finished)
        {
            if (level.time >= time) {
                level.time = time;
                level.replay = replay;
            }
        }
        else
        {
            level.time = time;
            level.replay = replay;
        }

        level.stars = stars.ToArray();
        level.finished = true;

		SingletonBase<AppStateManager>.Instance.SaveAppState();
        // Cleared before the request, so only this request's callback can set it again.
        lastFailedUnlock =  null;
        
        SingletonBase<ZenririoNetworkManager>.Instance.apiLevelPlay.PutLevelPlay((lp, success) =>
        {
            // Cutscene wins skip the finish info and play count updates. They only unlock the next
            // record or report the failure.
            if (isCutscene)
            {
                if (success)
                {
                    UnlockNextLevelPlay(level);
                }
                else
                {
                    OnNextLevelUnlockFail(GetNextLevelPlay(level));
                }
                return;
            }
            ZenririoNetworkManager.LevelFinishInformation finishInfo = SingletonBase<ZenririoNetworkManager>.Instance.levelFinishInfo;
            
            // Handle Unlock Retry in Error Popup
            if (success)
            {
                if (finishInfo != null)
                {
                    // The record returned by the server is stored in the network manager's finish
                    // info, which is then flagged as filled.
                    finishInfo.levelPlay = lp;
                    finishInfo.filledLevelPlay = true;
                }
                // Only playCount is copied from the response into the local record with the same
                // id.
                StateLevelPlay playedLevel = GetLevelPlayById(lp.id);
                if (playedLevel != null)
                {
                    playedLevel.playCount = lp.playCount;
                }
                Debug.Log(JsonUtility.ToJson(lp));
                // Unlocks the record after the one just won. For the last record in sequence, this
                // wraps to the first.
                UnlockNextLevelPlay(level);
            }
            else   // Handle Unlock Retry in Error Popup
            {
                 // On failure, the level finish is stopped first, and then the unlock-fail
                 // listeners receive the record that would have been unlocked.
                 SingletonBase<ZenririoNetworkManager>.Instance.StopLevelFinish();
                 OnNextLevelUnlockFail(GetNextLevelPlay(level));
            }
        }, level);
    }

    /// <summary>
    /// Level ids in sequence order, leaving out records whose level id is 0.
    /// </summary>
    public int[] GetLevelList()
    {
        var res = GetOrderedList().FindAll(l => l.level.id != 0).Select(l => l.level.id);

        return res.ToArray();
    }
    
    /// <summary>
    /// Unlocks in memory only. Unlike the unlock methods, it does not save the app state.
    /// </summary>
    public void DebugUnlockAll()
    {

        foreach (StateLevelPlay lp in levelPlays)
        {
            lp.unlocked = true;
        }
    }
    
    public void DebugLockAll()
    {
        foreach (StateLevelPlay lp in levelPlays)
        {
            lp.finished = false;
            lp.unlocked = false;
            lp.levelInfoAnimationPlayed = false;
            lp.stars = new bool[]{false, false, false};
        }

        // The lowest-sequence record is unlocked again so progress can restart. This step needs a
        // non-empty list.
        levelPlays.OrderBy(i => i.sequence).FirstOrDefault().unlocked = true;


    }   

}
