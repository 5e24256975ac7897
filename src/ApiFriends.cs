/*
 * Fetches the user's friends from the "friends" endpoint, either by a plain GET or by a POST that
 * sends a list of ids as facebook_ids in JSON. Both paths share one coroutine that builds the
 * request, waits for it and converts each returned user to a StateFriend for the callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiFriends : ApiBase
{
    public ApiFriends() : base()
    {
        this.urlSuffix = "friends";
    }

    string GetJsonPost(List<string> fbIds)
    {
        ApiStructures.FriendsRequest request = new ApiStructures.FriendsRequest();

        // A null list leaves facebook_ids unset, so the serialized request carries the structure's
        // default for that field.
        if (fbIds != null)
        {
            request.facebook_ids = fbIds.ToArray();
        }

        return JsonUtility.ToJson(request);
    }

    UnityWebRequest GetRequestObject(ApiCallType callType, List<string> fbIds)
    {
        UnityWebRequest uwr;

        switch (callType)
        {
            case ApiCallType.GET:
                {
                    // urlSuffix has no placeholders, so string.Format returns "friends" unchanged.
                    uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix), versioned));

                    break;
                }

            case ApiCallType.POST:
                {
                    // The empty form body from Post is replaced by a JSON upload handler, and the
                    // content type is set to match.
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix), versioned), string.Empty);
                    uwr.uploadHandler = GenerateUploadHandlerPost(GetJsonPost(fbIds));
                    uwr.SetRequestHeader("Content-Type", "application/json");

                    break;
                }

            default:
                {
                    uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix), versioned));

                    break;
                }
        }

        AddApiTokenHeader(uwr);

        return uwr;
    }

    List<StateFriend> HandleRequestResponse(UnityWebRequest uwr)
    {
        var response = JsonUtility.FromJson<ApiStructures.FriendsResponse>(uwr.downloadHandler.text);

        List<StateFriend> friends = new List<StateFriend>();
        friends = response.friends.Select(fr => StateFriend.CreateFromUser(fr)).ToList();

        return friends;
    }

    public void PostFriends(System.Action<List<StateFriend>, bool> response, List<string> fbIds)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.POST, response, fbIds), delegate
        {
            response(null, false);
        }));
    }

    public void GetFriends(System.Action<List<StateFriend>, bool> response)
    {
        // GET sends no body, so the id list is passed as null.
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.GET, response, null), delegate
        {
            response(null, false);
        }));
    }

    IEnumerator CSendRequest(ApiCallType callType, System.Action<List<StateFriend>, bool> response, List<string> fbIds)
    {
        var uwr = GetRequestObject(callType, fbIds);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // The conversion runs before the callback, which receives the list with true.
            response(HandleRequestResponse(uwr), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }
}
