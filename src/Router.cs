/*
 * Runs screen routing as coroutines on one Router instance. Each StartRoute variant builds a
 * RouteCall from RouterLists.staticRoutes and enqueues it, and _ProcessQueue takes one request at
 * a time, guarded by processingRequest, hiding the current route and then showing the new one.
 * Routes that finish showing are pushed on a bounded history stack, which GoBack pops to return to
 * the previous route with mirrored animations. When interrupt is set on the shared RouteParams
 * after a Hide or Show, each path restores the earlier route and stack entry. RouterEvents reach
 * listeners through the static add, remove and send methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Router:SingletonBase<Router> {

	/// <summary>
	/// Raised by SendRouterMessage for queued, started and back transitions, with handlers attached
	/// through the static listener methods.
	/// </summary>
	private event EventHandler<RouterEvent> routerEvents;

	/// <summary>
	/// True while a route change or back step runs. _ProcessQueue returns early while it is set and
	/// is run again when it clears, and _GoBack waits for it to clear.
	/// </summary>
	private bool processingRequest = false;
	/// <summary>
	/// History of shown routes with the current one at the end, and a modal call sits on top of the
	/// route it covers.
	/// </summary>
	private List<RouteCall> routeStack = new List<RouteCall>();
	/// <summary>
	/// Once the count passes this cap, PushOnTheStack drops index 0, so with 10 the current route
	/// plus nine earlier ones are kept.
	/// </summary>
	private int MAX_STACK_SIZE = 10;
	/// <summary>
	/// Pending requests in call order, consumed one per run of _ProcessQueue.
	/// </summary>
	private Queue<RouteCall> routeRequests = new Queue<RouteCall>();

	/// <summary>
	/// Runs the registered action of one fixed route key directly, outside the queue, stack and
	/// events.
	/// </summary>
	public void TestList() {
		StartCoroutine(_TestList("INPUT_PANEL"));
	}

	private IEnumerator _TestList(string routeName){
		RouteData x = RouterLists.staticRoutes[routeName];

		if(x.action != null){
			yield return StartCoroutine(x.action(routeName));    
		}
	}

	private bool CheckIfRouteValid(Route inRoute){
		if(inRoute == null){
			Debug.LogError("Route = NULL");
			Debug.Break();
			return false;
		}
		if(!CheckIfIdValid(inRoute.id)){
			return false;
		}
		return true;
	}

	private bool CheckIfValidAndRegistered(string inId){
		if(!CheckIfIdValid(inId)){
			return false;
		}
		if(!CheckRegistratorContainsKey(inId)){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Null and empty ids are logged separately, then Debug.Break pauses play in the editor.
	/// </summary>
	private bool CheckIfIdValid(string inId){
		if(string.IsNullOrEmpty(inId)){
			if(inId == null){
				Debug.LogError("Route id = NULL");
			}else{
				Debug.LogError("Empty route id");
			}
			Debug.Break();
			return false;
		}
		return true;
	}

	private bool CheckRegistratorContainsKey(string inId){
		if(RouterLists.staticRoutes.ContainsKey(inId)){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Focus is dropped before the hide coroutine starts, and calls with no created route instance
	/// are skipped entirely.
	/// </summary>
	private IEnumerator CallHideGroup(RouteParams returnValue, RouteCall oldRouteCall, bool ignoreCancel = false){
		if(oldRouteCall == null || oldRouteCall.routeData == null || oldRouteCall.routeData.route == null){
			yield break;
		}

		CallLooseFocus(oldRouteCall);

		Route oldRoute = oldRouteCall.routeData.route;
		yield return StartCoroutine(oldRoute.Hide(returnValue));

	}

	/// <summary>
	/// Runs the route data action first when no route instance exists yet, then shows the route
	/// with the call's param. Focus is given only when interrupt was not set, or always when
	/// ignoreCancel is true, as the rollback paths pass.
	/// </summary>
	private IEnumerator CallShowGroup(RouteParams returnValue, RouteCall newRouteCall, bool ignoreCancel = false){
		if(newRouteCall == null || newRouteCall.routeData == null){
			yield break;
		}
		if(newRouteCall.routeData.route == null){
			yield return StartCoroutine(DoPreRouteAction(newRouteCall));
		}
		Route newRoute = newRouteCall.routeData.route;
		yield return StartCoroutine(newRoute.Show(returnValue, newRouteCall.param));
		if(returnValue.interrupt && !ignoreCancel){
			yield break;
		}
		yield return StartCoroutine(CallGainFocus(newRouteCall));
	}

	public RouteCall GetCurrentRouteCall(){
		if(routeStack.Count == 0){
			return null;
		}
		return routeStack[routeStack.Count -1];
	}

	/// <summary>
	/// Entry just below the top, or null with fewer than two entries.
	/// </summary>
	public RouteCall GetLastRouteCall(){
		if(routeStack.Count < 2){
			return null;
		}
		return routeStack[routeStack.Count -2];
	}

	private RouteCall PopTheStack(){
		if(routeStack.Count == 0){
			return null;
		}
		RouteCall r = GetCurrentRouteCall();
		routeStack.RemoveAt(routeStack.Count-1);
		return r;
	}

	private void PushOnTheStack(RouteCall inRouteCall){
		routeStack.Add(inRouteCall);
		if(routeStack.Count > MAX_STACK_SIZE){
			routeStack.RemoveAt(0);
		}
	}

	private void PrintTheStack(){
		foreach(RouteCall rc in routeStack){
			print("Stack:"+rc);
		}

	}

	public void StartRouteModal(string routeId, PanelAnimationParam showParam = null, PanelAnimationParam hideParam = null){
		StartRoute(routeId, null, false, true, showParam, hideParam);
	}

	public void StartRouteModal(string routeId, object param, PanelAnimationParam showParam = null, PanelAnimationParam hideParam = null){
		StartRoute(routeId, param, false, true, showParam, hideParam);
	}

	public void StartRoute(string inId, PanelAnimationParam showParam = null, PanelAnimationParam hideParam = null){
		StartRoute(inId, null, false, false, showParam, hideParam);
	}

	/// <summary>
	/// Validates and enqueues the request, then starts processing. Because StartCoroutine runs
	/// _ProcessQueue up to its first yield at once, an idle router sends RouteStarted before this
	/// method sends RouteQueued.
	/// </summary>
	public void StartRoute(string inId, object param, bool forceReload = false, bool inModal = false, PanelAnimationParam showParam = null, PanelAnimationParam hideParam = null){
		print("queuing Route:"+inId+" "+Time.frameCount+ " show:" +showParam+ " hide:"+hideParam);
		if(!CheckIfValidAndRegistered(inId)){
			Debug.LogError("Route:"+inId+" does NOT exist!");
			return;
		}
		RouteCall newRouteCall = new RouteCall(inId, RouterLists.staticRoutes[inId], param, inModal, forceReload, showParam, hideParam);
		routeRequests.Enqueue(newRouteCall);
		ProcessQueue();
		SendRouterMessage(new RouterEvent(RouterEvent.Type.RouteQueued, newRouteCall));
	}

	public void StartRouteSync(string inId, PanelAnimationDirection direction, object param = null){
		StartRouteSync(inId, new PanelAnimationParam(direction), param);
	}

	/// <summary>
	/// The hide param is a shallow copy with syncHideAnimation set, so the caller's show param
	/// keeps its own flag while both share the same settings.
	/// </summary>
	public void StartRouteSync(string inId, PanelAnimationParam transitionParam, object param = null){
		PanelAnimationParam hideParam = transitionParam.ShallowCopy();
		hideParam.syncHideAnimation = true;

		StartRoute(inId, param, false, false, transitionParam, hideParam);
	}

	public void StartRouteInstant(string inId, object param = null){
		StartRoute(inId, param, false, false, PanelAnimationParam.GetInstant(), PanelAnimationParam.GetInstant());
	}


	private void ProcessQueue(){
		StartCoroutine(_ProcessQueue());
	}

	/// <summary>
	/// Only one request runs at a time, and every exit path clears processingRequest and calls
	/// ProcessQueue so later requests are not stranded.
	/// </summary>
	private IEnumerator _ProcessQueue(){
		if(routeRequests.Count == 0 || processingRequest){
			//either there is no Route OR we are  still processing the last one, bail
			yield break;
		}
		processingRequest = true;
		//start the new Route
		RouteCall newRouteCall = routeRequests.Dequeue();
		RouteCall oldRouteCall = GetCurrentRouteCall();
		RouteCall oldRouteBackup = GetCurrentRouteCall();
		// A modal opens over the current route without hiding it, so the old call is cleared here,
		// while oldRouteBackup keeps it for the RouteStarted event.
		if(newRouteCall.modal){
			oldRouteCall = null;
		}

		//ignore call to same Route
		if((newRouteCall.Equals(oldRouteCall) && !newRouteCall.forceReload)){
			Debug.LogWarning("newRoute:"+newRouteCall.routeData.route.id+"  oldroute:"+oldRouteCall.routeData.route.id);
			Debug.LogWarning("Tried to start already active Route without forceReload=true, ignoring. Route ID:"+newRouteCall.routeData.route.id );
			processingRequest = false;
			ProcessQueue();
			yield break;
		}

		// Reloading the same route id: the outgoing panel's hide is skipped once, or when the
		// route or its panel animation is missing, its hide param becomes an instant zero-length
		// one.
		if(oldRouteCall != null && oldRouteCall.routeId == newRouteCall.routeId){

			PanelAnimationParam hP = new PanelAnimationParam(PanelAnimationDirection.Instant);
			hP.syncHideAnimation = false;
			hP.duration = 0f;
			if(oldRouteCall.routeData != null && oldRouteCall.routeData.route != null && oldRouteCall.routeData.route.myPanelAnimation != null){
				oldRouteCall.routeData.route.myPanelAnimation.SetSkipHideOnce();
			}else{
				oldRouteCall.hideParam = hP;
			}
		}


		SendRouterMessage(new RouterEvent(RouterEvent.Type.RouteStarted, newRouteCall, oldRouteBackup));
		yield return StartCoroutine(_StartRoute(oldRouteCall, newRouteCall));
		processingRequest = false;
		ProcessQueue();
	}

	/// <summary>
	/// The show param falls back to the route's default show only when the route instance already
	/// exists, otherwise it stays null. The hide param always comes from the new call.
	/// </summary>
	private IEnumerator _StartRoute(RouteCall oldRouteCall, RouteCall newRouteCall){
		print("_STARTROUTE1:oldroute:"+((oldRouteCall==null||oldRouteCall.routeId == null)?"null (ignore on modal)":oldRouteCall.routeId)+"  newrouteId:"+newRouteCall.routeId+"  frame:"+Time.frameCount);
		RouteParams retVal = new RouteParams();
		retVal.newRoute = newRouteCall;
		if(newRouteCall.showParam == null){
			if(newRouteCall.routeData != null && newRouteCall.routeData.route != null && newRouteCall.routeData.route.myPanelAnimation != null){
				retVal.showParam = newRouteCall.routeData.route.myPanelAnimation.GetDefaultShow();
			}
		}else{
			retVal.showParam = newRouteCall.showParam;
		}
		retVal.hideParam = newRouteCall.hideParam;
		print("_STARTROUTE1:showparam:"+retVal.showParam+"  hideparam:"+retVal.hideParam+"  frame:"+Time.frameCount);

		if(oldRouteCall != null && oldRouteCall.routeData.route != null){
			// Leaving a modal: the modal is hidden, then it and the route it covered are both
			// popped, and the covered route is hidden too, since opening the modal did not hide
			// it. If that second hide sets interrupt, the covered route regains focus and is
			// pushed back, while the modal stays off the stack.
			if(oldRouteCall.modal){
				yield return StartCoroutine(CallHideGroup(retVal, oldRouteCall));
				if(retVal.interrupt){
					Debug.LogWarning("Old MODAL Route:"+oldRouteCall.routeData.route.id+" cancelled hiding.");
					yield return StartCoroutine(CallGainFocus(oldRouteCall));
					yield break;
				}
				RouteCall evenOdlerRouteCall = PopTheStack();
				evenOdlerRouteCall = PopTheStack();
				if(evenOdlerRouteCall != null && evenOdlerRouteCall.routeData.route != null){
					yield return StartCoroutine(CallHideGroup(retVal, evenOdlerRouteCall));
					if(retVal.interrupt){
						Debug.LogWarning("Even older Route:"+evenOdlerRouteCall.routeData.route.id+" cancelled hiding.");
						yield return StartCoroutine(CallGainFocus(evenOdlerRouteCall));
						PushOnTheStack(evenOdlerRouteCall);
						yield break;
					}
				}
			}else{
				// If hiding sets interrupt, the old route regains focus and the new call ends
				// without being pushed.
				yield return StartCoroutine(CallHideGroup(retVal, oldRouteCall));
				if(retVal.interrupt){
					Debug.LogWarning("Old Route:"+oldRouteCall.routeData.route.id+" cancelled hiding.");
					yield return StartCoroutine(CallGainFocus(oldRouteCall));
					yield break;
				}
			}
		}
		yield return StartCoroutine(CallShowGroup(retVal, newRouteCall));
		// Rollback uses a fresh RouteParams so interrupt and the animation params are cleared: the
		// new route is hidden and the old one shown again with ignoreCancel. For a modal request
		// the old call is null, so nothing is reshown.
		if(retVal.interrupt){
			Debug.LogWarning("New Route:"+newRouteCall.routeData.route.id+" cancelled showing.");
			retVal = new RouteParams();
			retVal.newRoute = newRouteCall;
			yield return StartCoroutine(CallHideGroup(retVal, newRouteCall, true));
			yield return StartCoroutine(CallShowGroup(retVal, oldRouteCall, true));
			yield break;
		}

		// Only a route that finished showing enters the history.
		PushOnTheStack(newRouteCall);

	}

	private IEnumerator DoPreRouteAction(RouteCall routeCall){
		if(routeCall.routeData.action != null){
			yield return StartCoroutine(routeCall.routeData.action(routeCall.routeId));    
		}
	}

	/// <summary>
	/// Waits for any running transition, then acts only if the top of the stack is still
	/// fromRouteId, so a stale or repeated back request does nothing.
	/// </summary>
	private IEnumerator _GoBack(string fromRouteId, object param){
		print("queuing BACK: from:"+fromRouteId+" "+Time.frameCount+" override param:"+param);

		SendRouterMessage(new RouterEvent(RouterEvent.Type.BackQueued, null, null, fromRouteId));

		yield return new WaitWhile(()=>processingRequest);
		processingRequest = true;
		print("going BACK: from:"+fromRouteId+" "+Time.frameCount+" override param:"+param);

		RouteCall peekedCall = GetCurrentRouteCall();
		if(peekedCall == null || peekedCall.routeId != fromRouteId){
			processingRequest = false;
			yield break;
		}
		RouteCall currentRouteCall = PopTheStack();
		RouteCall oldRouteCall = GetCurrentRouteCall();
		RouteParams returnValue = new RouteParams();
		// A non-null param replaces the stored param of the route being returned to.
		if(param != null && oldRouteCall != null){
			oldRouteCall.param = param;
		}


		// Animations are mirrored: the returning show inverts the leaving route's hide, and the
		// new hide inverts the leaving route's show and runs synced.
		returnValue.showParam = PanelAnimationParam.GetInverseParam(currentRouteCall.hideParam, true);
		returnValue.hideParam = PanelAnimationParam.GetInverseParam(currentRouteCall.showParam, true);
		if(returnValue.hideParam != null){
			returnValue.hideParam.syncHideAnimation = true;
		}
		// Falls back to the previous route's default show, which needs its route instance and
		// panel animation to exist.
		if(returnValue.showParam == null && oldRouteCall != null){
			returnValue.showParam = oldRouteCall.routeData.route.myPanelAnimation.GetDefaultShow();
		}

		SendRouterMessage(new RouterEvent(RouterEvent.Type.BackOneRoute, oldRouteCall, currentRouteCall));

		yield return StartCoroutine(CallHideGroup(returnValue, currentRouteCall, true));

		// If hiding sets interrupt, the leaving route regains focus and goes back on the stack.
		if(returnValue.interrupt){
			Debug.LogWarning("HideGroup in GoBack Route:"+currentRouteCall.routeData.route.id+" cancelled hiding.");
			yield return StartCoroutine(CallGainFocus(currentRouteCall));
			PushOnTheStack(currentRouteCall);
			processingRequest = false;
			ProcessQueue();
			yield break;
		}

		// A modal never hid the route under it, so that route only regains focus instead of being
		// shown again.
		if(currentRouteCall.modal){
			yield return StartCoroutine(CallGainFocus(oldRouteCall));
		}else{
			yield return StartCoroutine(CallShowGroup(returnValue, oldRouteCall));
			// If showing the previous route sets interrupt, the flag is cleared, and the leaving
			// route is shown again with ignoreCancel and restored to the stack above it.
			if(returnValue.interrupt){
				Debug.LogWarning("ShowGroup in GoBack Route:"+oldRouteCall.routeData.route.id+" cancelled hiding.");
				returnValue.interrupt = false;
				yield return StartCoroutine(CallShowGroup(returnValue, currentRouteCall, true));
				PushOnTheStack(currentRouteCall);
				processingRequest = false;
				ProcessQueue();
				yield break;
			}
		}

		processingRequest = false;
		ProcessQueue();
	}

	/// <summary>
	/// Runs the route data action first when no route instance exists, then calls OnGainFocus on
	/// the route.
	/// </summary>
	private IEnumerator CallGainFocus(RouteCall routeCall){
		if(routeCall == null || routeCall.routeData == null){
			yield break;
		}
		if(routeCall.routeData.route == null){
			yield return DoPreRouteAction(routeCall);
		}
		routeCall.routeData.route.OnGainFocus();
	}

	private void CallLooseFocus(RouteCall routeCall){
		if(routeCall == null || routeCall.routeData == null || routeCall.routeData.route == null){
			return;
		}
		routeCall.routeData.route.OnLooseFocus();
	}

	public void GoBack(string fromRouteId, object param = null){
		StartCoroutine(_GoBack(fromRouteId, param));
	}

	/// <summary>
	/// Does nothing when there is no Router instance. The handler is copied to a local before the
	/// null check and the call.
	/// </summary>
	public static void SendRouterMessage(RouterEvent e){
		Router instance = Instance;
		if(instance == null){
			return;
		}
		EventHandler<RouterEvent> handler = instance.routerEvents;
		if(handler != null){
			handler(instance, e);
		}
	}

	public static void RemoveRouterEventsListener(EventHandler<RouterEvent> listener){
		Router instance = Instance;
		if(instance == null){
			return;
		}
		instance.routerEvents -= listener;
	}

	public static void AddRouterEventsListener(EventHandler<RouterEvent> listener){
		Router instance = Instance;
		if(instance == null){
			return;
		}
		instance.routerEvents += listener;
	}

	public void GoBack(string fromRouteId){
		GoBack(fromRouteId, null);
	}
}
