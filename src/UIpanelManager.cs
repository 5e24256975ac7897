/*
 * Serializable records describing UI panels by tag and build path, and a per-tag holder loaded
 * from an asset bundle on first request.
 */
using System;
using UnityEngine;


[Serializable]
public class UIPanelEntry
{
	public UIPanelTags		tag;
	public GameObject		panel;
	/// <summary>
	/// Set per panel; nothing here checks that values are unique.
	/// </summary>
	public int				index;
	public GameObject		instantiatedPanel;

	// for building
	public string			routeID;
	public string			objectName;
	public string			fullPath;	// include Assets not resources folder
	public bool				savedForBuild;
}

[Serializable]
public class UIPanelTagEntry
{
	public GameObject 		tagPanelsHolder;
	public UIPanelTags		tag;

	// for building
	public string			objectName;
	public string			fullPath;	// include Assets not resources folder

	public UIPanelTagEntry()
	{

	}

	/// <summary>
	/// The load runs only while the cached holder is null; later calls return that object whatever
	/// bundleName they pass, and a failed load leaves it null for the next call to retry.
	/// </summary>
	public GameObject GetPanelHolder(string bundleName)
	{
		if (tagPanelsHolder == null)
		{
			tagPanelsHolder =  (GameObject)AssetBundles.AssetBundleManager.LoadAssetWithName(bundleName, fullPath, typeof(GameObject), false);
		}

		return tagPanelsHolder;
	}

}
