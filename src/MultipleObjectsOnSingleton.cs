using UnityEngine;

/* The purpose of this class is to provide a singleton for game logic monobehaviours that can exist 
 * multiple times in the same scene. This is not an ideal way of doing this, but at this point in time
 * time it is the most reasonable way. Another other reason for this class is to provide a clean way
 * of getting an instance of MonoBehaviour that we may want to persist between scenes (so we are
 * talking about same GameObject in multiple scenes). 
 */ 
public class MultipleObjectsOnSingleton<TRoot, TComponent> : SingletonBase<TRoot> where TRoot : Component
{
	/// <summary>
	/// The component comes from the same GameObject as the TRoot singleton, so several manager
	/// components can share one persistent object.
	/// </summary>
	public static TComponent Instance
	{
		get
		{
			TComponent uIComponent = SingletonBase<TRoot>.Instance.GetComponent<TComponent>();
			return uIComponent;
		}
		private set
		{
		}
	}

	protected override void Awake()
	{
		if (_instance == null)
		{
			_instance = this as TRoot;
		}
		else if (_instance.gameObject != base.gameObject)
		{
			// A copy that a scene loads is removed at once; the flag lets subclass code see that
			// this object is going away.
			Object.DestroyImmediate(base.gameObject);
			willBeDestroyedImmedately = true;
			return;
		}
		Object.DontDestroyOnLoad(base.gameObject);
	}
}
