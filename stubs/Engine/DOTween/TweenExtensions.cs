// Stand-in for DOTween's TweenExtensions and TweenSettingsExtensions: control and settings of a tween, chained as in DOTween.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween { t?.DoPlay(); return t; }
		public static T Pause<T>(this T t) where T : Tween { t?.DoPause(); return t; }
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f) => t?.DoRestart(includeDelay, changeDelayTo);
		public static void Rewind(this Tween t, bool includeDelay = true) => t?.DoRewind(includeDelay);
		public static void Complete(this Tween t) => t?.DoComplete();
		public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
		public static bool IsActive(this Tween t) => t != null && t.active;
		public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
		public static float Duration(this Tween t, bool includeLoops = true) => t == null ? 0f : includeLoops ? t.FullDuration : t.duration;
		public static float Elapsed(this Tween t, bool includeLoops = true) => t == null ? 0f : includeLoops || t.duration <= 0f ? t.elapsed : t.isComplete ? t.duration : t.elapsed % t.duration;

		/// <summary>For a coroutine: waits until the tween completes or is killed.</summary>
		public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t, () => t.active && !t.isComplete);
		public static CustomYieldInstruction WaitForKill(this Tween t) => new TweenWait(t, () => t.active);
		public static CustomYieldInstruction WaitForRewind(this Tween t) => new TweenWait(t, () => t.active && (!t.startupDone || t.elapsed > 0f || t.elapsedDelay > 0f));

		sealed class TweenWait : CustomYieldInstruction
		{
			readonly Tween t;
			readonly System.Func<bool> waiting;
			internal TweenWait(Tween t, System.Func<bool> waiting) { this.t = t; this.waiting = waiting; }
			public override bool keepWaiting => t != null && waiting();
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
		public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween { if (t != null) t.isRecyclable = recyclable; return t; }
		/// <summary>
		/// The delay is set at any time in this stub, while DOTween ignores SetDelay on a killed
		/// tween or one nested in a Sequence.
		/// </summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
		/// <summary>
		/// This stub also changes the flag at any time, even after Startup has turned the duration
		/// into seconds, while DOTween ignores it on a killed or nested tween.
		/// </summary>
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (t != null) t.isSpeedBased = isSpeedBased; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, t?.loopType ?? LoopType.Restart);
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			// Only a started tween is refused here, while DOTween also ignores SetLoops on a
			// killed tween or one already nested in a Sequence.
			if (t == null || t.startupDone) return t;
			t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
			t.loopType = loopType;
			return t;
		}
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null) { t.easeType = ease; t.easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude; t.easePeriod = 0f; }
			return t;
		}
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			if (t != null) { t.easeType = ease; t.easeOvershootOrAmplitude = overshoot; }
			return t;
		}
		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
		{
			if (t != null) { t.easeType = ease; t.easeOvershootOrAmplitude = amplitude; t.easePeriod = period; }
			return t;
		}
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t.SetUpdate(t?.updateType ?? UpdateType.Normal, isIndependentUpdate);
		public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween => t.SetUpdate(updateType, t?.isIndependentUpdate ?? false);
		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
		{
			if (t != null) { t.updateType = updateType; t.isIndependentUpdate = isIndependentUpdate; }
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPlay = action; return t; }
		public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPause = action; return t; }
		public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onRewind = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

		public static Sequence Append(this Sequence s, Tween t) => s?.Append(t);
		public static Sequence Join(this Sequence s, Tween t) => s?.Join(t);
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s?.Insert(atPosition, t);
		public static Sequence AppendInterval(this Sequence s, float interval) => s?.AppendInterval(interval);
		public static Sequence PrependInterval(this Sequence s, float interval) => s?.PrependInterval(interval);
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s?.InsertCallback(s.duration, callback);
		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s?.InsertCallback(atPosition, callback);
	}
}
