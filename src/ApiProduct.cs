/*
 * Fetches the product catalogue with an authenticated GET to the products endpoint and converts
 * each entry to a StateProduct. GetProducts wraps CSendRequest in HandleServerStatus. On failure,
 * whether from that fallback or from the request, the callback receives an empty list and false
 * rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiProduct : ApiBase
{
    // constructor
    public ApiProduct()
    {
        urlSuffix = "products";
    }

    UnityWebRequest GetRequestObject(ApiCallType callType)
    {
        // The suffix has no placeholders and callType is ignored, so every call is a plain GET.
        UnityWebRequest request = UnityWebRequest.Get(
            ZenririoNetwork.GenerateApiUrl(
                string.Format(urlSuffix),
                versioned
                )
            );

        AddApiTokenHeader(request);

        return request;
    }

    List<StateProduct> HandleRequestResponse(UnityWebRequest uwr)
    {
        List<StateProduct> rtv = new List<StateProduct>();

        // The body must contain a products array, and each element is converted by
        // StateProduct.CreateFromProduct. The empty list created above is replaced.
        rtv = JsonUtility.FromJson<ApiStructures.ProductsResponse>(uwr.downloadHandler.text).products.Select((p) => { return StateProduct.CreateFromProduct(p); }).ToList();

        return rtv;
    }

    public void GetProducts(Action<List<StateProduct>, bool> response)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.GET, response), () => response(new List<StateProduct>(), false))
            );
    }

    private System.Collections.IEnumerator CSendRequest(ApiCallType callType, Action<List<StateProduct>, bool> response)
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
            // An empty list lets callers iterate without a null check; the false flag separates
            // this from a catalogue that really is empty.
            response(new List<StateProduct>(), false);
        }
    }
}
