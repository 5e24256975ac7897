// Stand-in for Unity's Time: simulated clock advanced by PlayerLoop a fixed 0.02 s (unscaled) per frame.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameStep = 0.02f;
		internal static double time_, unscaledTime_, fixedTime_;
		internal static float timeScale_ = 1f, fixedDeltaTime_ = 0.02f;
		internal static bool inFixedStep;

		public static float time => inFixedStep ? (float)fixedTime_ : (float)time_;
		public static float unscaledTime => (float)unscaledTime_;
		/// <summary>
		/// This follows the simulated clock, while Unity's counts real time.
		/// </summary>
		public static float realtimeSinceStartup => (float)unscaledTime_;
		public static float fixedTime => (float)fixedTime_;
		public static float deltaTime => inFixedStep ? fixedDeltaTime_ : (frameCount == 0 ? 0f : FrameStep * timeScale_);
		public static float unscaledDeltaTime => frameCount == 0 ? 0f : FrameStep;
		public static float fixedUnscaledDeltaTime => fixedDeltaTime_;
		public static int frameCount { get; internal set; }
		public static float timeScale
		{
			get => timeScale_;
			// Only negative values are refused here, while Unity refuses values above 100 too.
			set { if (value < 0f) Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); else timeScale_ = value; }
		}
		public static float fixedDeltaTime { get => fixedDeltaTime_; set => fixedDeltaTime_ = value < 0.0001f ? 0.0001f : value; }

		internal static void Reset()
		{
			time_ = unscaledTime_ = fixedTime_ = 0;
			timeScale_ = 1f; fixedDeltaTime_ = 0.02f; frameCount = 0; inFixedStep = false;
		}
	}
}
