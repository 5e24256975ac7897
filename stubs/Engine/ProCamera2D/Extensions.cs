// Stand-in for ProCamera2D's extensions (cinematics, transitions, numeric boundaries, zoom-to-fit, forward focus, speed-based zoom, shake, letterbox, blit): they keep their settings; cinematics and transitions run in time and raise their events.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public abstract class BasePC2D : MonoBehaviour
	{
		protected ProCamera2D Camera2D => GetComponent<ProCamera2D>() ?? ProCamera2D.Instance;
		/// <summary>Drops what the extension has built up, as when a level starts again.</summary>
		public virtual void OnReset() { }
	}

	[Serializable]
	public class CinematicTarget
	{
		public Transform TargetTransform;
		public float EaseInDuration = 1f;
		/// <summary>Seconds held at the target; below zero, held until Stop.</summary>
		public float HoldDuration = 1f;
		/// <summary>The camera size is divided by this while at the target.</summary>
		public float Zoom = 1f;
		public EaseType EaseType = EaseType.EaseOut;
	}

	[Serializable]
	public class CinematicEvent : UnityEvent<int> { }

	/// <summary>Play takes the camera to each target in turn (raising OnCinematicTargetReached with its index), then back, then raises OnCinematicFinished.</summary>
	public class ProCamera2DCinematics : BasePC2D, IPositionOverrider, ISizeOverrider
	{
		public List<CinematicTarget> CinematicTargets = new List<CinematicTarget>();
		public float EndDuration = 1f;
		public EaseType EndEaseType = EaseType.EaseOut;
		public UnityEvent OnCinematicStarted = new UnityEvent();
		public UnityEvent OnCinematicFinished = new UnityEvent();
		public CinematicEvent OnCinematicTargetReached = new CinematicEvent();
		public int POOrder { get; set; } = 4000;
		public int SOOrder { get; set; } = 4000;
		public bool IsPlaying { get; private set; }

		Vector3 position, original;
		float size, originalSize;
		Coroutine routine;
		ProCamera2D cam;

		public void AddCinematicTarget(Transform targetTransform, float easeInDuration = 1f, float holdDuration = 1f, float zoom = 1f, EaseType easeType = EaseType.EaseOut)
			=> CinematicTargets.Add(new CinematicTarget { TargetTransform = targetTransform, EaseInDuration = easeInDuration, HoldDuration = holdDuration, Zoom = zoom, EaseType = easeType });

		public void RemoveCinematicTarget(Transform targetTransform) => CinematicTargets.RemoveAll(t => t.TargetTransform == targetTransform);

		public void Play()
		{
			if (IsPlaying) return;
			cam = Camera2D;
			original = position = cam != null ? cam.transform.position : transform.position;
			originalSize = size = cam != null ? cam.ScreenSizeInWorldCoordinates.y / 2f : 5f;
			IsPlaying = true;
			cam?.AddPositionOverrider(this);
			cam?.AddSizeOverrider(this);
			OnCinematicStarted.Invoke();
			routine = StartCoroutine(Run());
		}

		public void Stop()
		{
			if (!IsPlaying) return;
			if (routine != null) StopCoroutine(routine);
			Finish();
		}

		IEnumerator Run()
		{
			for (int i = 0; i < CinematicTargets.Count; i++)
			{
				CinematicTarget target = CinematicTargets[i];
				Vector3 to = target.TargetTransform != null ? target.TargetTransform.position : position;
				yield return Go(to, target.Zoom > 0f ? originalSize / target.Zoom : originalSize, target.EaseInDuration, target.EaseType);
				OnCinematicTargetReached.Invoke(i);
				if (target.HoldDuration < 0f) yield break;
				for (float t = 0f; t < target.HoldDuration; t += Time.deltaTime) yield return null;
			}
			yield return Go(original, originalSize, EndDuration, EndEaseType);
			Finish();
		}

		IEnumerator Go(Vector3 to, float toSize, float duration, EaseType ease)
		{
			Vector3 from = position;
			float fromSize = size;
			for (float t = 0f; t < duration; t += Time.deltaTime)
			{
				float k = duration > 0f ? t / duration : 1f;
				position = new Vector3(Utils.EaseFromTo(from.x, to.x, k, ease), Utils.EaseFromTo(from.y, to.y, k, ease), from.z);
				size = Utils.EaseFromTo(fromSize, toSize, k, ease);
				yield return null;
			}
			position = new Vector3(to.x, to.y, from.z);
			size = toSize;
		}

		void Finish()
		{
			IsPlaying = false;
			routine = null;
			cam?.RemovePositionOverrider(this);
			cam?.RemoveSizeOverrider(this);
			OnCinematicFinished.Invoke();
		}

		public Vector3 OverridePosition(float deltaTime, Vector3 originalPosition)
		{
			original = originalPosition;
			return IsPlaying ? new Vector3(position.x, position.y, originalPosition.z) : originalPosition;
		}

		public float OverrideSize(float deltaTime, float originalSize) => IsPlaying ? size : originalSize;
	}

	/// <summary>
	/// TransitionEnter uncovers the view and TransitionExit covers it, each after its delay and over its duration in
	/// unscaled time; the Started and Ended actions are called then. A BasicBlit on the camera is on while covered or uncovering.
	/// </summary>
	public class ProCamera2DTransitionsFX : BasePC2D
	{
		public float DurationEnter = 0.5f, DelayEnter, DurationExit = 0.5f, DelayExit;
		public Action OnTransitionStarted, OnTransitionEnded, OnTransitionEnterStarted, OnTransitionEnterEnded, OnTransitionExitStarted, OnTransitionExitEnded;
		/// <summary>How much of the view is covered: 0 clear, 1 covered.</summary>
		public float Step { get; private set; }

		bool running, exiting;
		float elapsed;

		public void TransitionEnter() => Begin(false);
		public void TransitionExit() => Begin(true);

		void Begin(bool exit)
		{
			running = true;
			exiting = exit;
			elapsed = 0f;
			Step = 1f;
			if (GetComponent<BasicBlit>() is BasicBlit blit) blit.enabled = true;
			OnTransitionStarted?.Invoke();
			(exit ? OnTransitionExitStarted : OnTransitionEnterStarted)?.Invoke();
		}

		void Update()
		{
			if (!running) return;
			elapsed += Time.unscaledDeltaTime;
			float delay = exiting ? DelayExit : DelayEnter, duration = exiting ? DurationExit : DurationEnter;
			float k = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : elapsed >= delay ? 1f : 0f;
			Step = exiting ? k : 1f - k;
			if (elapsed < delay + duration && k < 1f) return;
			running = false;
			if (!exiting && GetComponent<BasicBlit>() is BasicBlit blit) blit.enabled = false;
			(exiting ? OnTransitionExitEnded : OnTransitionEnterEnded)?.Invoke();
			OnTransitionEnded?.Invoke();
		}
	}

	/// <summary>Limits read by ProCamera2D when UseNumericBoundaries is set.</summary>
	public class ProCamera2DNumericBoundaries : BasePC2D
	{
		public bool UseNumericBoundaries = true;
		public bool UseTopBoundary, UseBottomBoundary, UseLeftBoundary, UseRightBoundary;
		public float TopBoundary = 10f, BottomBoundary = -10f, LeftBoundary = -10f, RightBoundary = 10f;
		public bool UseSoftBoundaries = true;

		/// <summary>The camera position kept so the view stays inside the boundaries in use.</summary>
		internal Vector3 Limit(Vector3 pos, Vector2 screenSize)
		{
			if (!UseNumericBoundaries) return pos;
			float hw = screenSize.x / 2f, hh = screenSize.y / 2f;
			if (UseLeftBoundary && pos.x - hw < LeftBoundary) pos.x = LeftBoundary + hw;
			else if (UseRightBoundary && pos.x + hw > RightBoundary) pos.x = RightBoundary - hw;
			if (UseBottomBoundary && pos.y - hh < BottomBoundary) pos.y = BottomBoundary + hh;
			else if (UseTopBoundary && pos.y + hh > TopBoundary) pos.y = TopBoundary - hh;
			return pos;
		}
	}

	public class ProCamera2DZoomToFitTargets : BasePC2D
	{
		public float ZoomOutBorder = 0.6f, ZoomInBorder = 0.4f, ZoomInSmoothness = 2f, ZoomOutSmoothness = 1f;
		public float MaxZoomInAmount = 2f, MaxZoomOutAmount = 4f;
	}

	public class ProCamera2DForwardFocus : BasePC2D
	{
		public float LeftFocus = 0.25f, RightFocus = 0.25f, TopFocus = 0.25f, BottomFocus = 0.25f, TransitionSmoothness = 0.5f;
	}

	public class ProCamera2DSpeedBasedZoom : BasePC2D
	{
		public float CamVelocityForZoomOut = 5f, CamVelocityForZoomIn = 2f;
		public float ZoomOutSpeed = 3f, ZoomInSpeed = 3f;
		public float MaxZoomOutAmount = 2f, MaxZoomInAmount = 2f;
	}

	public class ProCamera2DShake : BasePC2D
	{
		static ProCamera2DShake _instance;
		public static ProCamera2DShake Instance => _instance != null ? _instance : (_instance = FindObjectOfType<ProCamera2DShake>());
		/// <summary>Index of the last preset shaken, -1 before any.</summary>
		public int LastPresetIndex { get; private set; } = -1;

		void Awake() { _instance = this; }

		public void Shake(int presetIndex) { LastPresetIndex = presetIndex; }
	}

	public class ProCamera2DLetterbox : BasePC2D
	{
		public float Amount;
		public Color Color = Color.black;
	}

	/// <summary>Draws the transition over the view while it is enabled; nothing is drawn here.</summary>
	public class BasicBlit : MonoBehaviour { }
}
