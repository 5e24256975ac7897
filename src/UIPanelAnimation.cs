using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Slides or fades a Route's panel in and out with DOTween, on unscaled time so it also runs while
/// the game is paused. It moves its own RectTransform (the panel's, when it sits on the panel) and
/// fades its own CanvasGroup.
/// </summary>
public class UIPanelAnimation : MonoBehaviour, IUIPanelAnimation
{
    public PanelAnimationParam defaultShow = new PanelAnimationParam(PanelAnimationDirection.SlideDown);
    public PanelAnimationParam defaultHide = new PanelAnimationParam(PanelAnimationDirection.SlideUp);

    private Route myRoute;
    private IUIPanel myPanel;
    private RectTransform rectTransform;
    private CanvasGroup canvasGroup;
    private Tween currentTween;
    private PanelAnimationParam showing;
    private bool skipShowOnce;
    private bool skipHideOnce;
    private bool showStarted;
    private bool shownOnce;

    public void Init(Route route, IUIPanel panel)
    {
        myRoute = route;
        myPanel = panel;
        rectTransform = transform as RectTransform;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Where a panel shown in this direction starts: SlideDown comes from one canvas height above,
    /// SlideLeft from one canvas width to the right; fades and Instant start in place.
    /// </summary>
    public static Vector2 GetStartPosition(PanelAnimationDirection direction)
    {
        switch (direction)
        {
            case PanelAnimationDirection.SlideDown: return new Vector2(0, SceneSingletonBase<UIRoot>.Instance.GetCanvasHeight());
            case PanelAnimationDirection.SlideUp: return new Vector2(0, -SceneSingletonBase<UIRoot>.Instance.GetCanvasHeight());
            case PanelAnimationDirection.SlideLeft: return new Vector2(SceneSingletonBase<UIRoot>.Instance.GetCanvasWidth(), 0);
            case PanelAnimationDirection.SlideRight: return new Vector2(-SceneSingletonBase<UIRoot>.Instance.GetCanvasWidth(), 0);
            default: return Vector2.zero;
        }
    }

    /// <summary>
    /// Where a panel leaves to while another one comes in with this direction: the side opposite
    /// to GetStartPosition.
    /// </summary>
    public static Vector2 GetInversePosition(PanelAnimationDirection direction)
    {
        return -GetStartPosition(direction);
    }

    private static bool IsFade(PanelAnimationDirection direction)
    {
        return direction == PanelAnimationDirection.FadeIn || direction == PanelAnimationDirection.FadeOut;
    }

    private static bool IsInstant(PanelAnimationParam p)
    {
        return p.direction == PanelAnimationDirection.Instant || p.duration <= 0f;
    }

    private static void RunActions(List<Action> actions)
    {
        foreach (Action a in actions)
        {
            a();
        }
    }

    /// <summary>
    /// A running tween is killed without its callbacks, so a hide still running does not disable
    /// a panel that is being shown again.
    /// </summary>
    private void KillTween()
    {
        if (currentTween != null)
        {
            currentTween.Kill();
            currentTween = null;
        }
    }

    /// <summary>
    /// A panel woken with its group rather than by its route's show is put away until it is shown.
    /// </summary>
    void Start()
    {
        if (!showStarted && myRoute != null)
        {
            myRoute.DisableGameObject();
        }
    }

    /// <summary>
    /// Puts the panel at the start of its show before the panel's own PreShow runs. On its first
    /// show the panel waits a frame, so that it and its children start before its PreShow reads them.
    /// </summary>
    public IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        showStarted = true;
        KillTween();
        showing = returnValue.showParam != null ? returnValue.showParam : defaultShow;
        if (canvasGroup != null)
        {
            canvasGroup.alpha = IsFade(showing.direction) && !IsInstant(showing) ? 0f : 1f;
        }
        rectTransform.anchoredPosition = IsInstant(showing) ? Vector2.zero : GetStartPosition(showing.direction);
        if (shownOnce)
        {
            return null;
        }
        shownOnce = true;
        return WaitForStart();
    }

    private IEnumerator WaitForStart()
    {
        yield return null;
    }

    /// <summary>
    /// Ends once the panel is in place, then calls the panel's PostShow. A skip set by the panel's
    /// PreShow puts it in place at once.
    /// </summary>
    public IEnumerator Show(RouteParams returnValue, object param = null)
    {
        PanelAnimationParam p = showing != null ? showing : defaultShow;
        showing = null;
        if (skipShowOnce)
        {
            skipShowOnce = false;
            p = PanelAnimationParam.GetInstant();
        }
        RunActions(p.animationStart);

        if (!IsInstant(p))
        {
            Tween tween;
            if (IsFade(p.direction) && canvasGroup != null)
            {
                tween = canvasGroup.DOFade(1f, p.duration);
            }
            else
            {
                tween = rectTransform.DOAnchorPos(Vector2.zero, p.duration);
            }
            currentTween = tween.SetEase(p.ease, p.easeOvershoot).SetUpdate(true);
            yield return tween.WaitForCompletion();
            currentTween = null;
        }
        rectTransform.anchoredPosition = Vector2.zero;
        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1f;
        }

        RunActions(p.animationEnd);
        myPanel.PostShow(returnValue, param);
    }

    public IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        return null;
    }

    /// <summary>
    /// With syncHideAnimation the route moves on at once and this panel leaves while the next one
    /// comes in; otherwise the hide is waited for. At the end the panel's PostHide runs and the
    /// Route disables its object.
    /// </summary>
    public IEnumerator Hide(RouteParams returnValue, object param = null)
    {
        KillTween();
        PanelAnimationParam p = returnValue.hideParam != null ? returnValue.hideParam : defaultHide;
        if (skipHideOnce)
        {
            skipHideOnce = false;
            p = PanelAnimationParam.GetInstant();
        }
        RunActions(p.animationStart);

        if (IsInstant(p))
        {
            FinishHide(p, returnValue, param);
            yield break;
        }

        Tween tween;
        if (IsFade(p.direction) && canvasGroup != null)
        {
            tween = canvasGroup.DOFade(0f, p.duration);
        }
        else
        {
            tween = rectTransform.DOAnchorPos(GetInversePosition(p.direction), p.duration);
        }
        currentTween = tween.SetEase(p.ease, p.easeOvershoot).SetUpdate(true).OnComplete(() =>
        {
            currentTween = null;
            FinishHide(p, returnValue, param);
        });

        if (!p.syncHideAnimation)
        {
            yield return tween.WaitForCompletion();
        }
    }

    private void FinishHide(PanelAnimationParam p, RouteParams returnValue, object param)
    {
        RunActions(p.animationEnd);
        myPanel.PostHide(returnValue, param);
        myRoute.DisableGameObject();
    }

    public void OnGainFocus()
    {
    }

    public void OnLooseFocus()
    {
    }

    public PanelAnimationParam GetDefaultShow()
    {
        return defaultShow;
    }

    public PanelAnimationParam GetDefaultHide()
    {
        return defaultHide;
    }

    public void SetSkipShowOnce()
    {
        skipShowOnce = true;
    }

    public void SetSkipHideOnce()
    {
        skipHideOnce = true;
    }
}
