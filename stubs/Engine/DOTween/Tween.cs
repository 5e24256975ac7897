// Stand-in for DOTween's Tween, Tweener and TweenerCore: a timed change of one value with delay, ease, loops and callbacks.
using System;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
	public abstract class Tween
	{
		public object id;
		public object target;
		public float timeScale = 1f;
		public TweenCallback onStart, onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill;

		internal float delay, duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease easeType = DOTween.defaultEaseType;
		internal float easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude, easePeriod;
		internal UpdateType updateType;
		internal bool isIndependentUpdate, autoKill = DOTween.defaultAutoKill, isSpeedBased, isRecyclable;
		internal bool active = true, isPlaying = DOTween.defaultAutoPlay, isComplete, startupDone, playPending = true;
		/// <summary>Time spent in the delay, and time played after it (over all loops).</summary>
		internal float elapsedDelay, elapsed;
		internal Sequence parent;

		protected Tween() { DOTween.Add(this); }

		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
		int LoopOf(float t) => duration > 0f ? (int)Math.Floor(t / duration) : 0;

		/// <summary>Advances a tween that is not in a sequence by dt seconds.</summary>
		internal void Tick(float dt)
		{
			if (!active || !isPlaying) return;
			// Tweens made by shortcut methods die with their target.
			if (target is UnityEngine.Object o && o == null) { DoKill(); return; }
			if (playPending) { playPending = false; onPlay?.Invoke(); if (!active || !isPlaying) return; }
			dt *= timeScale;
			if (elapsedDelay < delay)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return;
				dt = elapsedDelay - delay;
				elapsedDelay = delay;
			}
			GoTo(elapsed + dt);
		}

		/// <summary>Moves forward to time t after the delay, finishing each loop passed on the way.</summary>
		internal void GoTo(float t)
		{
			if (!startupDone) { startupDone = true; Startup(); onStart?.Invoke(); if (!active) return; }
			float full = FullDuration;
			t = Math.Max(0f, Math.Min(t, full));
			int from = LoopOf(elapsed), to = LoopOf(t);
			for (int l = Math.Max(from, to - 1000); l < to && (loops < 0 || l + 1 < loops) && active; l++)
			{
				Evaluate(loopType == LoopType.Yoyo && l % 2 == 1 ? 0f : 1f);
				elapsed = (l + 1) * duration;
				onStepComplete?.Invoke();
				LoopStarted();
			}
			if (!active) return;
			elapsed = t;
			Render(t);
			onUpdate?.Invoke();
			if (elapsed >= full && !isComplete && active)
			{
				isComplete = true;
				isPlaying = false;
				onStepComplete?.Invoke();
				onComplete?.Invoke();
				if (autoKill && parent == null) DoKill();
			}
		}

		void Render(float t)
		{
			float n = 1f;
			if (duration > 0f)
			{
				int l = LoopOf(t);
				float pos = t - l * duration;
				if (loops > 0 && l >= loops) { l = loops - 1; pos = duration; }
				n = pos / duration;
				if (loopType == LoopType.Yoyo && l % 2 == 1) n = 1f - n;
			}
			Evaluate(n);
		}

		/// <summary>Moves a tween inside a sequence to local time t (its delay included), backwards too.</summary>
		internal void GoToNested(float t)
		{
			t -= delay;
			if (startupDone && t < elapsed)
			{
				isComplete = false;
				elapsed = Math.Max(0f, t);
				Render(elapsed);
				LoopRewound();
				return;
			}
			if (t >= 0f) GoTo(t);
		}

		/// <summary>Reads start values when the tween first starts (after its delay).</summary>
		internal virtual void Startup() { }
		/// <summary>Shows the state at linear position n (0..1) of one loop.</summary>
		internal abstract void Evaluate(float n);
		internal virtual void LoopStarted() { }
		internal virtual void LoopRewound() { }

		internal void DoPlay()
		{
			if (!active || isPlaying || isComplete) return;
			isPlaying = true;
			playPending = false;
			onPlay?.Invoke();
		}

		internal void DoPause()
		{
			if (!active || !isPlaying) return;
			isPlaying = false;
			onPause?.Invoke();
		}

		internal void DoRewind(bool includeDelay = true)
		{
			if (!active) return;
			isPlaying = false;
			isComplete = false;
			if (includeDelay) elapsedDelay = 0f;
			if (startupDone && elapsed > 0f) { elapsed = 0f; Render(0f); LoopRewound(); }
			elapsed = 0f;
			onRewind?.Invoke();
		}

		internal void DoRestart(bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (!active) return;
			if (changeDelayTo >= 0f) delay = changeDelayTo;
			DoRewind(includeDelay);
			DoPlay();
		}

		/// <summary>Jumps to the end and fires the completion callbacks; infinite loops never complete.</summary>
		internal void DoComplete()
		{
			if (!active || isComplete || loops < 0) return;
			elapsedDelay = delay;
			GoTo(FullDuration);
		}

		internal void DoKill(bool complete = false)
		{
			if (!active) return;
			if (complete) DoComplete();
			if (!active) return;
			active = false;
			isPlaying = false;
			Killed();
			onKill?.Invoke();
		}

		internal virtual void Killed() { }
	}

	public abstract class Tweener : Tween { }
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>Tweens a value read by getter and written by setter from its value at start to endValue.</summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public T1 startValue;
		public T2 endValue;
		public TPlugOptions plugOptions;
		public DOGetter<T1> getter;
		public DOSetter<T1> setter;
		readonly Func<T1, T2, float, T1> lerp;
		readonly Func<T1, T2, float> distance;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp, Func<T1, T2, float> distance)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.distance = distance;
		}

		internal override void Startup()
		{
			startValue = getter();
			// Speed-based: the duration given was units per second.
			if (isSpeedBased && distance != null) duration = duration > 0f ? distance(startValue, endValue) / duration : 0f;
		}

		internal override void Evaluate(float n) => setter(lerp(startValue, endValue, EaseManager.Evaluate(easeType, n, easeOvershootOrAmplitude, easePeriod)));
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions { public bool snapping; }
	public struct VectorOptions { public bool snapping; }
	public struct ColorOptions { public bool alphaOnly; }
}
