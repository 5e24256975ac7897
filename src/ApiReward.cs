/*
 * Fetches the reward list with an authenticated GET to rewards and maps each returned reward to a
 * StateReward through StateReward.CreateFromReward. GetRewards hands the coroutine to
 * HandleServerStatus and the network manager's SC. Both failure paths report an empty list with
 * false rather than null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class ApiReward : ApiBase
{
    public ApiReward()
    {
        urlSuffix = "rewards";
    }

    UnityWebRequest GetRequestObject(ApiCallType callType)
    {
        // The suffix has no placeholders, so string.Format with no arguments leaves rewards
        // unchanged.
        UnityWebRequest unityWebRequest = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix), versioned));
        AddApiTokenHeader(unityWebRequest);

        return unityWebRequest;
    }

    List<StateReward> HandleRequestResponse(UnityWebRequest uwr)
    {
        List<StateReward> list = new List<StateReward>();
        ApiStructures.RewardsResponse rewards = JsonUtility.FromJson<ApiStructures.RewardsResponse>(uwr.downloadHandler.text);
        // The server's order is kept, with one StateReward per entry.
        list = rewards.rewards.Select(r => StateReward.CreateFromReward(r)).ToList();
        return list;
    }

    public void GetRewards(Action<List<StateReward>, bool> response)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.GET, response), delegate
        {
            response(new List<StateReward>(), false);
        }));
    }

    IEnumerator CSendRequest(ApiCallType callType, Action<List<StateReward>, bool> response)
    {
        var uwr = GetRequestObject(callType);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponse(uwr), true);
        }
        else
        {
            HandleFail();

            response(new List<StateReward>(), false);
        }
    }
}
