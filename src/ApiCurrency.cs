/*
 * Fetches the currency list with one GET to "currencies", parses the body into a CurrencyResponse
 * and passes it to the callback with a success flag. The request runs only once the server check
 * passes; a failed check or a failed request both give default(CurrencyResponse) and false.
 */
using ApiStructures;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ApiCurrency : ApiBase
{

	public ApiCurrency()
	{
		this.urlSuffix = "currencies";
	}

	private UnityWebRequest GetRequestObject(ApiCallType callType)
	{
		// There are no placeholders in "currencies", so the Format call returns it unchanged.
		UnityWebRequest uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(this.urlSuffix), this.versioned));

		this.AddApiTokenHeader(uwr);

		return uwr;
	}

	private CurrencyResponse HandleRequestResponse(UnityWebRequest uwr)
	{
		var currencyResponse = new CurrencyResponse();

		// The instance created above is replaced by the parsed one.
		currencyResponse = JsonUtility.FromJson<CurrencyResponse>(uwr.downloadHandler.text);

		return currencyResponse;
	}

	public void GetCurrencies(Action<CurrencyResponse, bool> response)
	{
		SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.GET, response), () => response.Invoke(default(CurrencyResponse), false)));
	}

	private IEnumerator CSendRequest(ApiCallType callType, Action<CurrencyResponse, bool> response)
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
			response.Invoke(default(CurrencyResponse), false);
		}
	}
}
