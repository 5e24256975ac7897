/*
 * Stores the reward list handed to SetRewards and looks rewards up by type, returning either the
 * first match (or null) or all matches.
 */
using System.Collections.Generic;
using System.Linq;

public class StateRewardList
{
    public List<StateReward> rewards;
    
    public void Init()
    {
        rewards = new List<StateReward>();
        if (AppStateManager.DEBUG_MODE)
            DebugInit();
    }

    void DebugInit()
    {
    }

    /// <summary>
    /// Stores the reference. Init or this method must run before any lookup, since the lookups
    /// dereference the list.
    /// </summary>
    public void SetRewards(List<StateReward> inRewards)
    {
        rewards = inRewards;
    }

    public StateReward GetRewardByRewardType(StateRewardType rewardType)
    {
        return rewards.FirstOrDefault(r => r.rewardType == rewardType);
    }
    
    public List<StateReward> GetRewardsByRewardType(StateRewardType rewardType)
    {
        return rewards.FindAll(r => r.rewardType == rewardType);
    }
}
