/*
 * Sends an authenticated PUT that either recovers an account or keeps the current one for a given
 * fbid, then reads the reply into a StateUser. RestoreUser and KeepUser differ only in the action
 * string, which selects the endpoint. The result reaches the caller's callback with true on
 * success, or null and false on failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ApiUserRestore : ApiBase
{
    /// <summary>
    /// Endpoint paths used by the "restore" and "keep" actions respectively.
    /// </summary>
    private string restoreUrlSuffix = "recover";
    private string keepUrlSuffx = "transfer-facebook";

    public ApiUserRestore() : base()
    {
        // Produces paths such as "recover?fb_id=123".
        urlSuffix = "{0}?fb_id={1}";
    }
    
    UnityWebRequest GetRequestObject(ApiCallType callType, string action, string fbid)
    {
        // Both candidate URLs are logged on every call, whichever action is chosen.
        Debug.Log(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, restoreUrlSuffix, fbid), versioned));
        Debug.Log(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, keepUrlSuffx, fbid), versioned));

        UnityWebRequest uwr;

        switch(action)
        {
            case "restore":
                uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, restoreUrlSuffix, fbid), versioned), "{}");
                break;
            case "keep":
                uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, keepUrlSuffx, fbid), versioned), "{}");
                break;
            // Any action other than "restore" goes to the keep endpoint.
            default:
                uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, keepUrlSuffx, fbid), versioned), "{}");
                break;
        }

        // Every branch sends "{}" as a JSON body with the token header.
        uwr.SetRequestHeader("Content-Type", "application/json");
        AddApiTokenHeader(uwr);

        return uwr;
    }

    StateUser HandleRequestResponse(UnityWebRequest uwr)
    {
        StateUser stateUser = new StateUser();

        ApiStructures.User uRes = JsonUtility.FromJson<ApiStructures.User>(uwr.downloadHandler.text);
        // Fill copies the parsed user record into a fresh StateUser.
        stateUser.Fill(uRes);

        return stateUser;
    }
    
    public void RestoreUser(System.Action<StateUser, bool> response, string fbid)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.PUT, "restore", fbid, response), () => { response(null, false); }));
    }

    public void KeepUser(System.Action<StateUser, bool> response, string fbid)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.PUT, "keep", fbid, response), () => { response(null, false); }));
    }

    IEnumerator CSendRequest(ApiCallType callType, string action, string fbid, System.Action<StateUser, bool> response)
    {
        UnityWebRequest uwr = GetRequestObject(callType, action, fbid);
        yield return uwr.SendWebRequest();
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponse(uwr), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }
}
