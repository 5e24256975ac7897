// Stand-in for DOTween's DOTween class: creates tweens and sequences, finds them by id or target, and advances them on the frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		/// <summary>
		/// This stub lacks DOTween's Flash, InFlash, OutFlash and InOutFlash eases.
		/// </summary>
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
		InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
	}
	/// <summary>
	/// DOTween also has LoopType.Incremental, which this stub lacks.
	/// </summary>
	public enum LoopType { Restart, Yoyo }
	/// <summary>Normal and Fixed tweens advance on the frame's update and fixed steps, Late ones after LateUpdate, Manual ones never by themselves.</summary>
	public enum UpdateType { Normal, Late, Fixed, Manual }
	public delegate void TweenCallback();

	public static class DOTween
	{
		public static Ease defaultEaseType = Ease.OutQuad;
		public static float defaultEaseOvershootOrAmplitude = 1.70158f;
		public static bool defaultAutoKill = true;
		public static bool defaultAutoPlay = true;
		internal static readonly List<Tween> tweens = new List<Tween>();
		static int lastFrame;

		internal static void Add(Tween t)
		{
			// PlayerLoop.Reset clears the frame events and the clock: tweens of the old run are dropped then.
			if (Time.frameCount < lastFrame) { foreach (Tween old in tweens) old.active = false; tweens.Clear(); }
			lastFrame = Time.frameCount;
			PlayerLoop.Updating -= OnUpdate; PlayerLoop.Updating += OnUpdate;
			PlayerLoop.LateUpdating -= OnLateUpdate; PlayerLoop.LateUpdating += OnLateUpdate;
			PlayerLoop.FixedUpdating -= OnFixedUpdate; PlayerLoop.FixedUpdating += OnFixedUpdate;
			tweens.Add(t);
		}

		static void OnUpdate() => Step(UpdateType.Normal);
		static void OnLateUpdate() => Step(UpdateType.Late);
		static void OnFixedUpdate() => Step(UpdateType.Fixed);

		static void Step(UpdateType type)
		{
			lastFrame = Time.frameCount;
			foreach (Tween t in tweens.ToArray())
				if (t.active && t.parent == null && t.updateType == type)
				{
					float dt = type == UpdateType.Fixed
						? (t.isIndependentUpdate ? Time.fixedUnscaledDeltaTime : Time.deltaTime)
						: (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
					try { t.Tick(dt); }
					catch (Exception e) { Debug.LogException(e); }
				}
			tweens.RemoveAll(t => !t.active);
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
			=> new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, Lerps.Float, (a, b) => Math.Abs(b - a));
		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
			=> new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, Lerps.V2, (a, b) => (b - a).magnitude);
		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
			=> new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Lerps.V3, (a, b) => (b - a).magnitude);
		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
			=> new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, Lerps.Color, null);

		public static Sequence Sequence() => new Sequence();

		static int ForEach(object targetOrId, Action<Tween> action)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (t.active && t.parent == null && (targetOrId == null || Equals(t.id, targetOrId) || Equals(t.target, targetOrId))) { action(t); n++; }
			return n;
		}

		/// <summary>Kills the tweens whose id or target is targetOrId (all of them when it is null); returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false) => targetOrId == null ? 0 : ForEach(targetOrId, t => t.DoKill(complete));
		public static int KillAll(bool complete = false) => ForEach(null, t => t.DoKill(complete));
		/// <summary>
		/// withCallbacks is ignored in this stub, while in DOTween it makes a completed Sequence
		/// fire its internal callbacks.
		/// </summary>
		public static int Complete(object targetOrId, bool withCallbacks = false) => ForEach(targetOrId, t => t.DoComplete());
		public static int Pause(object targetOrId) => ForEach(targetOrId, t => t.DoPause());
		public static int Play(object targetOrId) => ForEach(targetOrId, t => t.DoPlay());
	}

	static class Lerps
	{
		// Exactly the end value at 1, whatever the rounding.
		internal static float Float(float a, float b, float e) => e == 1f ? b : a + (b - a) * e;
		internal static Vector2 V2(Vector2 a, Vector2 b, float e) => e == 1f ? b : new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
		internal static Vector3 V3(Vector3 a, Vector3 b, float e) => e == 1f ? b : new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
		internal static Color Color(Color a, Color b, float e) => e == 1f ? b : new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
	}
}
