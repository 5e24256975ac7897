/*
 * Fetches the list of boxes with a single GET to "boxes" and reports the parsed BoxResponse
 * through the callback with a success flag. The request runs only after the server check in
 * HandleServerStatus succeeds, and either failure path gives default(BoxResponse) and false.
 */
using ApiStructures;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ApiBox : ApiBase
{
	public ApiBox()
	{
		this.urlSuffix = "boxes";
	}

	private UnityWebRequest GetRequestObject(ApiCallType callType)
	{
		// urlSuffix has no placeholders, so the Format call leaves "boxes" unchanged.
		UnityWebRequest uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix), this.versioned));

		this.AddApiTokenHeader(uwr);

		return uwr;

	}

	private BoxResponse HandleRequestResponse(UnityWebRequest uwr)
	{
		var boxRes = new BoxResponse();
		boxRes = JsonUtility.FromJson<BoxResponse>(uwr.downloadHandler.text);

		return boxRes;
	}

	public void GetBoxes(Action<BoxResponse, bool> response)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
			HandleServerStatus(CSendRequest(ApiCallType.GET, response), () => response.Invoke(default(BoxResponse), false)));
	}

	private IEnumerator CSendRequest(ApiCallType callType, Action<BoxResponse, bool> response)
	{
		UnityWebRequest uwr = GetRequestObject(callType);

		yield return uwr.SendWebRequest();

		if (!ZenririoNetwork.IsFailedRequest(uwr))
		{
			response.Invoke(HandleRequestResponse(uwr), true);
		}
		else
		{
			HandleFail();
			response.Invoke(default(BoxResponse), false);
		}
	}
}
