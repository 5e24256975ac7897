using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Base of every routed panel. Route and its UIPanelAnimation call, in order: PreGameObjectEnable,
/// PreShow, PostShow (after the show animation), OnGainFocus; and on leaving OnLooseFocus, PreHide,
/// PostHide (after the hide animation, before the object is disabled).
/// </summary>
public class UIPanelBase : MonoBehaviour, IUIPanel
{
    [HideInInspector]
    public Route myRoute;

    /// <summary>
    /// Elements moved by DoAnimations when the panel reaches their trigger.
    /// </summary>
    public List<ElementAnimationParam> elementAnimations = new List<ElementAnimationParam>();

    /// <summary>
    /// With useTimer, AfterTimerMethod runs timerDuration seconds (real time) after PostShow.
    /// </summary>
    public bool useTimer = false;
    public float timerDuration = 2f;

    /// <summary>
    /// True from PostShow until the panel starts hiding; panels clear it themselves to block a
    /// second action.
    /// </summary>
    protected bool panelShownAndReady = false;
    protected bool hasFocus = false;
    private Coroutine timerCoroutine;

    /// <summary>
    /// Set by Route before the first show; null until then.
    /// </summary>
    protected IUIPanelAnimation myPanelAnimation
    {
        get
        {
            return myRoute == null ? null : myRoute.myPanelAnimation;
        }
    }

    public virtual void Awake()
    {
    }

    public virtual void Init(Route route)
    {
        myRoute = route;
    }

    /// <summary>
    /// Escape goes back one route, unless the panel has its own Update.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            GoBackOneRoute();
        }
    }

    /// <summary>
    /// Only the focused panel of the route on top of the Router's history takes Escape, so a
    /// panel under a modal ignores it.
    /// </summary>
    protected bool CanProcessEscape()
    {
        if (!hasFocus || myRoute == null || SingletonBase<Router>.Instance == null)
        {
            return false;
        }
        RouteCall current = SingletonBase<Router>.Instance.GetCurrentRouteCall();
        return current != null && current.routeId == myRoute.id;
    }

    public bool PanelShownAndReady()
    {
        return panelShownAndReady;
    }

    public virtual void GoBackOneRoute()
    {
        SingletonBase<Router>.Instance.GoBack(myRoute.id);
    }

    protected void StartRouteModal(string routeId, object param)
    {
        SingletonBase<Router>.Instance.StartRouteModal(routeId, param);
    }

    public virtual void PreGameObjectEnable(RouteParams returnValue, object param = null)
    {
    }

    public virtual IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();
        yield break;
    }

    public virtual void PostShow(RouteParams returnValue, object param = null)
    {
        panelShownAndReady = true;
        if (useTimer)
        {
            timerCoroutine = StartCoroutine(WaitForTimer());
        }
    }

    public virtual IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        PreHideStaticStuff();
        yield break;
    }

    public virtual void PostHide(RouteParams returnValue, object param = null)
    {
        panelShownAndReady = false;
    }

    /// <summary>
    /// Gaining focus gives UI input back, which the caller of the route usually turned off.
    /// </summary>
    public virtual void OnGainFocus()
    {
        hasFocus = true;
        InputManager.uiInputDisabled = false;
    }

    public virtual void OnLooseFocus()
    {
        hasFocus = false;
    }

    /// <summary>
    /// Steps every panel takes at the start of its PreShow.
    /// </summary>
    protected void PreShowStaticStuff()
    {
        panelShownAndReady = false;
    }

    /// <summary>
    /// Steps every panel takes at the start of its PreHide: not ready any more, timer stopped.
    /// </summary>
    protected void PreHideStaticStuff()
    {
        panelShownAndReady = false;
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }
    }

    private IEnumerator WaitForTimer()
    {
        yield return new WaitForSecondsRealtime(timerDuration);
        timerCoroutine = null;
        AfterTimerMethod();
    }

    protected virtual void AfterTimerMethod()
    {
    }

    /// <summary>
    /// Places every element with this trigger at its start position and tweens it to its end
    /// position, on unscaled time.
    /// </summary>
    protected void DoAnimations(ElementAnimationParam.Trigger trigger)
    {
        foreach (ElementAnimationParam p in elementAnimations)
        {
            if (p.trigger != trigger)
            {
                continue;
            }
            p.element.anchoredPosition = p.startPosition;
            p.element.DOAnchorPos(p.tween.value, p.tween.duration).SetDelay(p.tween.delay).SetEase(p.tween.ease, p.tween.overshoot).SetUpdate(true);
        }
    }

    /// <summary>
    /// Covers the screen with the transition, then runs action. The hide animation is skipped once,
    /// since it would not be seen behind the cover.
    /// </summary>
    protected IEnumerator DoFadeInBefore(Action action = null)
    {
        bool transitionFinished = false;
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn,
            new TransitionParam(-1f,
            () =>
            {
                transitionFinished = true;
            }, true)));
        yield return new WaitUntil(() => transitionFinished);
        myPanelAnimation.SetSkipHideOnce();
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Opens the settings panel on the given tab behind a full-screen transition.
    /// </summary>
    protected void GotoSettingsTab(SettingsPanelNEW.SettingsTab tab)
    {
        InputManager.uiInputDisabled = true;
        StartCoroutine(DoFadeInBefore(() =>
        {
            SingletonBase<Router>.Instance.StartRoute("SETTINGS_PANEL_NEW", new SettingsPanelParam { tab = tab });
        }));
    }
}
