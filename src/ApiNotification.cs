/*
 * Pages through notifications and marks a single notification read or unread over HTTP.
 * GetNotificationList runs CSendRequest, which builds a paged GET and maps the body into a
 * StateNotificationList. PutNotificationRead runs CSendRequestPut, which sends the read flag as
 * JSON and reports only success or failure. Both wrap their coroutine in HandleServerStatus with a
 * fallback that reports failure. Both call HandleFail before reporting a failed request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ApiNotification : ApiBase
{
    public ApiNotification()
    {
        // {0} carries the page size query or nothing, and {1} carries the page number, a
        // notification id or nothing.
        urlSuffix = "notifications/{0}{1}";
    }

    UnityWebRequest GetRequestObject(ApiCallType callType, int pageSize, int pageNumber)
    {
        UnityWebRequest request;

        // Only GET gets paging; any other call type also produces a GET, to the bare
        // notifications/ URL.
        if (callType == ApiCallType.GET)
        {
            // Example: page size 20 and page 2 give notifications/?page_size=20&page=2.
            request = UnityWebRequest.Get(
                ZenririoNetwork.GenerateApiUrl(
                    string.Format(urlSuffix, "?page_size=" + pageSize, "&page=" + pageNumber),
                    versioned)
                );
        }
        else
        {
            request = UnityWebRequest.Get(
                ZenririoNetwork.GenerateApiUrl(
                    string.Format(urlSuffix, string.Empty, string.Empty),
                    versioned)
                );
        }

        AddApiTokenHeader(request);

        return request;
    }

    UnityWebRequest PutRequestObject(ApiCallType callType, int notificationId, bool read)
    {
        UnityWebRequest request;

        if (callType == ApiCallType.PUT)
        {
            // Example: id 15 gives notifications/15. The "{}" body is only a placeholder, because
            // the next line swaps in an upload handler carrying the real read flag.
            request = UnityWebRequest.Put(
                ZenririoNetwork.GenerateApiUrl(
                    string.Format(urlSuffix, string.Empty, notificationId),
                    versioned),
                    "{}"
                );

            request.uploadHandler = GenerateUploadHandlerPost(GetJsonPut(read));
            request.SetRequestHeader("Content-Type", "application/json");
        }
        else
        {
            // Any call type other than PUT falls back to a GET of the bare list URL.
            request = UnityWebRequest.Get(
                ZenririoNetwork.GenerateApiUrl(
                    string.Format(urlSuffix, string.Empty, string.Empty),
                    versioned)
                );
        }

        AddApiTokenHeader(request);

        return request;
    }

    StateNotificationList HandleRequestResponse(UnityWebRequest uwr)
    {
        // Writes the raw response body to the Unity log before parsing.
        Debug.Log("notifications uwr.downloadhandler.text:" + uwr.downloadHandler.text);
        
        StateNotificationList notificationList = new StateNotificationList();
        // The body is parsed as a NotificationResponse and copied into the list through Fill.
        ApiStructures.NotificationResponse notification = JsonUtility.FromJson<ApiStructures.NotificationResponse>(uwr.downloadHandler.text);

        notificationList.Fill(notification);
        return notificationList;
    }

    public void GetNotificationList(Action<StateNotificationList, bool> response, int pageSize, int pageNumber)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.GET, response, pageSize, pageNumber), () => response(null, false))
            );
    }

    public void PutNotificationRead(Action<bool> response, int notificationId, bool read)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequestPut(ApiCallType.PUT, response, notificationId, read), () => response(false))
            );
    }

    private System.Collections.IEnumerator CSendRequest(ApiCallType callType, Action<StateNotificationList, bool> response, int pageSize, int pageNumber)
    {
        //initiate UnityWebRequest based on request properties
        UnityWebRequest uwr = GetRequestObject(callType, pageSize, pageNumber);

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
            response(null, false);
        }
    }

    private System.Collections.IEnumerator CSendRequestPut(ApiCallType callType, Action<bool> response, int notificationId, bool read)
    {
        //initiate UnityWebRequest based on request properties
        UnityWebRequest uwr = PutRequestObject(callType, notificationId, read);

        //send request
        yield return uwr.SendWebRequest();

        //check if request is error free and send to Action
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // The response body is never read; success only means IsFailedRequest returned false.
            response(true);
        }
        else
        {
            HandleFail();
            response(false);
        }
    }

    /// <summary>
    /// Only the read flag is set, and every other field of the request keeps its default before
    /// serialization.
    /// </summary>
    string GetJsonPut(bool read)
    {
        
        ApiStructures.NotificationRequest request = new ApiStructures.NotificationRequest();

        request.notification.read = read;

        return JsonUtility.ToJson(request);
    }

    /// <summary>
    /// Parses a body holding a single Notification and copies it into a new StateNotification
    /// through Fill.
    /// </summary>
    StateNotification HandleRequestNotification(UnityWebRequest uwr)
    {
        StateNotification notification = new StateNotification();
        ApiStructures.Notification notificationFromJson = JsonUtility.FromJson<ApiStructures.Notification>(uwr.downloadHandler.text);

        notification.Fill(notificationFromJson);
        return notification;
    }
}
