/*
 * Stores key-value settings and exposes typed getters. Each getter takes the first setting with
 * its key and falls back to a built-in default when the key is absent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StateSettingsList
{
    public List<StateSetting> settings;
    
    public void Init()
    {
        settings = new List<StateSetting>();
        if (AppStateManager.DEBUG_MODE)
            DebugInit();
    }

    void DebugInit()
    {
    }

    /// <summary>
    /// Stored by reference. The getters need a non-null list, so Init or this method must run
    /// first.
    /// </summary>
    public void SetSettings(List<StateSetting> inSettings)
    {
        settings = inSettings;
       
    }
    
    /// <summary>
    /// When a key appears more than once, only the first setting counts, here and in every getter
    /// below.
    /// </summary>
    public float GetParTimeMultiplier()
    {
        StateSetting setting = settings.FirstOrDefault(s => s.key == "daily_challenge_par_time_multiplier");
        if (setting != null) {
            return setting.GetFloatValue();
        }
        return 0.2f;
    }
    
    public float GetSkinDivider()
    {
        StateSetting setting = settings.FirstOrDefault(s => s.key == "duplicate_skin_divider");
        if (setting != null) {
            return setting.GetFloatValue();
        }
        return 5.0f;
    }
    
    /// <summary>
    /// Falls back to an empty array rather than null, so callers can iterate without a null check.
    /// </summary>
    public int[] GetLevelList()
    {
        StateSetting setting = settings.FirstOrDefault(s => s.key == "level_set");
        if (setting != null) {
            return setting.GetIntArrayValue();
        }
        return new int[]{};
    }
    
    public int[] GetDailyRewardHours()
    {
        StateSetting setting = settings.FirstOrDefault(s => s.key == "client_daily_reward_hours");
        if (setting != null) {
            return setting.GetIntArrayValue();
        }
        return new int[]{0,6,12,18};
    }
    
    public int GetEpicStepValue()
    {
        StateSetting setting = settings.FirstOrDefault(s => s.key == "client_epic_step");
        if (setting != null) {
            return setting.GetIntValue();
        }
        return 4;
    }
    
    public int GetArenaPriceBaseValue()
    {
        StateSetting setting = settings.FirstOrDefault(s => s.key == "client_arena_price_step");
        if (setting != null) {
            return setting.GetIntValue();
        }
        return 2;
    }
}
