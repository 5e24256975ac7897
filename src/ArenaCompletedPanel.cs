/*
 * Shown when an arena is completed. PreShow hides the main panel's preload elements. PostShow
 * waits for the transition canvas fade, then turns off its panic button. Back or Escape routes to
 * the main menu.
 */
using System.Collections;
using UnityEngine;

public class ArenaCompletedPanel : UIPanelBase
{
    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);
		// The callback runs only once the fade completes, so the panic button stays enabled during
		// the transition.
		UITransitionCanvas.WaitForFadeInAutonomous(() => 
		{
			UITransitionCanvas.panicButtonEnabled = false;
		}, -1f, UITransitionCanvas.FadeType.FadeOut);
	}

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();
        MainPanel.HidePreloadStuff(myPanelAnimation);
        yield break;
    }

    public void BackPressed()
    {
        Router.Instance.StartRoute("MAIN_MENU");
        
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            BackPressed();
        }
    }
}
