/*
 * Keeps its fx object inactive until PostShow, then turns it on and records through Data that the
 * unlock screen was shown. GoToMainMenu starts the MAIN_MENU route from a fade-in callback.
 */
using UnityEngine;

public class ArenaUnlocked : UIPanelBase
{
    public GameObject fx;

    private object myParams;

    public override void Awake()
    {
        base.Awake();
        fx.SetActive(false);
    }

    public override void PreGameObjectEnable(RouteParams returnValue, object param = null)
    {
        base.PreGameObjectEnable(returnValue, param);
        this.myParams = param;
    }

    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);
        fx.SetActive(true);
        Data.SetArenaUnlockedShown(true);
    }

    public void GoToMainMenu()
    {
        UITransitionCanvas.WaitForFadeInAutonomous(() => SingletonBase<Router>.Instance.StartRoute("MAIN_MENU"));
    }
}
