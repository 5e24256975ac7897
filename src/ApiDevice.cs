/*
 * Registers, updates and reads the app's device record on the server, and separately switches its
 * notification setting. POST goes to "devices" and GET or PUT to "devices/{id}"; POST and PUT send
 * the same JSON built from the StateDevice. The notification call takes the device id from the
 * current user in AppStateManager and sends only the notifications_enabled flag. It then checks
 * that the reply is for that same device. Every call waits for the server check first, and each
 * failure path gives the callback null and false.
 */
using ApiStructures;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ApiDevice : ApiBase
{
	public ApiDevice()
	{
		// Filled with ("/", id) for a single device or with two empty strings for the collection.
		this.urlSuffix = "devices{0}{1}";
	}

	private string GetJsonPost(StateDevice device)
	{
		DeviceRequest post;
		post = new DeviceRequest();
		// A null device still produces a body, with the request's device member left as
		// DeviceRequest sets it.
		if (device != null)
		{
			post.device = device.GetApiDevice();
		}
		
		return JsonUtility.ToJson(post);
	}

	private UnityWebRequest GetRequestObject(ApiCallType callType, StateDevice device)
	{
		UnityWebRequest uwr;
		switch (callType)
		{
		case ApiCallType.GET:
			// GET, PUT and the fallback read device.id, so device must be non-null for them; only
			// POST accepts null.
			uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, "/", device.id), this.versioned));
			break;
		case ApiCallType.POST:
			// Created with an empty form body and then given a raw JSON upload handler, so the
			// JSON from GetJsonPost is what gets sent.
			uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, string.Empty, string.Empty), this.versioned), string.Empty);
			uwr.uploadHandler = GenerateUploadHandlerPost(GetJsonPost(device));
			uwr.SetRequestHeader("Content-Type", "application/json");
			break;
		case ApiCallType.PUT:
			// PUT sends the same body as POST.
			uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, "/", device.id), this.versioned), GetJsonPost(device));
			uwr.SetRequestHeader("Content-Type", "application/json");
			break;
		default:
			uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, "/", device.id), this.versioned));
			break;
		}
		this.AddApiTokenHeader(uwr);
		return uwr;
	}

	private StateDevice HandleRequestResponse(UnityWebRequest uwr)
	{
		var appUser = new StateDevice();
		Device user = JsonUtility.FromJson<Device>(uwr.downloadHandler.text);
		appUser.Fill(user);

		return appUser;
	}

	public void PostDevice(Action<StateDevice, bool> response, StateDevice device)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
			HandleServerStatus(CSendRequest(ApiCallType.POST, response, device), () => response.Invoke(null, false)));
	}

	public void PutDevice(Action<StateDevice, bool> response, StateDevice device)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
			HandleServerStatus(CSendRequest(ApiCallType.PUT, response, device), () => response.Invoke(null, false)));
	}

	public void GetDevice(Action<StateDevice, bool> response, StateDevice device)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
			HandleServerStatus(CSendRequest(ApiCallType.GET, response, device), () => response.Invoke(null, false)));
	}

	private IEnumerator CSendRequest(ApiCallType callType, Action<StateDevice, bool> response, StateDevice device)
	{
		UnityWebRequest uwr = GetRequestObject(callType, device);

		yield return uwr.SendWebRequest();

		if (!ZenririoNetwork.IsFailedRequest(uwr))
		{
			response.Invoke(HandleRequestResponse(uwr), true);
		}
		else
		{
			HandleFail();
			response.Invoke(null, false);
		}
	}

	public void PutDeviceNotifications(Action<StateDevice, bool> response, bool newNotificationState)
	{
		// The id is read here when the call is made, so a user with a device must already be set
		// in AppStateManager.
		SingletonBase<ZenririoNetworkManager>.Instance.SC(
			HandleServerStatus(CSendRequestNotifications(ApiCallType.PUT, response, SingletonBase<AppStateManager>.Instance.GetUser().device.id, newNotificationState),
			() => response.Invoke(null, false)));
	}

	private IEnumerator CSendRequestNotifications(ApiCallType callType, Action<StateDevice, bool> response, int deviceId, bool newNotificationState)
	{
		UnityWebRequest uwr = GetRequestObjectNotifications(callType, deviceId, newNotificationState);

		yield return uwr.SendWebRequest();

		if (!ZenririoNetwork.IsFailedRequest(uwr))
		{
			response.Invoke(HandleRequestResponseNotifications(uwr), true);
		}
		else
		{
			HandleFail();
			response.Invoke(null, false);
		}
	}

	private UnityWebRequest GetRequestObjectNotifications(ApiCallType callType, int deviceId, bool newNotificationState)
	{
		// The "{}" body is replaced on the next line by JSON that carries only the new
		// notification state.
		UnityWebRequest uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix, "/", deviceId), this.versioned), "{}");

		uwr.uploadHandler = GenerateUploadHandlerPost(GetJsonPostNotifications(newNotificationState));
		uwr.SetRequestHeader("Content-Type", "application/json");

		AddApiTokenHeader(uwr);
		return uwr;
	}

	private StateDevice HandleRequestResponseNotifications(UnityWebRequest uwr)
	{
		Debug.Log("dobio json:" + uwr.downloadHandler.text);

		var appDevice = new StateDevice();
		Device device = JsonUtility.FromJson<Device>(uwr.downloadHandler.text);
		// If the reply names a device other than the current user's, the result is null but the
		// callback still receives true, so callers must handle a null device even when the flag is
		// true.
		if (device.id != SingletonBase<AppStateManager>.Instance.GetUser().device.id)
		{
			Debug.LogError("Got notifications response for a wrong device.");
			return null;
		}
		appDevice.Fill(device);

		return appDevice;
	}

	private string GetJsonPostNotifications(bool state)
	{
		DeviceNotificationRequest post;
		post = new DeviceNotificationRequest();
		post.device.notifications_enabled = state;

		return JsonUtility.ToJson(post);
	}
}
