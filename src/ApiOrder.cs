/*
 * Fetches orders with an authenticated GET to the orders endpoint and passes the parsed
 * OrderResponse to a callback. GetOrders wraps CSendRequest in HandleServerStatus. On failure,
 * whether from that fallback or from the request, the callback receives a newly constructed
 * OrderResponse and false rather than null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ApiOrder : ApiBase
{
    // constructor
    public ApiOrder()
    {
        urlSuffix = "orders";
    }

    UnityWebRequest GetRequestObject(ApiCallType callType)
    {
        // The suffix has no placeholders, so string.Format returns it unchanged. callType is not
        // consulted, so every call is a GET.
        UnityWebRequest request = UnityWebRequest.Get(
            ZenririoNetwork.GenerateApiUrl(
                string.Format(urlSuffix),
                versioned
                )
            );

        AddApiTokenHeader(request);

        return request;
    }

    ApiStructures.OrderResponse HandleRequestResponse(UnityWebRequest uwr)
    {
        ApiStructures.OrderResponse result = new ApiStructures.OrderResponse();

        // The parsed object replaces the one constructed above, so only the body's content reaches
        // the caller.
        result = JsonUtility.FromJson<ApiStructures.OrderResponse>(uwr.downloadHandler.text);
        return result;
    }

    public void GetOrders(Action<ApiStructures.OrderResponse, bool> response)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.GET, response), () => response(new ApiStructures.OrderResponse(), false))
            );
    }

    private System.Collections.IEnumerator CSendRequest(ApiCallType callType, Action<ApiStructures.OrderResponse, bool> response)
    {
        //initiate UnityWebRequest based on request properties
        UnityWebRequest uwr = GetRequestObject(callType);

        //send request
        yield return uwr.SendWebRequest();

        //check if request is error free and send to Action
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponse(uwr), true);
        }
        else
        {
            HandleFail();
            // Callers always receive a non-null object, so the bool flag is the only way to tell a
            // failure from a real response.
            response(new ApiStructures.OrderResponse(), false);
        }
    }
}
