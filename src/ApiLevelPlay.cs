/*
 * Reads, updates and regenerates level plays over HTTP. GetLevelPlay and PutLevelPlay go through
 * CSendRequest and GetRequestObject and return one StateLevelPlay. GetLevelPlayAll and
 * RegenerateLevelPlays go through CSendRequestForAll and GetRequestObjectForAll and return a list
 * built by StateLevelPlay.CreateFromLevelPlay. Every public method wraps its coroutine in
 * HandleServerStatus with a fallback that reports null and false. Each coroutine calls HandleFail
 * before reporting null and false for a failed request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiLevelPlay : ApiBase
{
    // constructor
    public ApiLevelPlay()
    {
        // {0} is either "/" or empty, and {1} is a play id, a sub-path or empty, so one template
        // serves single-play, collection and regenerate URLs.
        urlSuffix = "level-plays{0}{1}";
    }

    /// <summary>
    /// Wraps the play in a LevelPlayRequest so the JSON body has a level_play field. A null play
    /// leaves that field at its default.
    /// </summary>
    string GetJsonPost(StateLevelPlay levelPlay)
    {
        ApiStructures.LevelPlayRequest lp = new ApiStructures.LevelPlayRequest();

        if (levelPlay != null)
        {
            lp.level_play = levelPlay.GetApiLevelPlay();
        }

        return JsonUtility.ToJson(lp);
    }

    UnityWebRequest GetRequestObject(ApiCallType callType, StateLevelPlay levelPlay)
    {
        UnityWebRequest request;

        // Only GET is tested here; every other call type, including POST, builds a PUT.
        if (callType == ApiCallType.GET)
        {
            // Example: play id 42 gives the suffix level-plays/42.
            request = UnityWebRequest.Get(
                ZenririoNetwork.GenerateApiUrl(
                    string.Format(urlSuffix, "/", levelPlay.id),
                    versioned)
                );
        }
        else
        {
            // The PUT targets the same single-play URL as the GET and carries the play serialized
            // by GetJsonPost, so a JSON content type header is set next.
            request = UnityWebRequest.Put(
                ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, "/", levelPlay.id), versioned)
                , GetJsonPost(levelPlay)
                );

            request.SetRequestHeader("Content-Type", "application/json");
        }

        AddApiTokenHeader(request);

        return request;
    }

    UnityWebRequest GetRequestObjectForAll(ApiCallType callType)
    {
        UnityWebRequest request;

        // GET lists every play at the bare level-plays URL. Any other call type posts an empty
        // body to level-plays/regenerate.
        if (callType == ApiCallType.GET)
        {
            request = UnityWebRequest.Get(
                ZenririoNetwork.GenerateApiUrl(
                    string.Format(urlSuffix, string.Empty, string.Empty),
                    versioned)
                );
        }
        else
        {
            request = UnityWebRequest.Post(
                ZenririoNetwork.GenerateApiUrl(
                    string.Format(urlSuffix, "/", "regenerate"),
                    versioned)
                , string.Empty
                );

            request.SetRequestHeader("Content-Type", "application/json");
        }

        AddApiTokenHeader(request);

        return request;
    }

    StateLevelPlay HandleRequestResponse(UnityWebRequest uwr)
    {
        StateLevelPlay result = new StateLevelPlay();

        // Writes the raw response body to the Unity log before parsing.
        Debug.Log(uwr.downloadHandler.text);
        // The body is parsed as a single LevelPlay and copied into a fresh StateLevelPlay through
        // Fill.
        ApiStructures.LevelPlay levelPlay = JsonUtility.FromJson<ApiStructures.LevelPlay>(uwr.downloadHandler.text);

        result.Fill(levelPlay);
        return result;
    }

    List<StateLevelPlay> HandleRequestResponseForAll(UnityWebRequest uwr)
    {
        List<StateLevelPlay> rtv = new List<StateLevelPlay>();

        // The body must hold a level_plays array, and each element becomes its own StateLevelPlay.
        // The empty list created above is replaced by this result.
        rtv = JsonUtility.FromJson<ApiStructures.LevelPlayResponse>(uwr.downloadHandler.text).level_plays.Select((lp) => { return StateLevelPlay.CreateFromLevelPlay(lp); }).ToList();

        return rtv;
    }

    /// <summary>
    /// Regeneration is the POST branch of the collection request, so the callback receives the list
    /// the server returns after regenerating.
    /// </summary>
    public void RegenerateLevelPlays(Action<List<StateLevelPlay>, bool> response)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequestForAll(ApiCallType.POST, response), () => response(null, false))
            );
    }

    public void PutLevelPlay(Action<StateLevelPlay, bool> response, StateLevelPlay levelPlay)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.PUT, response, levelPlay), () => response(null, false))
            );
    }

    public void GetLevelPlay(Action<StateLevelPlay, bool> response, StateLevelPlay levelPlay)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.GET, response, levelPlay), () => response(null, false))
            );
    }

    public void GetLevelPlayAll(Action<List<StateLevelPlay>, bool> response)
    {
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequestForAll(ApiCallType.GET, response), () => response(null, false))
            );
    }

    private System.Collections.IEnumerator CSendRequest(ApiCallType callType, Action<StateLevelPlay, bool> response, StateLevelPlay levelPlay)
    {
        //initiate UnityWebRequest based on request properties
        UnityWebRequest uwr = GetRequestObject(callType, levelPlay);

        //send request
        yield return uwr.SendWebRequest();

        //check if request is error free and send to Action
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // On success the parsed play is reported with true; the caller's levelPlay object is
            // not updated here.
            response(HandleRequestResponse(uwr), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }

    private System.Collections.IEnumerator CSendRequestForAll(ApiCallType callType, Action<List<StateLevelPlay>, bool> response)
    {
        //initiate UnityWebRequest based on request properties
        UnityWebRequest uwr = GetRequestObjectForAll(callType);

        //send request
        yield return uwr.SendWebRequest();

        //check if request is error free and send to Action
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponseForAll(uwr), true);
        }
        else
        {
            // The list callback gets null rather than an empty list on failure, so callers must
            // check the flag or null before iterating.
            HandleFail();
            response(null, false);
        }
    }
}
