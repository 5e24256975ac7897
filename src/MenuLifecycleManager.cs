/*
 * Listens to router events while enabled and keeps a current and last snapshot of menu navigation.
 * For route starts, back navigation and panel shows and hides it rolls the snapshots (shallow copy
 * of current into last, then a new time and frame stamp), records the event's routes, tag and
 * parameter, and broadcasts both as a menu lifecycle event through the event manager. Route starts
 * also send a "menu_click" analytics event for non-level, non-arena routes; a second overload adds
 * a tab name.
 */
using System;
using System.Text;
using UnityEngine;

public class MenuLifecycleManager : MultipleObjectsOnSingleton<EventManager, MenuLifecycleManager>
{
    Snapshot currentSnapshot = new Snapshot();
    Snapshot lastSnapShot = new Snapshot();

    void OnEnable() {
        Router.AddRouterEventsListener(RouterEventRecieved);
    }

    void OnDisable() {
        Router.RemoveRouterEventsListener(RouterEventRecieved);
    }

    void RouterEventRecieved(object sender, RouterEvent e) {
        switch (e.type)
        {
            case RouterEvent.Type.RouteStarted:
                PrepareSnapshots();
                currentSnapshot.eventType = e.type;
                currentSnapshot.newRouteCall = e.newRouteCall;
                SendAnalyticMenuEvent(e.newRouteCall.routeId, e.newRouteCall.param);
                currentSnapshot.oldRouteCall = e.oldRouteCall;
                // newRouteCall must be non-null here, since its route id is read without a check.
                currentSnapshot.routeTag = RouterLists.staticRoutes[e.newRouteCall.routeId].tag;
                currentSnapshot.param = e.param;
                FinishSnapshot();
                break;
            // Queued routes and backs update nothing and send nothing; only the events that
            // actually happen are recorded.
            case RouterEvent.Type.RouteQueued:
                break;
            case RouterEvent.Type.BackOneRoute:
                PrepareSnapshots();
                currentSnapshot.eventType = e.type;
                currentSnapshot.newRouteCall = e.newRouteCall;
                currentSnapshot.oldRouteCall = e.oldRouteCall;
                // Going back with no new route call leaves routeTag at the previous event's value.
                if (e.newRouteCall != null) {
                    currentSnapshot.routeTag = RouterLists.staticRoutes[e.newRouteCall.routeId].tag;
                }
                currentSnapshot.param = e.param;
                FinishSnapshot();
                break;
            case RouterEvent.Type.BackQueued:
                break;
            case RouterEvent.Type.PanelShown:
                // Panel events change only eventType and param; route calls and routeTag carry
                // over from the last route event.
                PrepareSnapshots();
                currentSnapshot.eventType = e.type;
                currentSnapshot.param = e.param;
                FinishSnapshot();
                break;
            case RouterEvent.Type.PanelHidden:
                PrepareSnapshots();
                currentSnapshot.eventType = e.type;
                currentSnapshot.param = e.param;
                FinishSnapshot();
                break;
            default:
                // Other types throw in the editor and are ignored in builds.
                if (UnityEngine.Application.isEditor) {
                    throw new Exception("Uncaught Router message in MenuLifecycle manager.");
                }
                break;
        }
    }

    void PrepareSnapshots() {
        SetLastSnapshot();
        SetupCurrentSnapshot();
    }

    void FinishSnapshot() {
        // The event gets both snapshots, last first; lastSnapShot is a fresh copy, currentSnapshot
        // the object that keeps being updated.
        SingletonBase<EventManager>.Instance.SendMenuLifecycleEvent(new MenuLifecycleEvent(lastSnapShot, currentSnapshot));
    }

    void SetLastSnapshot() {
        lastSnapShot = currentSnapshot.ShallowCopy();
    }

    void SetupCurrentSnapshot() {
        currentSnapshot.time = UnityEngine.Time.time;
        currentSnapshot.frameCount = UnityEngine.Time.frameCount;
    }

    public string GetSnapshots() {
        StringBuilder sb = new StringBuilder();
        sb.Append("Current menu snapshot:");
        sb.Append(currentSnapshot.ToString());
        sb.Append("...Last menu snapshot:");
        sb.Append(lastSnapShot.ToString());
        return sb.ToString();
    }

