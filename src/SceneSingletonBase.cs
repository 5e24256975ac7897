/*
 * Gives each T one scene-level instance, found by the GameObject name "+" plus the type name. When
 * none exists, the getter starts one additive load of the scene named after T from the all-levels
 * bundle and searches again, returning null if it is still missing. Awake keeps the first instance
 * across scene loads and destroys duplicates.
 */
using AssetBundles;
using UnityEngine;

public class SceneSingletonBase<T> : MonoBehaviour where T : Component
{
	private static T _instance;

	private static bool isDestroying = false;

	private static bool alreadyLoading;

	private static string GetResourceName()
	{
		return "+" + typeof(T).Name;
	}

	private static string GetSceneName()
	{
		return typeof(T).Name + "Scene";
	}

	public static T Instance
	{
		get
		{
			if (_instance == null && !isDestroying)
			{
				GameObject gameObject = GameObject.Find(GetResourceName());
				if (gameObject != null)
				{
					_instance = gameObject.GetComponent<T>();
					return _instance;
				}
				if (!alreadyLoading)
				{
					alreadyLoading = true;
					AssetBundleManager.LoadLevel(Data.allLevelsBundleName, GetSceneName(), isAdditive: true);
				}
				gameObject = GameObject.Find(GetResourceName());
				if (gameObject != null)
				{
					_instance = gameObject.GetComponent<T>();
					return _instance;
				}
			}
			return _instance;
		}
		private set
		{
		}
	}

	protected virtual void Awake()
	{
		if (_instance == null)
		{
			_instance = this as T;
		}
		else if (_instance != this)
		{
			Object.DestroyImmediate(base.gameObject);
			return;
		}
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void OnDestroy()
	{
		// After any instance of T is destroyed, the getter stops searching and only returns the
		// cached field.
		isDestroying = true;
	}
}
