/*
 * Event payload for router notifications: the event type, the Time.time at creation, the new and
 * old route calls and an optional parameter.
 */
using UnityEngine;
using System;

[Serializable]
public class RouterEvent:EventArgs
{
    public enum Type
    {
        RouteStarted,
        RouteQueued,
        BackOneRoute,
        BackQueued,
        PanelShown,
        PanelHidden
    }

    public Type type;
    public float eventTime;
    public RouteCall newRouteCall;
    public RouteCall oldRouteCall;
    public object param;

    public RouterEvent(Type inType, RouteCall inNewRouteCall = null, RouteCall inOldRouteCall = null, object inParam = null)
    {
        type = inType;
        eventTime = Time.time;
        newRouteCall = inNewRouteCall;
        oldRouteCall = inOldRouteCall;
        param = inParam;
    }
}
