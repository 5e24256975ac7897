/*
 * Holds the signed-in player's profile, experience progress, device and friends, and converts them
 * to and from ApiStructures.User. Init creates the nested objects and lists first, so Fill can
 * write into metadata and device without null checks. The updaters change local fields, call
 * ZenririoNetworkManager and then call AppStateManager.SaveAppState to store the result.
 * Experience tiers arrive one at a time through UpdateXP and are cached in experienceInfos, where
 * GetTierInfo reads them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class StateUser
{
  public int id;
  public string name;
  public string appleId;
  public string fbId;
  public string googleId;
  public string country;
  public string lastIp;
  public string firstName;
  public string lastName;
  public string email;
  public string timeZone;
  public int xpPoints;
  public int xpLevel;
  public UserMetadata metadata;
  public StateDevice device;
  public List<StateFriend> friends;
  public List<UserExperienceInfo> experienceInfos;
  public string countryName;

  public StateUser ()
  {
    Init ();
  }

  #region Init

  void Init ()
  {
    device = new StateDevice ();
    metadata = new UserMetadata ();
    friends = new List<StateFriend> ();
    experienceInfos = new List<UserExperienceInfo> ();

    if (AppStateManager.DEBUG_MODE) {
      DebugInit ();
    }
  }

  void DebugInit ()
  {

  }

  #endregion

  #region Getters

  /// <summary>
  /// Adds a tier only if no tier with that level is stored, so the first range received for a level
  /// is kept and later ones for the same level are ignored.
  /// </summary>
  void UpdateTierInfo (ApiStructures.UserExperienceTier tier)
  {
    UserExperienceInfo expInfo = new UserExperienceInfo ();
    expInfo.high = tier.hi;
    expInfo.low = tier.lo;
    expInfo.level = tier.level;
    if (experienceInfos == null) {
      experienceInfos = new List<UserExperienceInfo> ();
    }
    if (!experienceInfos.Exists (e => e.level == expInfo.level)) {
      experienceInfos.Add (expInfo);
    }
  }

  /// <summary>
  /// Returns null when no tier for the current level has been received yet.
  /// </summary>
  public UserExperienceInfo GetTierInfo ()
  {
    if (experienceInfos == null) {
      experienceInfos = new List<UserExperienceInfo> ();
    }
    return experienceInfos.FirstOrDefault (e => e.level == xpLevel);
  }

  #endregion

  #region Updaters

  public void UpdateXP (ApiStructures.UserExperience exp)
  {
    // A level change triggers a refresh of the user's boxes, with no callbacks, before the new
    // level is stored.
    if (xpLevel != exp.xp_level) {
      ZenririoNetworkManager.Instance.GetUserBoxes (null, null);
    }
    xpLevel = exp.xp_level;
    xpPoints = exp.xp_points;
    UpdateTierInfo (exp.meta.tier);
    AppStateManager.Instance.SaveAppState ();
  }

  public void SaveFriends (List<StateFriend> inFriends)
  {
    friends = inFriends;
    AppStateManager.Instance.SaveAppState ();
  }

  /// <summary>
  /// The callback takes (success, second flag, user). An empty id returns (false, false, null)
  /// without changing fbId or contacting the server.
  /// </summary>
  public void UpdateFacebookId (string facebookId, Action<bool, bool, StateUser> complete = null)
  {
    if (string.IsNullOrEmpty (facebookId)) {
      if (complete != null) {
        complete (false, false, null);
      }
      return;
    }
    // Set before the request and not restored if the request fails.
    fbId = facebookId;
    ZenririoNetworkManager.Instance.apiUser.PutUser ((User, success) => {
      if (success) {
        if (complete != null) {
          complete (true, false, null);
        }
        var email = string.Empty;
        if (SPFacebook.Instance.userInfo != null) {
          email = SPFacebook.Instance.userInfo.Email;  
        }
        AdjustManager.TrackFacebook(facebookId, email);
      } else {
        if (complete != null) {
          // The second flag is true only when the failed request still returned a user with a
          // positive id, and that user is passed along.
          if (User != null && User.id > 0) {
            complete (false, true, User);
          } else {
            complete (false, false, null);
          }
        }
      }
      // Saved after both outcomes.
      AppStateManager.Instance.SaveAppState ();
    }, this, true);
  }

  #endregion

  #region Setters

  /// <summary>
  /// Only this overload fills device; the single-argument Fill leaves device unchanged.
  /// </summary>
  public void Fill (ApiStructures.User u, ApiStructures.Device d)
  {
    Fill (u);
    device.Fill (d);
  }

  /// <summary>
  /// Goes through GetApiUser, so only the fields that method writes reach this instance.
  /// </summary>
  public void UpdateUser (StateUser u)
  {
    Fill (u.GetApiUser ());
  }

  public void Fill (ApiStructures.User u)
  {
    id = u.id;
    name = u.name;
    appleId = u.apple_id;
    fbId = u.fb_id;
    googleId = u.google_id;
    country = u.country_code;
    countryName = u.country_name;
    lastIp = u.last_ip;
    firstName = u.first_name;
    lastName = u.last_name;
    email = u.email;
    timeZone = u.time_zone;
    xpPoints = u.xp_points;
    xpLevel = u.xp_level;
    metadata.Fill(u.metadata);
  }

  /// <summary>
  /// Leaves metadata, device and friends out of the result.
  /// </summary>
  public ApiStructures.User GetApiUser ()
  {
    ApiStructures.User u = new ApiStructures.User ();
    u.id = id;
    u.name = name;
    u.apple_id = appleId;
    u.fb_id = fbId;
    u.google_id = googleId;
    u.country_code = country;
    u.country_name = countryName;
    u.last_ip = lastIp;
    u.first_name = firstName;
    u.last_name = lastName;
    u.email = email;
    u.time_zone = timeZone;
    u.xp_points = xpPoints;
    u.xp_level = xpLevel;
    return u;
  }

  #endregion

  #region Classes

  [System.Serializable]
  public class UserExperienceInfo
  {
    public int low;
    public int high;
    public int level;
  }

  [System.Serializable]
  public class UserMetadata
  {
    public StateSkin skin;

    public UserMetadata ()
    {
      skin = new StateSkin ();
    }

    public void Fill(ApiStructures.UserMetadata u)
    {
      skin.Fill(u.skin);
    }
  }

  #endregion

}
