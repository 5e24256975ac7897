using System.Collections;

/// <summary>
/// The panel side of a Route. Route and its IUIPanelAnimation call these steps in order while the
/// route is shown, focused and hidden.
/// </summary>
public interface IUIPanel
{
    void Init(Route route);
    void PreGameObjectEnable(RouteParams returnValue, object param = null);
    IEnumerator PreShow(RouteParams returnValue, object param = null);
    void PostShow(RouteParams returnValue, object param = null);
    IEnumerator PreHide(RouteParams returnValue, object param = null);
    void PostHide(RouteParams returnValue, object param = null);
    void OnGainFocus();
    void OnLooseFocus();
}
