using System;
using UnityEngine;

/// <summary>
/// Install attribution and conversion tracking. No attribution service is linked, so the tracking
/// calls are written to the log, and the attribution holds what the game knows of the user.
/// </summary>
public static class AdjustManager
{
    static AttrInfo attrInfo;

    /// <summary>
    /// Null until UpdateInitialAttrInfo has run in this session.
    /// </summary>
    public static AttrInfo GetAttrInfo()
    {
        return attrInfo;
    }

    /// <summary>
    /// Seconds since 1970-01-01 UTC.
    /// </summary>
    public static long GetTimestamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Rebuilds the attribution from the current user and device.
    /// </summary>
    public static void UpdateInitialAttrInfo()
    {
        StateUser user = SingletonBase<AppStateManager>.Instance.GetUser();
        attrInfo = new AttrInfo();
        attrInfo.userid = user.id;
        attrInfo.country = user.country;
        attrInfo.email = user.email;
        attrInfo.facebook_id = user.fbId;
        attrInfo.platform = user.device.deviceType;
        attrInfo.os_version = user.device.osVersion;
        attrInfo.app_version = GlobalSettings.gameVersion;
        attrInfo.ts_creation = GetTimestamp().ToString();
    }

    public static void TrackRegistration()
    {
        Debug.Log("Attribution: registration of user " + attrInfo.userid);
    }

    public static void TrackFacebook(string facebookId, string email)
    {
        if (attrInfo != null)
        {
            attrInfo.facebook_id = facebookId;
            attrInfo.email = email;
        }
        Debug.Log("Attribution: facebook login " + facebookId);
    }

    public static void TrackRevenue(float amountEur, string transactionId, DateTime transactionDateUtc, string productId)
    {
        Debug.Log("Attribution: revenue " + amountEur + " EUR for " + productId + ", transaction " + transactionId + " at " + transactionDateUtc.ToString("o"));
    }

    /// <summary>
    /// After an account restore the attribution follows the restored user.
    /// </summary>
    public static void Restore()
    {
        UpdateInitialAttrInfo();
        Debug.Log("Attribution: restored user " + attrInfo.userid);
    }
}
