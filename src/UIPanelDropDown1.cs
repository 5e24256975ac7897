/*
 * Drives a panel that slides in and out on its RectTransform, tracked by panelAnimationState.
 * PreShow and PreHide wait until the state is Idle, then mark it as showing or hiding; ShowPanel
 * and HideInstantly set it back to Idle. Show activates the object and starts the slide from
 * startPositionShow to endPositionShow, then UI input is enabled again.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class UIPanelDropDown1 : UIPanelBase
{
    public enum PanelState
    {
        InShowingAnim,
        InHidingAnim,
        Idle
    }

    public bool skipHidingAnimation;
    public Vector2 startPositionShow = new Vector2(0f, 1000f);
    public Vector2 endPositionShow = new Vector2(0f, 0f);

    public Vector2 startPositionHide = new Vector2(0f, 0f);
    public Vector2 endPositionHide = new Vector2(0f, 1000f);

    public float timeToShow = 0.4f;
    public float timeToHide = 0.4f;

    public Ease easeShow = Ease.OutBack;
    public Ease easeHide = Ease.InBack;
    public float easeOvershootShow = 1.05f;
    public float easeOvershootHide = 1.05f;

    protected PanelState _panelAnimationState = PanelState.Idle;
    public PanelState panelAnimationState
    {
        get
        {
            return _panelAnimationState;
        }
        protected set
        {
            _panelAnimationState = value;
        }
    }

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        // Waits one frame at a time and logs a warning on each frame, so a show can't start while
        // another animation is running.
        while (panelAnimationState != PanelState.Idle)
        {
            Debug.LogWarning("Tried to SHOW Panel that is not ready");
            yield return null;
        }
        panelAnimationState = PanelState.InShowingAnim;
    }

    public IEnumerator Show(RouteParams returnValue, object param = null)
    {
        // START ANIMATION
        gameObject.SetActive(true);

        // Show returns at once; the slide runs as its own coroutine, so the caller does not wait
        // for it.
        StartCoroutine(ShowPanel());
        yield break;
    }

    protected virtual IEnumerator ShowPanel()
    {
        RectTransform rt = (RectTransform)transform;
        rt.anchoredPosition = startPositionShow;
        yield return rt.DOAnchorPos(endPositionShow, timeToShow).SetEase(easeShow, easeOvershootShow).WaitForCompletion();
        // The panel ends at zero whatever endPositionShow is.
        rt.anchoredPosition = Vector2.zero;
        panelAnimationState = PanelState.Idle;
        InputManager.uiInputDisabled = false;
    }

    public override IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        PreHideStaticStuff();

        while (panelAnimationState != PanelState.Idle)
        {
            Debug.LogWarning("Tried to HIDE Panel that is not ready, state:" + panelAnimationState + " obj:" + name);
            yield return null;
        }
        panelAnimationState = PanelState.InHidingAnim;
    }

    protected IEnumerator DoFadeInBefore(System.Action action = null)
    {
        // Sends a fade-in transition event whose callback sets the flag, waits until it fires,
        // then sets skipHidingAnimation and runs the optional action.
        bool transitionFinished = false;
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn,
            new TransitionParam(-1f,
            () =>
            {
                transitionFinished = true;
            }, true)));
        yield return new WaitUntil(() => transitionFinished);
        skipHidingAnimation = true;
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Jumps straight to endPositionHide and Idle without a tween, and deactivates the object first
    /// if asked.
    /// </summary>
    protected virtual void HideInstantly(bool deactiveGameobject = true)
    {
        if (deactiveGameobject)
        {
            gameObject.SetActive(false);
        }
        RectTransform rt = (RectTransform)transform;
        rt.anchoredPosition = endPositionHide;
        panelAnimationState = PanelState.Idle;
    }
}
