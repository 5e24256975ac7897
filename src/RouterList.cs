/*
 * Keeps a persistent object that runs Router.TestList on start, waits three seconds, then loads a
 * level. RouteData pairs a route instance with its coroutine action and tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RouterList : MonoBehaviour {


	IEnumerator Start(){
		DontDestroyOnLoad(this);
		print("start");
		SingletonBase<Router>.Instance.TestList();

		yield return new WaitForSeconds(3);
		SingletonBase<LoadManager>.Instance.LoadSpecificLevel(1, 1, PlayMode.Solo, true);
	}
}

public class RouteData {

	public Route route;
	/// <summary>
	/// Takes the route id and returns the coroutine that the Router runs.
	/// </summary>
	public Func<string, IEnumerator> action;
	public RouteTypeTag tag;

	public RouteData(Func<string, IEnumerator> inAction, RouteTypeTag inTag = RouteTypeTag.DEFAULT){
		action = inAction;
		tag = inTag;
	}
}
