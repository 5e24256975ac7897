// Stand-in for the Facebook SDK's FB.Mobile.AppInvite: no invite dialog here, so the callback gets a cancelled result.
using System;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string RawResult { get; }
	}

	public interface IAppInviteResult : IResult
	{
	}

	public static class FB
	{
		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Debug.Log("FB.Mobile.AppInvite " + appLinkUrl + ": cancelled");
				callback?.Invoke(new AppInviteResult("{\"cancelled\":true}"));
			}
		}

		sealed class AppInviteResult : IAppInviteResult
		{
			public string RawResult { get; }

			public AppInviteResult(string rawResult)
			{
				RawResult = rawResult;
			}
		}
	}
}
