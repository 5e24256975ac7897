/*
 * Fetches the user's challenges with an authenticated GET and converts the reply into a list of
 * StateUserChallenge. Unlike the other endpoint classes, every failure path hands the callback an
 * empty list rather than null, so callers can iterate the result without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiUserChallenge : ApiBase
{
    public ApiUserChallenge() : base()
    {
        urlSuffix = "user-challenges{0}{1}";
    }

    /// <summary>
    /// Always builds a GET for "user-challenges"; callType is not consulted.
    /// </summary>
    UnityWebRequest GetRequestObject(ApiCallType callType)
    {
        UnityWebRequest uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Empty, string.Empty), versioned));
        AddApiTokenHeader(uwr);

        return uwr;
    }

    List<StateUserChallenge> HandleRequestResponse(UnityWebRequest uwr)
    {
        Debug.Log(uwr.downloadHandler.text);

        List<StateUserChallenge> ubs = new List<StateUserChallenge>();

        ApiStructures.UserChallengeResponse response = JsonUtility.FromJson<ApiStructures.UserChallengeResponse>(uwr.downloadHandler.text);

        // Each raw challenge is converted in server order.
        ubs = response.user_challenges.Select((ApiStructures.UserChallenge r) => StateUserChallenge.CreateFromUserChallenge(r)).ToList();

        return ubs;
    }
    
    public void GetUserChallenges(System.Action<List<StateUserChallenge>, bool> response)
    {
        // The fallback also reports an empty list with false.
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.GET, response), () => { response(new List<StateUserChallenge>(), false); }));
    }

    IEnumerator CSendRequest(ApiCallType callType, System.Action<List<StateUserChallenge>, bool> response)
    {
        UnityWebRequest uwr = GetRequestObject(callType);
        yield return uwr.SendWebRequest();
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponse(uwr), true);
        }
        else
        {
            HandleFail();
            response(new List<StateUserChallenge>(), false);
        }
    }
}
