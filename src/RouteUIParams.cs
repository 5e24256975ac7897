/*
 * MonoBehaviour components that hand a route id, a payload and optional panel animation settings
 * to callers through IUIParameter. The base class returns its own id and parameter fields and null
 * for both animation getters. Each subclass overrides a single getter: one returns a level-info
 * payload, one a full animation parameter and one a bare direction.
 */
using UnityEngine;
using DG.Tweening;

public class RouteUIParamBase : MonoBehaviour, IUIParameter
{
	public string id;
	public object parameter;

	public string GetId() 
	{
		return id;
	}

	public virtual object GetParameter() 
	{
		return parameter;
	}

	/// <summary>
	/// Null means this route supplies no direction; the SyncSwitchSimple subclass overrides it to
	/// return one.
	/// </summary>
	public virtual PanelAnimationDirection? GetAnimationDirection() 
	{
		return null;
	}

	public virtual PanelAnimationParam GetPanelAnimationParam()
	{
		return null;
	}
}

[System.Serializable]
public class ParamUILevelInfo
{
	public LevelDataEntry level = null;
	public LevelDynamicData levelDynamicData = null;
	public StateLevelPlay levelPlay = null;
	public bool fromRight = true;
	public FromPanel fromPanel = FromPanel.LevelInfoPanel;
	public bool fromNotification = false;
	public LevelStars oldStars = null;
	public LevelStars newStars = null;
	public bool shownPositionAnimation = false;

	public ParamUILevelInfo()
	{
	}

	/// <summary>
	/// With a null level both looked-up fields stay null; otherwise they are fetched by
	/// level.levelName from Data and from the app state's level play list.
	/// </summary>
	public ParamUILevelInfo(LevelDataEntry inLevel, FromPanel inFromPanel)
	{
		level = inLevel;
		if(level == null)
		{
			levelDynamicData = null;
			levelPlay = null;
		}
		else
		{								
			levelDynamicData = Data.GetLevelDynamicData(level.levelName);
			levelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(level.levelName);
		}
		fromPanel = inFromPanel;
	}
}

public class RouteUIParamLevelInfo : RouteUIParamBase
{	
	public ParamUILevelInfo obj;
	
	/// <summary>
	/// Returns obj rather than the inherited parameter field, so values set on parameter are
	/// ignored for this route.
	/// </summary>
	public override object GetParameter()
	{
		return obj;
	}
}

public class RouteUISyncSwitch : RouteUIParamBase
{
	/// <summary>
	/// Defaults to a slide-up animation; the field can be replaced per instance.
	/// </summary>
	public PanelAnimationParam param = new PanelAnimationParam(PanelAnimationDirection.SlideUp);

	public override PanelAnimationParam GetPanelAnimationParam()
	{
		return param;
	}
}

public class RouteUISyncSwitchSimple : RouteUIParamBase
{	
	public PanelAnimationDirection direction = PanelAnimationDirection.SlideUp;
	public override PanelAnimationDirection? GetAnimationDirection()
	{
		return direction;
	}
}
