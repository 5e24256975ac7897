/*
 * Lazily provides one persistent instance of T. The getter first looks for a GameObject named "+"
 * plus the type name; otherwise it instantiates the Resources prefab at that path, renames it so
 * later lookups find it, and marks it DontDestroyOnLoad. Awake keeps the first instance and
 * destroys later copies, setting willBeDestroyedImmedately on them.
 */
using UnityEngine;

public abstract class SingletonBase<T> : MonoBehaviour where T : Component
{
	protected static T _instance;

	protected bool willBeDestroyedImmedately;

	private static bool isDestroying = false;

	public static string GetResourceName()
	{
		return "+" + typeof(T).Name;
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
				Debug.LogWarning("Instatiating singleton:"+GetResourceName());
				var go = Instantiate(Resources.Load<T>(GetResourceName()));
				go.name = GetResourceName();
				_instance = go.GetComponent<T>();
				Object.DontDestroyOnLoad(go);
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
			willBeDestroyedImmedately = true;
			Object.DestroyImmediate(base.gameObject);
			return;
		}
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void OnDestroy()
	{
		// Once any instance of T is destroyed, Instance no longer searches or instantiates.
		isDestroying = true;
	}
}
