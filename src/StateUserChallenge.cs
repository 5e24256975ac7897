/*
 * Holds one challenge given to the player on a level and converts it to and from
 * ApiStructures.UserChallenge, turning the challenge kind into an enum and the status into a bool.
 */
using UnityEngine;

public class StateUserChallenge
{

  public int id;
  public StateChallengeType type;
  public StateLevel level;
  public bool status;

  public StateUserChallenge ()
  {
    Init ();
  }

  #region Convert

  public static string GetStringFromType (StateChallengeType type)
  {
    switch (type) {
      case StateChallengeType.AllCoins:
        return "all_coins";
      case StateChallengeType.SuperParTime:
        return "super_par_time";
      default:
        return string.Empty;
    }
  }

  public static StateChallengeType GetTypeFromString (string type)
  {
    switch (type) {
      case "all_coins":
        return StateChallengeType.AllCoins;
      case "super_par_time":
        return StateChallengeType.SuperParTime;
      default:
        return StateChallengeType.Undefined;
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

  public void Fill (ApiStructures.UserChallenge u)
  {
    id = u.id;
    // Reads the type from the nested challenge object, so that object must be present.
    type = GetTypeFromString (u.challenge.type);
    level = StateLevel.CreateFromLevel (u.level);
    // Only "active" counts as true; any other status, including unknown ones, becomes false.
    status = u.status == "active";
  }

  public ApiStructures.UserChallenge GetApiUserChallenge()
  {
    ApiStructures.UserChallenge uc = new ApiStructures.UserChallenge ();
    uc.id = id;
    uc.level = level.GetApiLevel ();
    uc.challenge = new ApiStructures.Challenge ();
    uc.challenge.type = GetStringFromType (type);
    // False is always written as "finished", so a status other than "active" or "finished" comes
    // back as "finished".
    uc.status = status ? "active" : "finished";
    return uc;
  }

  public static StateUserChallenge CreateFromUserChallenge (ApiStructures.UserChallenge s)
  {
    StateUserChallenge e = new StateUserChallenge ();
    e.Fill (s);
    return e;
  }
	
	#endregion

}
