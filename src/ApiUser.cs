/*
 * Reads and updates a user record on the server. GetUser sends a GET and PutUser sends a PUT to
 * users/{id}, and both are answered with a StateUser. TouchUser sends an empty JSON object with
 * PUT to users/{id}/touch and is answered with a flag. Each public method hands its coroutine to
 * HandleServerStatus and the network manager's SC, with a fallback that reports failure, and the
 * user passed in must carry the id used in the URL.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class ApiUser : ApiBase
{
    /// <summary>
    /// Formatted with the user id, so user 42 gives users/42/touch.
    /// </summary>
    string touchUrlSuffix = "users/{0}/touch";

    public ApiUser()
    {
        urlSuffix = "users/{0}";
    }

    /// <summary>
    /// With updateFacebookId set, the body holds only the user's fb_id under user. Otherwise it
    /// holds the full user from GetApiUser. A null user leaves request.user unset in either form.
    /// </summary>
    string GetJsonPost(StateUser user, bool updateFacebookId)
    {
        if (updateFacebookId)
        {
            ApiStructures.UserFacebookRequest request = new ApiStructures.UserFacebookRequest();

            if (user != null)
            {
                ApiStructures.User userPar = user.GetApiUser();
                request.user = new ApiStructures.UserFacebook();
                request.user.fb_id = userPar.fb_id;
            }

            return JsonUtility.ToJson(request);
        }
        else
        {
            ApiStructures.UserRequest request = new ApiStructures.UserRequest();

            if (user != null)
            {
                request.user = user.GetApiUser();
            }

            return JsonUtility.ToJson(request);
        }
    }


    UnityWebRequest GetRequestObject(ApiCallType callType, StateUser user, bool updateFacebookId = false)
    {
        UnityWebRequest unityWebRequest;

        // GET sends no body, and every other call type becomes a PUT carrying the JSON from
        // GetJsonPost. Both branches format user.id into the URL, so user must not be null here
        // even though GetJsonPost allows it.
        switch (callType)
        {
            case ApiCallType.GET:
                {
                    unityWebRequest = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, user.id), versioned));
                    break;
                }
            default:
                {
                    unityWebRequest = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, user.id), versioned), GetJsonPost(user, updateFacebookId));
                    unityWebRequest.SetRequestHeader("Content-Type", "application/json");
                    break;
                }
        }

        AddApiTokenHeader(unityWebRequest);

        return unityWebRequest;
    }
    UnityWebRequest GetRequestObjectTouch(ApiCallType callType, StateUser user, bool updateFacebookId = false)
    {
        UnityWebRequest unityWebRequest;

        // Only user.id is read from the user, and the body is the literal {}.
        unityWebRequest = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(touchUrlSuffix, user.id), versioned), "{}");
        unityWebRequest.SetRequestHeader("Content-Type", "application/json");

        AddApiTokenHeader(unityWebRequest);

        return unityWebRequest;
    }

    StateUser HandleRequestResponse(UnityWebRequest uwr)
    {
        StateUser stateUser = new StateUser();

        ApiStructures.User user = JsonUtility.FromJson<ApiStructures.User>(uwr.downloadHandler.text);
        
        stateUser.Fill(user);

        return stateUser;
    }

    public void PutUser(Action<StateUser, bool> response, StateUser user, bool updateFacebookId = false)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.PUT, response, user, updateFacebookId), delegate
        {
            response(null, false);
        }));
    }

    public void GetUser(Action<StateUser, bool> response, StateUser user)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.GET, response, user), delegate
        {
            response(null, false);
        }));
    }

    public void TouchUser(Action<bool> response, StateUser user)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestTouch(ApiCallType.PUT, response, user), delegate
        {
            response(false);
        }));
    }

    IEnumerator CSendRequest(ApiCallType callType, Action<StateUser, bool> response, StateUser user, bool updateFacebookId = false)
    {
        var uwr = GetRequestObject(callType, user, updateFacebookId);

        yield return uwr.SendWebRequest();

        StateUser otherUser = new StateUser();

        // otherUser is handed to the failure check. If it comes back with a positive id, that user
        // is returned with false and HandleFail is skipped. Otherwise HandleFail runs and the
        // callback gets null.
        if (!ZenririoNetwork.IsFailedRequestUser(uwr, otherUser))
        {
            response(HandleRequestResponse(uwr), true);
        }
        else
        {
            if(otherUser.id > 0)
            {
                response(otherUser, false);
                yield break;
            }

            HandleFail();

            response(null, false);
        }
    }

    IEnumerator CSendRequestTouch(ApiCallType callType, Action<bool> response, StateUser user)
    {
        var uwr = GetRequestObjectTouch(callType, user);

        yield return uwr.SendWebRequest();

        // Success here means only that the request did not fail, and the response body is not
        // read.
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(true);
        }
        else
        {
            HandleFail();

            response(false);
        }
    }
}
