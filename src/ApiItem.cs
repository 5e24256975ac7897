/*
 * Fetches game items from the server, either one item by id or the whole list, using the
 * "items{0}{1}" template for both. Each public method runs a coroutine that sends a token-bearing
 * GET, waits for it and converts the JSON reply into StateItem objects for the callback, or
 * reports null and false on failure.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiItem : ApiBase
{
    public ApiItem() : base()
    {
        // {0} and {1} are a path separator and an item id, or both empty for the full list.
        this.urlSuffix = "items{0}{1}";
    }

    UnityWebRequest GetRequestObject(StateItem item)
    {
        UnityWebRequest uwr;

        // Example: item id 12 formats to "items/12".
        uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, "/", item.id), versioned));

        AddApiTokenHeader(uwr);

        return uwr;
    }

    UnityWebRequest GetRequestObjectForAll()
    {
        UnityWebRequest uwr;

        // Two empty strings leave plain "items".
        uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Empty, string.Empty), versioned));

        AddApiTokenHeader(uwr);

        return uwr;
    }

    StateItem HandleRequestResponse(UnityWebRequest uwr)
    {
        StateItem item = new StateItem();

        var response = JsonUtility.FromJson<ApiStructures.Item>(uwr.downloadHandler.text);

        // A new StateItem is filled from the reply, so the caller's item argument is not modified.
        item.Fill(response);

        return item;
    }

    List<StateItem> HandleRequestResponseForAll(UnityWebRequest uwr)
    {
        List<StateItem> items = new List<StateItem>();

        var response = JsonUtility.FromJson<ApiStructures.ItemResponse>(uwr.downloadHandler.text);

        // Each item in the reply becomes one StateItem, in reply order.
        items = response.items.Select(i => StateItem.CreateFromItem(i)).ToList();

        return items;
    }

    public void GetItem(System.Action<StateItem, bool> response, StateItem item)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(response, item), delegate
        {
            response(null, false);
        }));
    }

    public void GetItemAll(System.Action<List<StateItem>, bool> response)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestForAll(response), delegate
        {
            response(null, false);
        }));
    }

    IEnumerator CSendRequest(System.Action<StateItem, bool> response, StateItem item)
    {
        var uwr = GetRequestObject(item);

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

    IEnumerator CSendRequestForAll(System.Action<List<StateItem>, bool> response)
    {
        var uwr = GetRequestObjectForAll();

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
