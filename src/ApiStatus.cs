/*
 * Checks server health by sending a GET to status once the network layer reports that it is
 * initialized. A response counts as healthy only when the request did not fail and the parsed
 * status is exactly ok. CheckServer stores that result in isOnline through the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Health check that sets ZenririoNetwork.isOnline.
/// </summary>
[System.Serializable]
public class ApiStatus : ApiBase
{
    public ApiStatus()
    {
        urlSuffix = "status";
        // The status URL is requested with versioned set to false and without an API token header.
        versioned = false;
    }

    UnityWebRequest GetRequestObject()
    {
        UnityWebRequest unityWebRequest = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(urlSuffix, versioned));
        return unityWebRequest;
    }

    ApiStructures.StatusResponse HandleRequestResponse(UnityWebRequest uwr)
    {
        ApiStructures.StatusResponse statusResponse = new ApiStructures.StatusResponse();
        // Network errors, negative codes, 404 and 500 give a status of nok without the body being
        // parsed.
        if (uwr.isNetworkError || uwr.responseCode < 0 || uwr.responseCode == 404 || uwr.responseCode == 500)
        {
            statusResponse.status = "nok";
            return statusResponse;
        }

        statusResponse = JsonUtility.FromJson<ApiStructures.StatusResponse>(uwr.downloadHandler.text);
        return statusResponse;
    }

    IEnumerator GetApiStatus(Action<bool> response)
    {
        // Waiting on networkInitialized means the URL is only generated after that flag is set.
        yield return new WaitUntil(() => ZenririoNetwork.networkInitialized);

        var uwr = GetRequestObject();

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            if (HandleRequestResponse(uwr).status == "ok")
                response(true);
            else
                response(false);
        }
        else
        {
            response(false);
        }
    }

    public IEnumerator CheckServer()
    {
        yield return SingletonBase<ZenririoNetworkManager>.Instance.SC(GetApiStatus(delegate (bool status) { ZenririoNetwork.isOnline = status; }));
        yield return null;
    }
}
