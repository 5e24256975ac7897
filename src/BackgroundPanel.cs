/*
 * Turns a background canvas on or off in response to router events, and keeps it disabled from
 * Awake until the first event. On PanelShown it hides the canvas only when the event param is a
 * string listed in hidePanelRouteIDList. On RouteStarted it hides the canvas only when both the
 * old and the new route IDs are in that list, and shows it otherwise. The listener lives from
 * OnEnable to OnDisable.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BackgroundPanel : MonoBehaviour
{
    public Canvas myCanvas;

    public List<string> hidePanelRouteIDList = new List<string>();

    private void Awake()
    {
        myCanvas.enabled = false;
    }

    private void OnEnable()
    {
        Router.AddRouterEventsListener(RouterEventRecieved);
    }

    private void OnDisable()
    {
        Router.RemoveRouterEventsListener(RouterEventRecieved);
    }

    void RouterEventRecieved(object sender, RouterEvent e)
    {
        if (e.type == RouterEvent.Type.PanelShown)
        {
            SetCanvasEnabled(NeedToEnableOnShow(e.param));
        }
        else if (e.type == RouterEvent.Type.RouteStarted)
        {
            // A missing old or new route call, for example on the very first route, always shows
            // the canvas.
            if (e.newRouteCall != null && e.oldRouteCall != null)
            {
                SetCanvasEnabled(NeedToEnableOnStart(e.newRouteCall, e.oldRouteCall));
            }
            else
            {
                SetCanvasEnabled(true);
            }
        }
    }

    void SetCanvasEnabled(bool value)
    {
        // The write is skipped when the value is unchanged.
        if (value != myCanvas.enabled)
        {
            myCanvas.enabled = value;
        }
    }

    bool NeedToEnableOnShow(object param)
    {
        // A non-string param, including null, keeps the canvas shown.
        if (!(param is string))
        {
            return true;
        }

        string routeID = (string)param;

        if (hidePanelRouteIDList.Contains(routeID))
        {
            return false;
        }

        return true;
    }

    bool NeedToEnableOnStart(RouteCall newRouteCall, RouteCall oldRouteCall)
    {
        if (hidePanelRouteIDList.Contains(newRouteCall.routeId) && hidePanelRouteIDList.Contains(oldRouteCall.routeId))
        {
            return false;
        }

        return true;
    }
}
