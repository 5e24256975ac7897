// Stand-in for the rewarded-video ad network behind AdsManager: no video is ready or watched unless a test calls SetVideoWatched(true).
using System;

namespace Ads
{
	public static class RewardedVideo
	{
		static bool videoWatched;

		public static bool Initialized { get; private set; }
		public static bool Consent { get; private set; }

		public static void Initialize(bool consent)
		{
			Initialized = true;
			Consent = consent;
		}

		/// <summary>Test hook: whether the next videos are available and watched to the end.</summary>
		public static void SetVideoWatched(bool watched)
		{
			videoWatched = watched;
		}

		public static bool IsReady(string placement)
		{
			return Initialized && videoWatched;
		}

		/// <summary>Plays the video for placement; finished gets true when it was watched to the end.</summary>
		public static void Show(string placement, Action<bool> finished)
		{
			finished(Initialized && videoWatched);
		}
	}
}
