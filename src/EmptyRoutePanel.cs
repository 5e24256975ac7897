/*
 * Provides a blank route panel that runs the callback carried in an EmptyRouteParam each time it
 * is enabled.
 */
using System;
using TMPro;
using UnityEngine;

public class EmptyRouteParam
{
	public Action action;
}

public class EmptyRoute : UIPanelBase
{

	public EmptyRoute()
	{
	}

	public override void PreGameObjectEnable(RouteParams returnValue, object param = null)
	{
		base.PreGameObjectEnable(returnValue, param);
		// Any other parameter type, or a null action, is ignored.
		if (param != null && param is EmptyRouteParam)
		{
			EmptyRouteParam _param = (EmptyRouteParam)param;
			if (_param.action != null)
			{
				_param.action();
			}
		}

	}
}
