/*
 * Counts checkpoint activations, coin pickups, deaths and grapple starts in four PlayerPrefs
 * counters while playing non-cutscene, non-replay levels. It buffers completion once all four
 * reach their targets. PlayerEvent raises the counters and checks after each event.
 */
using UnityEngine;

class MysteryAchievement : AchievementBase
{
    string keyGold = "HA.a";
    string keyDeath = "HA.b";
    string keyRespawned = "HA.c";
    string keyGrappled = "HA.d";

    public override void Init()
    {
        iD = "MysteryAchievement";
        CheckIfCompleted();
    }

    /// <summary>
    /// This parameterless overload is the one that Init and PlayerEvent call, not the base virtual
    /// method.
    /// </summary>
    private void CheckIfCompleted()
    {
        if (PlayerPrefs.GetInt(prefsPrefix + iD, 0) == 2)
        {
            completed = true;
            bufferDone = true;
            AchievementsManager.Instance.UpdateCount();
            return;
        }

        // The targets are 1000 coins, 50 deaths, 100 checkpoint activations and 100 grapple
        // starts; the first unmet target returns early.
        int goldTarget = 1000;
        int deathsTarget = 50;
        int respawnsTarget = 100;
        int grappledTarget = 100;

        int goldCurr = PlayerPrefs.GetInt(keyGold, 0);
        int deathCurr = PlayerPrefs.GetInt(keyDeath, 0);
        int respawnsCurr = PlayerPrefs.GetInt(keyRespawned, 0);
        int grappleCurr = PlayerPrefs.GetInt(keyGrappled, 0);

        if(goldCurr < goldTarget)
        {
            return;
        }
        if(deathCurr < deathsTarget)
        {
            return;
        }
        if(respawnsCurr < respawnsTarget)
        {
            return;
        }
        if(grappleCurr < grappledTarget)
        {
            return;
        }

        CompleteTheAchievementBuffered();
        ResetProgress();

    }

    private void AddCounter(string key)
    {
        // Reads, adds one and writes back; a missing key starts at 0.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
    }

    public override void PlayerEvent(object sender, PlayerEvent e)
    {
        // Scene data is checked for null first because the next condition reads
        // levelSettings.isCutscene.
        if(LoadManager.Instance.currentSceneData == null || 
            LoadManager.Instance.currentSceneData.levelSettings == null)
        {
            return;
        }
        if(LoadManager.Instance.currentSceneData.levelSettings.isCutscene ||
            Completed() ||
            LevelLifecycleManager.IsReplay())
        {
            return;
        }

        if (e.type == global::PlayerEvent.Type.CheckPointActivated)
        {
            AddCounter(keyRespawned);
        }
        else if (e.type == global::PlayerEvent.Type.CoinPickup)
        {
            AddCounter(keyGold);
        }
        else if (e.type == global::PlayerEvent.Type.PlayerDied)
        {
            AddCounter(keyDeath);
        }
        else if(e.type == global::PlayerEvent.Type.PlayerGrappleStart)
        {
            AddCounter(keyGrappled);
        }
        // Runs after every player event, including types that change no counter.
        CheckIfCompleted();
    }

    public override void ResetProgress()
    {
        // Clears the four counters as well as the stored status.
        base.ResetProgress();
        PlayerPrefs.DeleteKey(keyGold);
        PlayerPrefs.DeleteKey(keyDeath);
        PlayerPrefs.DeleteKey(keyRespawned);
        PlayerPrefs.DeleteKey(keyGrappled);
    }
}
