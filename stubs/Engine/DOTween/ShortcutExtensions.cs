// Stand-in for DOTween's shortcut extension methods (ShortcutExtensions and the UI, Sprite and Audio modules): tweens bound to a component's value.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// A shortcut tween has its component as target, so it is killed once the component is destroyed.
		internal static TweenerCore<float, float, FloatOptions> Float(UnityEngine.Object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
			=> DOTween.To(get, set, end, duration).SetTarget(target);
		internal static TweenerCore<Vector2, Vector2, VectorOptions> V2(UnityEngine.Object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration, bool snapping)
			=> DOTween.To(get, snapping ? v => set(new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y))) : set, end, duration).SetTarget(target);
		internal static TweenerCore<Vector3, Vector3, VectorOptions> V3(UnityEngine.Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration)
			=> DOTween.To(get, set, end, duration).SetTarget(target);
		internal static TweenerCore<Color, Color, ColorOptions> Col(UnityEngine.Object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration)
			=> DOTween.To(get, set, end, duration).SetTarget(target);
		/// <summary>Fades only the alpha, leaving the colour as it is at each step.</summary>
		internal static TweenerCore<float, float, FloatOptions> Alpha(UnityEngine.Object target, DOGetter<Color> get, DOSetter<Color> set, float end, float duration)
			=> Float(target, () => get().a, a => { Color c = get(); c.a = a; set(c); }, end, duration);

		/// <summary>Shakes around the start value and comes back to it: vibrato half-waves that die out; elasticity scales the backward swings.</summary>
		internal static Tweener Punch(UnityEngine.Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
		{
			float el = Mathf.Clamp01(elasticity);
			return new TweenerCore<Vector3, Vector3, VectorOptions>(get, set, punch, duration, (s, p, e) =>
			{
				if (e >= 1f) return s;
				float w = (float)Math.Sin(Math.PI * Math.Max(1, vibrato) * e) * (1f - e);
				if (w < 0f) w *= el;
				return new Vector3(s.x + p.x * w, s.y + p.y * w, s.z + p.z * w);
			}, null) { easeType = Ease.Linear }.SetTarget(target);
		}

		/// <summary>
		/// snapping is ignored in this stub, so the position is never rounded, unlike DOTween,
		/// which snaps it to whole numbers.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> V3(target, () => target.position, v => target.position = v, endValue, duration);
		/// <summary>
		/// As with DOMove, snapping is ignored here, while DOTween rounds the local position to
		/// whole numbers.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
		/// <summary>
		/// The three Euler angles are lerped directly, so 350 to 10 degrees turns the long way
		/// through 180, while DOTween's default rotate mode takes the shortest path.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform target, Vector3 endValue, float duration)
			=> V3(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
			=> V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
			=> target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		public static TweenerCore<float, float, FloatOptions> DOScaleY(this Transform target, float endValue, float duration)
			=> Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
			=> Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
		/// <summary>
		/// snapping is ignored in this stub, while DOTween rounds the punched position to whole
		/// numbers.
		/// </summary>
		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
			=> Punch(target, () => target.localPosition, v => target.localPosition = v, punch, duration, vibrato, elasticity);

		public static TweenerCore<float, float, FloatOptions> DOFade(this Material target, float endValue, float duration)
			=> Alpha(target, () => target.color, c => target.color = c, endValue, duration);
		public static TweenerCore<float, float, FloatOptions> DOIntensity(this Light target, float endValue, float duration)
			=> Float(target, () => target.intensity, v => target.intensity = v, endValue, duration);

		public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
		public static int DOPause(this Component target) => DOTween.Pause(target);
		public static int DOPlay(this Component target) => DOTween.Play(target);
	}

	public static class DOTweenModuleUI
	{
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
			=> ShortcutExtensions.V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
			=> ShortcutExtensions.V2(target, () => target.anchoredPosition, v => target.anchoredPosition = new Vector2(v.x, target.anchoredPosition.y),
				new Vector2(endValue, 0f), duration, snapping);
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
			=> ShortcutExtensions.V2(target, () => target.anchoredPosition, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v.y),
				new Vector2(0f, endValue), duration, snapping);
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
			=> ShortcutExtensions.V2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);
		/// <summary>
		/// snapping is not passed on here, so the anchored position is never rounded, unlike
		/// DOTween with snapping set.
		/// </summary>
		public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
			=> ShortcutExtensions.Punch(target, () => target.anchoredPosition, v => target.anchoredPosition = v, punch, duration, vibrato, elasticity);

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
			=> ShortcutExtensions.Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
			=> ShortcutExtensions.Col(target, () => target.color, c => target.color = c, endValue, duration);
		public static TweenerCore<float, float, FloatOptions> DOFade(this Graphic target, float endValue, float duration)
			=> ShortcutExtensions.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) => ((Graphic)target).DOColor(endValue, duration);
		public static TweenerCore<float, float, FloatOptions> DOFade(this Image target, float endValue, float duration) => ((Graphic)target).DOFade(endValue, duration);
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Text target, Color endValue, float duration) => ((Graphic)target).DOColor(endValue, duration);
		public static TweenerCore<float, float, FloatOptions> DOFade(this Text target, float endValue, float duration) => ((Graphic)target).DOFade(endValue, duration);
	}

	public static class DOTweenModuleSprite
	{
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
			=> ShortcutExtensions.Col(target, () => target.color, c => target.color = c, endValue, duration);
		public static TweenerCore<float, float, FloatOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
			=> ShortcutExtensions.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
	}

	public static class DOTweenModuleAudio
	{
		public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
			=> ShortcutExtensions.Float(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration);
		public static TweenerCore<float, float, FloatOptions> DOPitch(this AudioSource target, float endValue, float duration)
			=> ShortcutExtensions.Float(target, () => target.pitch, v => target.pitch = v, endValue, duration);
	}
}
