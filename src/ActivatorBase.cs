/*
 * Switches a set of components and GameObjects on or off together. Each of the three public
 * methods routes to one routine that sets each component's enabled property by reflection, pauses
 * or resumes DOTween paths, then calls SetActive on each listed GameObject; null entries are
 * skipped.
 */
using System.Collections.Generic;
using System.Reflection;
using System;
using UnityEngine;
using DG.Tweening;

public class ActivatorBase : MonoBehaviour
{
	public List<Component> componentList = new List<Component>();
	public List<GameObject> gameObjects = new List<GameObject>();

	void _ActivateAll(bool value)
	{
		if (componentList != null)
		{
			foreach (var item in componentList)
			{
				if (item == null) continue;

				// Looked up by name, so any component type with an enabled property works; types
				// without one, such as Transform, only reach SpecialCases.
				PropertyInfo propertyInfo = item.GetType().GetProperty("enabled");
				
				if (propertyInfo != null)
				{
					propertyInfo.SetValue(item, Convert.ChangeType(value, propertyInfo.PropertyType), null);
				}
				
				SpecialCases(item, value);
			}
		}

		if (gameObjects != null)
		{
			foreach (var item in gameObjects)
			{
				if (item == null) continue;

				item.SetActive(value);

			}
		}
	}

	void SpecialCases(Component item, bool value)
	{
		if (value)
		{
			if (item is DOTweenPath)
			{
				(item as DOTweenPath).tween.SetUpdate(false);
				(item as DOTweenPath).DOPlay();
			}
		}
		else
		{
			if (item is DOTweenPath)
			{
				(item as DOTweenPath).DOPause();
			}
		}
	}

	public void ActivateAll()
	{
		_ActivateAll(true);
	}

	public void DeActivateAll()
	{
		_ActivateAll(false);
	}

	public void All(bool value)
	{
		_ActivateAll(value);
	}
}
