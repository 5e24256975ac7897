// Stand-in for ProCamera2D's camera controller (ProCamera2D, CameraTarget, the mover/overrider interfaces, EaseType, Utils): follows its targets once a frame and keeps targets, size and bounds; no effects are drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public interface IPreMover { int PrMOrder { get; set; } void PreMove(float deltaTime); }
	public interface IPositionOverrider { int POOrder { get; set; } Vector3 OverridePosition(float deltaTime, Vector3 originalPosition); }
	public interface ISizeOverrider { int SOOrder { get; set; } float OverrideSize(float deltaTime, float originalSize); }

	[Serializable]
	public class CameraTarget
	{
		public Transform TargetTransform;
		public float TargetInfluenceH = 1f;
		public float TargetInfluenceV = 1f;
		public Vector2 TargetOffset;
		public Vector3 TargetPosition => TargetTransform == null ? Vector3.zero : TargetTransform.position + (Vector3)TargetOffset;
	}

	/// <summary>
	/// Each frame after LateUpdate (or when Move is called) the camera runs the pre-movers, heads for the influence-weighted
	/// centre of its targets plus the applied influences (eased by the follow smoothness, in seconds), keeps inside the
	/// numeric boundaries, then lets the position and size overriders have their say.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class ProCamera2D : MonoBehaviour
	{
		static ProCamera2D _instance;

		public List<CameraTarget> CameraTargets = new List<CameraTarget>();
		public float HorizontalFollowSmoothness = 0.15f;
		public float VerticalFollowSmoothness = 0.15f;
		public Vector2 ScreenSizeInWorldCoordinates;
		public Vector3 CameraTargetPosition;
		public float DeltaTime { get; private set; }

		readonly List<IPreMover> preMovers = new List<IPreMover>();
		readonly List<IPositionOverrider> positionOverriders = new List<IPositionOverrider>();
		readonly List<ISizeOverrider> sizeOverriders = new List<ISizeOverrider>();
		Vector2 influences;
		int movedFrame = -1;
		float size = 5f;

		/// <summary>The camera set by UpdateInstance or the last one woken, else any in the scene (null when there is none).</summary>
		public static ProCamera2D Instance => _instance != null ? _instance : (_instance = FindObjectOfType<ProCamera2D>());
		public static void UpdateInstance(ProCamera2D newInstance) { _instance = newInstance; }

		Camera Cam => GetComponent<Camera>();

		void Awake()
		{
			_instance = this;
			if (Cam != null) size = Cam.orthographicSize;
			UpdateScreenSize();
		}

		void OnEnable() { PlayerLoop.LateUpdating -= AfterLateUpdate; PlayerLoop.LateUpdating += AfterLateUpdate; }
		void OnDisable() { PlayerLoop.LateUpdating -= AfterLateUpdate; }

		// Moves once a frame, unless a script already did so this frame (e.g. with unscaled time).
		void AfterLateUpdate()
		{
			if (this == null) { PlayerLoop.LateUpdating -= AfterLateUpdate; return; }
			if (movedFrame != Time.frameCount && isActiveAndEnabled) Move(Time.deltaTime);
		}

		public void UpdateScreenSize()
		{
			Camera cam = Cam;
			float aspect = cam != null ? cam.aspect : (float)Screen.width / Screen.height;
			ScreenSizeInWorldCoordinates = new Vector2(size * 2f * aspect, size * 2f);
		}

		/// <summary>
		/// The duration argument is ignored in this stub, so the target joins at full influence at
		/// once, whereas ProCamera2D raises the new target's influence to the given values over
		/// that many seconds.
		/// </summary>
		public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default)
		{
			var target = new CameraTarget { TargetTransform = targetTransform, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV, TargetOffset = targetOffset };
			CameraTargets.Add(target);
			return target;
		}

		public CameraTarget GetCameraTarget(Transform targetTransform) => CameraTargets.Find(t => t.TargetTransform == targetTransform);
		/// <summary>
		/// Here duration is ignored and matching targets are dropped at once, whereas ProCamera2D
		/// first fades the target's influence to zero over that time and then removes it.
		/// </summary>
		public void RemoveCameraTarget(Transform targetTransform, float duration = 0f) => CameraTargets.RemoveAll(t => t.TargetTransform == targetTransform);
		/// <summary>
		/// Here duration is ignored and the list is emptied at once, unlike ProCamera2D, which
		/// fades every target out over that time.
		/// </summary>
		public void RemoveAllCameraTargets(float duration = 0f) => CameraTargets.Clear();

		/// <summary>
		/// The new influences apply at once because duration is ignored, whereas ProCamera2D eases
		/// the target to them over that many seconds.
		/// </summary>
		public void AdjustCameraTargetInfluence(CameraTarget cameraTarget, float targetInfluenceH, float targetInfluenceV, float duration = 0f)
		{
			if (cameraTarget == null) return;
			cameraTarget.TargetInfluenceH = targetInfluenceH;
			cameraTarget.TargetInfluenceV = targetInfluenceV;
		}

		public void AdjustCameraTargetInfluence(Transform cameraTargetTransform, float targetInfluenceH, float targetInfluenceV, float duration = 0f)
			=> AdjustCameraTargetInfluence(GetCameraTarget(cameraTargetTransform), targetInfluenceH, targetInfluenceV, duration);

		/// <summary>Shifts this frame's destination by the given amount.</summary>
		public void ApplyInfluence(Vector2 influence) { influences += influence; }

		public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
		{
			transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
			CameraTargetPosition = new Vector3(cameraPos.x, cameraPos.y, CameraTargetPosition.z);
		}

		public void AddPreMover(IPreMover mover) => Add(preMovers, mover, m => m.PrMOrder);
		public void RemovePreMover(IPreMover mover) => preMovers.Remove(mover);
		public void AddPositionOverrider(IPositionOverrider overrider) => Add(positionOverriders, overrider, o => o.POOrder);
		public void RemovePositionOverrider(IPositionOverrider overrider) => positionOverriders.Remove(overrider);
		public void AddSizeOverrider(ISizeOverrider overrider) => Add(sizeOverriders, overrider, o => o.SOOrder);
		public void RemoveSizeOverrider(ISizeOverrider overrider) => sizeOverriders.Remove(overrider);

		static void Add<T>(List<T> list, T item, Func<T, int> order)
		{
			if (item == null || list.Contains(item)) return;
			list.Add(item);
			list.Sort((a, b) => order(a).CompareTo(order(b)));
		}

		/// <summary>One step of the camera, deltaTime seconds long.</summary>
		public void Move(float deltaTime)
		{
			movedFrame = Time.frameCount;
			DeltaTime = deltaTime;
			influences = Vector2.zero;
			foreach (IPreMover m in preMovers.ToArray()) m.PreMove(deltaTime);

			float sumH = 0f, sumV = 0f, x = 0f, y = 0f;
			foreach (CameraTarget t in CameraTargets)
			{
				if (t.TargetTransform == null) continue;
				Vector3 p = t.TargetPosition;
				x += p.x * t.TargetInfluenceH; sumH += t.TargetInfluenceH;
				y += p.y * t.TargetInfluenceV; sumV += t.TargetInfluenceV;
			}
			if (sumH > 0f) CameraTargetPosition.x = x / sumH;
			if (sumV > 0f) CameraTargetPosition.y = y / sumV;

			Vector3 pos = transform.position;
			pos.x = Follow(pos.x, CameraTargetPosition.x + influences.x, HorizontalFollowSmoothness, deltaTime);
			pos.y = Follow(pos.y, CameraTargetPosition.y + influences.y, VerticalFollowSmoothness, deltaTime);
			ProCamera2DNumericBoundaries bounds = GetComponent<ProCamera2DNumericBoundaries>();
			if (bounds != null && bounds.enabled) pos = bounds.Limit(pos, ScreenSizeInWorldCoordinates);
			foreach (IPositionOverrider o in positionOverriders.ToArray()) pos = o.OverridePosition(deltaTime, pos);
			transform.position = pos;

			Camera cam = Cam;
			size = cam != null ? cam.orthographicSize : size;
			foreach (ISizeOverrider o in sizeOverriders.ToArray()) size = o.OverrideSize(deltaTime, size);
			if (cam != null) cam.orthographicSize = size;
			UpdateScreenSize();
		}

		static float Follow(float from, float to, float smoothness, float deltaTime)
			=> smoothness <= 0f ? to : from + (to - from) * Mathf.Clamp01(1f - (float)Math.Exp(-deltaTime / smoothness));

		/// <summary>Puts the camera back on its targets at once.</summary>
		public void Reset(bool centerOnTargets = true)
		{
			influences = Vector2.zero;
			if (centerOnTargets) CenterOnTargets();
		}

		public void CenterOnTargets()
		{
			float h = HorizontalFollowSmoothness, v = VerticalFollowSmoothness;
			HorizontalFollowSmoothness = VerticalFollowSmoothness = 0f;
			Move(0f);
			HorizontalFollowSmoothness = h; VerticalFollowSmoothness = v;
		}
	}

	public enum EaseType { EaseInOut, EaseOut, EaseIn, Linear }

	public static class Utils
	{
		/// <summary>From start to end at progress value (clamped to 0..1) along a cubic ease.</summary>
		public static float EaseFromTo(float start, float end, float value, EaseType type = EaseType.EaseInOut)
		{
			float t = Mathf.Clamp01(value);
			switch (type)
			{
				case EaseType.EaseIn: t = t * t * t; break;
				case EaseType.EaseOut: t = 1f - (1f - t) * (1f - t) * (1f - t); break;
				case EaseType.EaseInOut: t = t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f; break;
			}
			return start + (end - start) * t;
		}
	}
}
