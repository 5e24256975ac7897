/*
 * Holds one box owned by the player, with its type, item count and opened flag, and converts it to
 * and from ApiStructures.UserBox. The two converters turn box kinds into the server's strings and
 * back. Open asks the server to open the box. On success it refills this instance from the answer,
 * tells the inventory its box list changed and saves app state, in that order, before it passes
 * the response to the caller.
 */
using UnityEngine;
using System;

[System.Serializable]
public class StateUserBox
{

	public int id;
	public bool opened;
	public StateBoxType type;
  public int itemCount;

  #region Constructors

  /// <summary>
  /// Sets only the type; id, itemCount and opened keep their defaults.
  /// </summary>
  public StateUserBox (StateBoxType inType)
  {
    type = inType;
    Init ();
  }

  public StateUserBox ()
  {
    Init ();
  }

  #endregion

  #region Convert

  /// <summary>
  /// Inverse of GetTypeFromString over the thirteen named kinds. Undefined gives an empty string,
  /// and any unknown string reads back as Undefined.
  /// </summary>
  public static string GetStringFromType (StateBoxType type)
  {
    switch (type) {
      case StateBoxType.DailyReward:
        return "daily";
      case StateBoxType.Level2Box:
        return "second_level_box";
      case StateBoxType.NormalBox:
        return "normal_level_box";
      case StateBoxType.EpicBox:
        return "epic_level_box";
      case StateBoxType.FirstYellow:
        return "first_time_yellow";
      case StateBoxType.FirstRed:
        return "first_time_red";
      case StateBoxType.FirstGreen:
        return "first_time_green";
      case StateBoxType.FirstBlue:
        return "first_time_blue";
      case StateBoxType.ArenaTier1:
        return "arena_tier_1";
      case StateBoxType.ArenaTier2:
        return "arena_tier_2";
      case StateBoxType.ArenaTier3:
        return "arena_tier_3";
      case StateBoxType.ArenaTier4:
        return "arena_tier_4";
      case StateBoxType.ArenaTier5:
        return "arena_tier_5";
      default:
        return string.Empty;
    }
  }

  public static StateBoxType GetTypeFromString (string type)
  {
    switch (type) {
      case "daily":
        return StateBoxType.DailyReward;
      case "second_level_box":
        return StateBoxType.Level2Box;
      case "normal_level_box":
        return StateBoxType.NormalBox;
      case "epic_level_box":
        return StateBoxType.EpicBox;
      case "first_time_yellow":
        return StateBoxType.FirstYellow;
      case "first_time_red":
        return StateBoxType.FirstRed;
      case "first_time_green":
        return StateBoxType.FirstGreen;
      case "first_time_blue":
        return StateBoxType.FirstBlue;
      case "arena_tier_1":
        return StateBoxType.ArenaTier1;
      case "arena_tier_2":
        return StateBoxType.ArenaTier2;
      case "arena_tier_3":
        return StateBoxType.ArenaTier3;
      case "arena_tier_4":
        return StateBoxType.ArenaTier4;
      case "arena_tier_5":
        return StateBoxType.ArenaTier5;
      default:
        return StateBoxType.Undefined;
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

  #region Updaters

  public void Open (Action<ApiUserBox.BoxOpenResponse, bool> onComplete)
  {
    // The server result is applied only on success, but onComplete runs in both cases with the
    // response and the success flag.
    ZenririoNetworkManager.Instance.apiUserBox.OpenUserBox ((res, success) => {
      if (success) {
        Fill (res.box);
        // The box is refilled before the inventory is notified, so the inventory sees the new
        // opened state.
        AppStateManager.Instance
                       .GetInventory ()
                       .OnBoxesListUpdate ();
        AppStateManager.Instance.SaveAppState ();
      }
      onComplete (res, success);
    }, this);
  }

  #endregion

  #region Setters

  public void Fill (ApiStructures.UserBox u)
  {
    id = u.id;
    type = GetTypeFromString (u.box.type);
    // Opened is derived from whether the server sent an opening time; any non-empty opened_at
    // counts.
    opened = !string.IsNullOrEmpty (u.opened_at);
    itemCount = u.box.item_count;
  }

  /// <summary>
  /// No opening time is written, so running the result back through Fill gives opened as false.
  /// </summary>
  public ApiStructures.UserBox GetApiUserBox ()
  {
    ApiStructures.UserBox b = new ApiStructures.UserBox ();
    b.id = id;
    b.box = new ApiStructures.Box ();
    b.box.type = GetStringFromType (type);
    b.box.item_count = itemCount;
    return b;
  }

  public static StateUserBox CreateFromUserBox (ApiStructures.UserBox u)
  {
    StateUserBox e = new StateUserBox ();
    e.Fill (u);
    return e;
  }
	
	#endregion	
}
