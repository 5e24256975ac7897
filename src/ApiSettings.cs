/*
 * Fetches server settings with an authenticated GET to settings and maps each
 * ApiStructures.Setting to a StateSetting through StateSetting.CreateFromSetting. GetSettings
 * passes the coroutine to HandleServerStatus and the network manager's SC. Both failure paths
 * report an empty list with false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class ApiSettings : ApiBase
{
    public ApiSettings()
    {
        urlSuffix = "settings";
    }

    UnityWebRequest GetRequestObject(ApiCallType callType)
    {
        // The suffix has no placeholders, so formatting it with no arguments leaves settings
        // unchanged.
        UnityWebRequest unityWebRequest = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix), versioned));
        AddApiTokenHeader(unityWebRequest);
        return unityWebRequest;
    }

    List<StateSetting> HandleRequestResponse(UnityWebRequest uwr)
    {
        List<StateSetting> list = new List<StateSetting>();
        ApiStructures.SettingsResponse settings = JsonUtility.FromJson<ApiStructures.SettingsResponse>(uwr.downloadHandler.text);
        // The server's order is kept, with one StateSetting per entry.
        list = settings.settings.Select((ApiStructures.Setting s) => StateSetting.CreateFromSetting(s)).ToList();
        return list;
    }

    public void GetSettings(Action<List<StateSetting>, bool> response)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.GET, response), delegate
        {
            response(new List<StateSetting>(), false);
        }));
    }

    IEnumerator CSendRequest(ApiCallType callType, Action<List<StateSetting>, bool> response)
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

            response(new List<StateSetting>(), false);
        }
    }

    /// <summary>
    /// This nested Setting is a different type from ApiStructures.Setting, which is the type the
    /// response parsing above uses.
    /// </summary>
    [System.Serializable] public class Setting { }
}
