/*
 * Registers a new user. RegisterUser runs CRegisterUser through HandleServerStatus and the network
 * manager's SC, with a fallback that reports null and false. The coroutine posts registration JSON
 * holding the given name and fixed device fields. On success it turns the returned registration's
 * user and device into a StateUser for the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class ApiRegistration : ApiBase
{
    public ApiRegistration()
    {
        urlSuffix = "registrations";
    }

    /// <summary>
    /// Every nested object is created first so that the name and device fields have somewhere to
    /// go. device_type is always android and os_version is always unknown.
    /// </summary>
    string GetJsonPost(string name)
    {
        ApiStructures.RegistrationRequest registrationRequest = new ApiStructures.RegistrationRequest();
        registrationRequest.registration = new ApiStructures.Registration();
        registrationRequest.registration.user = new ApiStructures.User();
        registrationRequest.registration.device = new ApiStructures.Device();
        registrationRequest.registration.user.name = name;
        registrationRequest.registration.device.device_type = "android";
        registrationRequest.registration.device.os_version = "unknown";

        return JsonUtility.ToJson(registrationRequest);
    }

    UnityWebRequest GetRequestObject(string name)
    {
        UnityWebRequest unityWebRequest = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(urlSuffix, versioned), string.Empty);
        Debug.Log(GetJsonPost(name));
        unityWebRequest.SetRequestHeader("Content-Type", "application/json");
        unityWebRequest.uploadHandler = GenerateUploadHandlerPost(GetJsonPost(name));
        // This request adds no API token header and gives up after a 10-second timeout.
        unityWebRequest.timeout = 10;

        return unityWebRequest;
    }

    StateUser HandleRequestResponse(UnityWebRequest uwr)
    {
        StateUser stateUser = new StateUser();
        // The response body is parsed as a Registration, and both its user and its device are
        // passed to StateUser.Fill.
        ApiStructures.Registration registration = JsonUtility.FromJson<ApiStructures.Registration>(uwr.downloadHandler.text);
        stateUser.Fill(registration.user, registration.device);
        return stateUser;
    }

    public void RegisterUser(Action<StateUser, bool> response, string name)
    {
        
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CRegisterUser(response, name), delegate
        {
            response(null, false);
        }));
    }

    IEnumerator CRegisterUser(Action<StateUser, bool> response, string name)
    {
        var uwr = GetRequestObject(name);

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
