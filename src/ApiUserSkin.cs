/*
 * Reads all of the user's skins and updates a single skin over the REST API. PutUserSkin sends
 * only the skin's selected flag to "user-skins/{id}" and returns the server's version of that
 * skin. GetUserSkins fetches "user-skins" and converts every entry. Both start a coroutine that
 * builds the request with GetRequestObject, checks the reply with ZenririoNetwork.IsFailedRequest
 * and calls the callback with the result and true, or with null and false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiUserSkin : ApiBase
{
    public ApiUserSkin() : base()
    {
        urlSuffix = "user-skins{0}{1}";
    }

    /// <summary>
    /// Builds the PUT body; only the selected flag is copied, and a null skin leaves user_skin
    /// unset.
    /// </summary>
    string GetJsonPost(StateUserSkin skin)
    {
        ApiStructures.UserSkinRequest usreq = new ApiStructures.UserSkinRequest();

        if (skin != null)
        {
            usreq.user_skin = new ApiStructures.UserSkinPut();
            usreq.user_skin.selected = skin.selected;
        }

        return JsonUtility.ToJson(usreq);
    }

    /// <summary>
    /// GET ignores skin; any other call type builds a PUT and needs a non-null skin for its id.
    /// </summary>
    UnityWebRequest GetRequestObject(ApiCallType callType, StateUserSkin skin)
    {
        UnityWebRequest uwr;

        if (callType == ApiCallType.GET)
        {
            uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Empty, string.Empty), versioned));
        }
        else
        {
            // With "/" and id 7 the path becomes "user-skins/7".
            uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, "/", skin.id), versioned), GetJsonPost(skin));
            uwr.SetRequestHeader("Content-Type", "application/json");
        }
        AddApiTokenHeader(uwr);

        return uwr;
    }

    StateUserSkin HandleRequestResponse(UnityWebRequest uwr)
    {
        StateUserSkin stateUserSkin = new StateUserSkin();

        // A PUT reply is a single skin record, filled into a new StateUserSkin.
        ApiStructures.UserSkin usRes = JsonUtility.FromJson<ApiStructures.UserSkin>(uwr.downloadHandler.text);
        stateUserSkin.Fill(usRes);

        return stateUserSkin;
    }

    List<StateUserSkin> HandleRequestResponseForAll(UnityWebRequest uwr)
    {
        Debug.Log(uwr.downloadHandler.text);

        List<StateUserSkin> uss = new List<StateUserSkin>();

        ApiStructures.UserSkinsResponse response = JsonUtility.FromJson<ApiStructures.UserSkinsResponse>(uwr.downloadHandler.text);
        // A GET reply wraps the skins in a user_skins array, converted in server order.
        uss = response.user_skins.Select((ApiStructures.UserSkin us) => StateUserSkin.CreateFromUserSkin(us)).ToList();

        return uss;
    }
    
    public void PutUserSkin(System.Action<StateUserSkin, bool> response, StateUserSkin skin)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.PUT, response, skin), () => { response(null, false); }));
    }

    public void GetUserSkins(System.Action<List<StateUserSkin>, bool> response)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestForAll(ApiCallType.GET, response), () => { response(null, false); }));
    }

    /// <summary>
    /// Waits for the request, then parses a single skin on success; on failure it runs HandleFail
    /// before calling back with null and false.
    /// </summary>
    IEnumerator CSendRequest(ApiCallType callType, System.Action<StateUserSkin, bool> response, StateUserSkin skin)
    {
        UnityWebRequest uwr = GetRequestObject(callType, skin);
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

    IEnumerator CSendRequestForAll(ApiCallType callType, System.Action<List<StateUserSkin>, bool> response)
    {
        // No skin is passed because a GET request does not use one.
        UnityWebRequest uwr = GetRequestObject(callType, null);
        yield return uwr.SendWebRequest();
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponseForAll(uwr), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }
}
