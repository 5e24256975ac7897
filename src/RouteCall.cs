/*
 * Describes one routing request: which registered route to show, the argument passed to its Show,
 * whether it opens as a modal over the current route, whether it reloads a route that is already
 * active, and optional show and hide animation settings.
 */
using System;
using UnityEngine;

public class RouteCall {

	public string routeId;
	public RouteData routeData;
	public object param;
	public bool modal;
	public bool forceReload;
	public PanelAnimationParam showParam;
	public PanelAnimationParam hideParam;

	public RouteCall(string inRouteId, RouteData inRouteData, object inParam, bool inModal = false, bool inForceReload = false, PanelAnimationParam inShowParam = null, PanelAnimationParam inHideParam = null){
		routeId = inRouteId;
		routeData = inRouteData;
		param = inParam;
		modal = inModal;
		forceReload = inForceReload;
		showParam = inShowParam;
		hideParam = inHideParam;
	}

	/// <summary>
	/// Two calls match when route data, param, modal flag, forceReload and route id agree, while
	/// the animation params are not compared. param is compared by reference, so equal but distinct
	/// objects differ, and the result is false whenever this call has no route data.
	/// </summary>
	public bool Equals(RouteCall rC){
		if(rC == null)
			return false;
		if(routeData == null)
			return false;
		if(!routeData.Equals(rC.routeData))
			return false;
		if(param != rC.param)
			return false;
		if(modal != rC.modal)
			return false;
		if(forceReload != rC.forceReload)
			return false;
		if(routeId != rC.routeId)
			return false;
		return true;
	}

	public override string ToString(){
		return "RouteCall>>routeId:"+routeId;
	}
}
