// Stand-in for DOTween Pro's animation components (ABSAnimationComponent, DOTweenAnimation, DOTweenPath): a tween set up on a component and played from there.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
	public enum TargetType { Unset, Camera, CanvasGroup, Image, Light, RectTransform, Renderer, SpriteRenderer, Rigidbody, Rigidbody2D, Text, Transform }

	public abstract class ABSAnimationComponent : MonoBehaviour
	{
		public UpdateType updateType;
		public bool isSpeedBased;
		public Tween tween;

		/// <summary>The tween was made by this component (a copied component still points at the original's).</summary>
		protected bool OwnTween => tween != null && ReferenceEquals(tween.target, this);

		public virtual void DOPlay() => tween.Play();
		public virtual void DOPause() => tween.Pause();
		public virtual void DORewind() => tween.Rewind();
		public virtual void DORestart() => tween.Restart();
		/// <summary>
		/// This stub only calls Play, so a tween running backwards keeps going backwards, while
		/// DOTween Pro calls PlayForward.
		/// </summary>
		public virtual void DOPlayForward() => tween.Play();
		public virtual void DOComplete() => tween.Complete();
		public virtual void DOKill() { tween.Kill(); tween = null; }
	}
}

namespace DG.Tweening
{
	/// <summary>
	/// This stub has fewer types than DOTween Pro, which also offers rotations, shakes, text and
	/// camera tweens. Make gives no tween for a type it does not handle.
	/// </summary>
	public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, Scale, Color, Fade, PunchPosition, PunchScale, UIWidthHeight }

	/// <summary>Builds its tween at Start (or on CreateTween) from the fields below; plays it at once when autoPlay is set.</summary>
	public class DOTweenAnimation : ABSAnimationComponent
	{
		public DOTweenAnimationType animationType;
		public TargetType targetType;
		public Component target;
		public string id = "";
		public float delay;
		public float duration = 1f;
		public Ease easeType = Ease.OutQuad;
		public float overshoot = 1.70158f;
		public int loops = 1;
		public LoopType loopType;
		public bool isIndependentUpdate, autoGenerate = true, autoPlay = true, autoKill = true;
		public float endValueFloat;
		public Vector3 endValueV3;
		public Color endValueColor = Color.white;
		public int vibrato = 10;
		public float elasticity = 1f;

		void Start()
		{
			if (!OwnTween && autoGenerate) CreateTween();
		}

		void OnDestroy() { if (OwnTween) tween.Kill(); tween = null; }

		public void CreateTween()
		{
			if (OwnTween) tween.Kill();
			Component t = target != null ? target : transform;
			tween = Make(t);
			if (tween == null) return;
			tween.SetDelay(delay).SetEase(easeType, overshoot).SetLoops(loops, loopType).SetAutoKill(autoKill)
				.SetUpdate(updateType, isIndependentUpdate).SetSpeedBased(isSpeedBased).SetTarget(this);
			if (!string.IsNullOrEmpty(id)) tween.SetId(id);
			if (!autoPlay) tween.Pause();
		}

		Tween Make(Component t)
		{
			Transform tr = t as Transform ?? t.transform;
			switch (animationType)
			{
				case DOTweenAnimationType.Move: return tr is RectTransform rt ? rt.DOAnchorPos(endValueV3, duration) : tr.DOMove(endValueV3, duration);
				case DOTweenAnimationType.LocalMove: return tr.DOLocalMove(endValueV3, duration);
				case DOTweenAnimationType.Rotate: return tr.DORotate(endValueV3, duration);
				case DOTweenAnimationType.Scale: return tr.DOScale(endValueV3, duration);
				case DOTweenAnimationType.PunchPosition: return tr.DOPunchPosition(endValueV3, duration, vibrato, elasticity);
				case DOTweenAnimationType.PunchScale: return tr.DOPunchScale(endValueV3, duration, vibrato, elasticity);
				case DOTweenAnimationType.UIWidthHeight: return tr is RectTransform r ? r.DOSizeDelta(endValueV3, duration) : null;
				case DOTweenAnimationType.Color:
					if (t.GetComponent<Graphic>() is Graphic g) return g.DOColor(endValueColor, duration);
					if (t.GetComponent<SpriteRenderer>() is SpriteRenderer sr) return sr.DOColor(endValueColor, duration);
					return null;
				case DOTweenAnimationType.Fade:
					if (t.GetComponent<CanvasGroup>() is CanvasGroup cg) return cg.DOFade(endValueFloat, duration);
					if (t.GetComponent<Graphic>() is Graphic gf) return gf.DOFade(endValueFloat, duration);
					if (t.GetComponent<SpriteRenderer>() is SpriteRenderer sf) return sf.DOFade(endValueFloat, duration);
					return null;
				default: return null;
			}
		}

		/// <summary>Goes back to the start and plays again.</summary>
		public void DORewindAndPlayNext()
		{
			tween.Rewind();
			tween.Play();
		}
	}

	/// <summary>Moves its object through the waypoints (wps) in duration seconds (or at duration units a second when speed-based), built at Awake.</summary>
	public class DOTweenPath : ABSAnimationComponent
	{
		public float delay;
		public float duration = 1f;
		public Ease easeType = Ease.OutQuad;
		public int loops = 1;
		public LoopType loopType;
		public string id = "";
		public bool isLocal, isIndependentUpdate, autoPlay = true, autoKill = true;
		public List<Vector3> wps = new List<Vector3>();

		void Awake()
		{
			Vector3 start = isLocal ? transform.localPosition : transform.position;
			var points = new List<Vector3> { start };
			points.AddRange(wps);
			float length = 0f;
			for (int i = 1; i < points.Count; i++) length += (points[i] - points[i - 1]).magnitude;
			float progress = 0f, time = isSpeedBased ? (duration > 0f ? length / duration : 0f) : duration;
			tween = DOTween.To(() => progress, p => { progress = p; Place(points, length, p); }, 1f, time)
				.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill)
				.SetUpdate(updateType, isIndependentUpdate).SetTarget(this);
			if (!string.IsNullOrEmpty(id)) tween.SetId(id);
			if (!autoPlay) tween.Pause();
		}

		void OnDestroy() { if (OwnTween) tween.Kill(); tween = null; }

		// Puts the object at fraction p of the path's length.
		void Place(List<Vector3> points, float length, float p)
		{
			Vector3 at = points[points.Count - 1];
			float d = p * length;
			for (int i = 1; i < points.Count; i++)
			{
				float seg = (points[i] - points[i - 1]).magnitude;
				if (d <= seg && seg > 0f) { at = points[i - 1] + (points[i] - points[i - 1]) * (d / seg); break; }
				d -= seg;
			}
			if (p >= 1f) at = points[points.Count - 1];
			if (isLocal) transform.localPosition = at; else transform.position = at;
		}
	}
}
