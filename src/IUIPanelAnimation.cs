using System.Collections;

/// <summary>
/// Moves a Route's panel in and out. Show and Hide take their PanelAnimationParam from the
/// RouteParams, or the defaults when none is given. A step may return null when it has nothing to do.
/// </summary>
public interface IUIPanelAnimation
{
    void Init(Route route, IUIPanel panel);
    IEnumerator PreShow(RouteParams returnValue, object param = null);
    IEnumerator Show(RouteParams returnValue, object param = null);
    IEnumerator PreHide(RouteParams returnValue, object param = null);
    IEnumerator Hide(RouteParams returnValue, object param = null);
    void OnGainFocus();
    void OnLooseFocus();
    PanelAnimationParam GetDefaultShow();
    PanelAnimationParam GetDefaultHide();
    /// <summary>
    /// The next Show, or Hide, runs instantly.
    /// </summary>
    void SetSkipShowOnce();
    void SetSkipHideOnce();
}
