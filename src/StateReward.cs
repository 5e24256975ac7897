/*
 * Holds one reward grant from the API and converts it to and from ApiStructures.Reward. The type
 * strings become enums through StateItem, StateUserBox, StateCurrency and the reward-type
 * converters here. CreateFromReward constructs an instance and runs Fill.
 */
using UnityEngine;

public class StateReward
{

  public int id;
  public StateItemType itemType;
  public StateCurrencyType currencyType;
  public StateBoxType boxType;
  public StateRewardType rewardType;
  /// <summary>
  /// Kept as the raw id string from the API, with no lookup into the skin list.
  /// </summary>
  public string skinId;
  public float expireDuration;
  public int quantity;

  public StateReward ()
  {
    Init ();
  }

  #region Convert

  /// <summary>
  /// Inverse of GetTypeFromString for the five known kinds. Undefined maps to an empty string, and
  /// any unknown string maps back to Undefined.
  /// </summary>
  public static string GetStringFromType (StateRewardType type)
  {
    switch (type) {
      case StateRewardType.LevelFinish:
        return "level_finish";
      case StateRewardType.LevelFinishVideoWatch:
        return "level_finish_video_watch";
      case StateRewardType.DailyRewardVideoWatch:
        return "daily_reward_video_watch";
      case StateRewardType.FirstTimeReward:
        return "first_time_reward";
      case StateRewardType.ArenaRefundVideoWatch:
        return "arena_refund_video_watch";
      default:
        return string.Empty;
    }
  }

  public static StateRewardType GetTypeFromString (string type)
  {
    switch (type) {
      case "level_finish":
        return StateRewardType.LevelFinish;
      case "level_finish_video_watch":
        return StateRewardType.LevelFinishVideoWatch;
      case "daily_reward_video_watch":
        return StateRewardType.DailyRewardVideoWatch;
      case "first_time_reward":
        return StateRewardType.FirstTimeReward;
      case "arena_refund_video_watch":
        return StateRewardType.ArenaRefundVideoWatch;
      default:
        return StateRewardType.Undefined;
    }
  }

  #endregion

  #region Init

  void Init ()
  {
    if (AppStateManager.DEBUG_MODE) {
      DebugInit ();
    }
  }

  void DebugInit ()
  {

  }

  #endregion

  #region Setters

  public void Fill (ApiStructures.Reward s)
  {
    id = s.id;
    itemType = StateItem.GetTypeFromString(s.item_type);
    // The box type is read from a nested object, so the API reward must carry a box even when the
    // reward is not a box.
    boxType = StateUserBox.GetTypeFromString(s.box.type);
    rewardType = GetTypeFromString (s.rewardable_type);
    currencyType = StateCurrency.GetTypeFromString (s.currency_type);
    skinId = s.skin_id;
    expireDuration = s.expire_duration;
    quantity = s.quantity;
  }

  public ApiStructures.Reward GetApiReward ()
  {
    ApiStructures.Reward reward = new ApiStructures.Reward ();
    reward.id = id;
    reward.item_type = StateItem.GetStringFromType(itemType);
    // A new Box is created here because the box type lives inside it, which matches the nested
    // read in Fill.
    reward.box = new ApiStructures.Box();
    reward.box.type = StateUserBox.GetStringFromType(boxType);
    reward.rewardable_type = GetStringFromType (rewardType);
    reward.currency_type = StateCurrency.GetStringFromType (currencyType);
    reward.skin_id = skinId;
    reward.expire_duration = expireDuration;
    reward.quantity = quantity;
    return reward;
  }

  public static StateReward CreateFromReward (ApiStructures.Reward s)
  {
    StateReward e = new StateReward ();
    e.Fill (s);
    return e;
  }
	
	#endregion	
}
