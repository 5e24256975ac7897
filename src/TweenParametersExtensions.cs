using DG.Tweening;
using UnityEngine;

/// <summary>
/// DOTween calls taking their duration, delay, ease and overshoot from TweenParameters; without an
/// end value the parameters' own value is the end value. Like the game's other UI tweens they run on
/// unscaled time, so they go on while the game's time scale is 0.
/// </summary>
public static class TweenParametersExtensions
{
    static Tweener Apply(Tweener tween, float delay, Ease ease, float overshoot)
    {
        return tween.SetDelay(delay).SetEase(ease, overshoot).SetUpdate(true);
    }

    public static Tweener DOFade(this CanvasGroup target, TweenParameters p)
    {
        return target.DOFade(p.value, p);
    }

    public static Tweener DOFade(this CanvasGroup target, float endValue, TweenParameters p)
    {
        return Apply(target.DOFade(endValue, p.duration), p.delay, p.ease, p.overshoot);
    }

    public static Tweener DOAnchorPosX(this RectTransform target, TweenParameters p)
    {
        return target.DOAnchorPosX(p.value, p);
    }

    public static Tweener DOAnchorPosX(this RectTransform target, float endValue, TweenParameters p)
    {
        return Apply(target.DOAnchorPosX(endValue, p.duration), p.delay, p.ease, p.overshoot);
    }

    public static Tweener DOAnchorPosY(this RectTransform target, TweenParameters p)
    {
        return target.DOAnchorPosY(p.value, p);
    }

    public static Tweener DOAnchorPosY(this RectTransform target, float endValue, TweenParameters p)
    {
        return Apply(target.DOAnchorPosY(endValue, p.duration), p.delay, p.ease, p.overshoot);
    }

    public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, TweenParametersVector2 p)
    {
        return Apply(target.DOAnchorPos(endValue, p.duration), p.delay, p.ease, p.overshoot);
    }

    public static Tweener DOScale(this Transform target, TweenParameters p)
    {
        return Apply(target.DOScale(p.value, p.duration), p.delay, p.ease, p.overshoot);
    }

    public static Tweener DOScale(this Transform target, TweenParametersVector3 p)
    {
        return Apply(target.DOScale(p.value, p.duration), p.delay, p.ease, p.overshoot);
    }

    public static Tweener DOScaleY(this Transform target, TweenParameters p)
    {
        return target.DOScaleY(p.value, p);
    }

    public static Tweener DOScaleY(this Transform target, float endValue, TweenParameters p)
    {
        return Apply(target.DOScaleY(endValue, p.duration), p.delay, p.ease, p.overshoot);
    }
}
