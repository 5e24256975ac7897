using System;
using UnityEngine;

/// <summary>
/// Developer buttons; several of them have no effect.
/// </summary>
public class DebugPanel : UIPanelBase
{
	public void UnlockAllLevels()
	{
	}

	void RefreshLevelselect()
	{
		// The level select screen is refreshed only if one exists in the scene.
		LevelSelectPanel levelSelectPanel = GameObject.FindObjectOfType<LevelSelectPanel>();
		if (levelSelectPanel != null)
		{
			levelSelectPanel.RefreshLevelselectList();
		}
	}

	public void DeleteData()
	{
	}

	public void FlipFpsPanel()
	{
		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowFps));
	}

	public void ResetAchievementsPressed()
	{
	}

	public void DeleteProgressTest(bool value)
	{
	}



	public void OnENPressed()
	{
		Language.SetLanguage("EN");
	}

	public void OnHRPressed()
	{
		Language.SetLanguage("HR");
	}

	public void OnGetHelium()
	{
	}
	public void OnGetCoins()
	{
	}


}