    public void SendAnalyticMenuEvent(string routeId, object param)
    {
        // This route id is skipped entirely, before any lookup.
        if (routeId == "EMPTY_ROUTE") {
            return;
        }

        // Only routes listed in staticRoutes and tagged neither LEVEL nor ARENA are reported;
        // unknown ids send nothing.
        if (RouterLists.staticRoutes.ContainsKey(routeId) &&
            RouterLists.staticRoutes[routeId].tag != RouteTypeTag.LEVEL &&
            RouterLists.staticRoutes[routeId].tag != RouteTypeTag.ARENA)
        {
                ApiAnalytic.AnalyticEventBasic analyticEvent = new ApiAnalytic.AnalyticEventBasic();
            // For the two level-info routes a ParamUILevelInfo param adds level details: a level
            // play supplies id and name directly; otherwise the level's name is looked up in the
            // app state's level play list, and the id is set only if that lookup finds something.
            if (routeId == "LEVEL_INFO" || routeId == "LEVEL_INFO_D")
            {

                if (param != null && (param is ParamUILevelInfo))
                {
                    ParamUILevelInfo paramUILevelInfo = param as ParamUILevelInfo;
                    if (paramUILevelInfo.levelPlay != null)
                    {
                        analyticEvent.parameters.level_id = paramUILevelInfo.levelPlay.level.id.ToString();
                        analyticEvent.parameters.level_name = paramUILevelInfo.levelPlay.level.name;
                    }
                    else if (paramUILevelInfo.level != null)
                    {
                         StateLevelPlay levelPlayState = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(paramUILevelInfo.level.levelName);
                        if (levelPlayState != null)
                        {
                            analyticEvent.parameters.level_id = levelPlayState.level.id.ToString();
                        }
                        analyticEvent.parameters.level_name = paramUILevelInfo.level.levelName;
                    }
                }

            }
            // The panel name is the lowercased route id, so "LEVEL_INFO" becomes "level_info".
            analyticEvent.parameters.panel_name = routeId.ToLower();
            SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("menu_click", analyticEvent, false);
        }
    }

    public void SendAnalyticMenuEvent(string routeId, object param, string tabId)
    {
        if (routeId == "EMPTY_ROUTE") {
            return;
        }

        // Unlike the two-argument overload, this one also requires an available user, and it adds
        // the tab id but never level details.
        if (RouterLists.staticRoutes.ContainsKey(routeId) &&
            RouterLists.staticRoutes[routeId].tag != RouteTypeTag.LEVEL &&
            RouterLists.staticRoutes[routeId].tag != RouteTypeTag.ARENA && SingletonBase<ZenririoNetworkManager>.Instance.IsUserAvailable())
        {
            ApiAnalytic.AnalyticEventBasic analyticEvent = new ApiAnalytic.AnalyticEventBasic();
            analyticEvent.parameters.panel_name = routeId.ToLower();
            analyticEvent.parameters.panel_tab_name = tabId;
            SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("menu_click", analyticEvent, false);
        }
    }

    public class Snapshot
    {
        /// <summary>
        /// time and frameCount are stamped on every recorded event; the other fields are set per
        /// event type in RouterEventRecieved.
        /// </summary>
        public float time;
        public int frameCount;
        public RouteTypeTag routeTag;
        public RouterEvent.Type eventType;
        public RouteCall newRouteCall;
        public RouteCall oldRouteCall;
        public object param;

        public Snapshot() {
        }

        public Snapshot ShallowCopy() {
            return (Snapshot)MemberwiseClone();
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            // A route start prints, for example, "Starting route:(Modal)SHOP old route was:HOME
            // @time:3.2 @frame:190 @tag:" followed by the tag; panel events print only the time,
            // frame and tag part.
            if (eventType == RouterEvent.Type.RouteStarted && newRouteCall != null) {
                sb.Append("Starting route:");
                if (newRouteCall.modal) {
                    sb.Append("(Modal)");
                }
                sb.Append(newRouteCall.routeId);
                if (oldRouteCall != null) {
                    sb.Append(" old route was:");
                    if (oldRouteCall.modal) {
                        sb.Append("(Modal)");
                    }
                    sb.Append(oldRouteCall.routeId);
                }
            }
            else if(eventType == RouterEvent.Type.BackOneRoute)
            {
                sb.Append("Going BACK from route:");
                if (oldRouteCall.modal) {
                    sb.Append("(Modal)");
                }
                sb.Append(oldRouteCall.routeId);
                sb.Append(" to route:");
                sb.Append(newRouteCall.routeId);
            }
            sb.Append(" @time:");
            sb.Append(time);
            sb.Append(" @frame:");
            sb.Append(frameCount);
            sb.Append(" @tag:");
            sb.Append(routeTag);
            return sb.ToString();
        }
    }
}
