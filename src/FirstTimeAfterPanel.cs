/*
 * Sends the player from the first-time flow to level info for the first level in the ordered level
 * list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FirstTimeAfterPanel : UIPanelBase
{
	public void OKPressed()
	{
		// The first entry's name is resolved to level data, which is then looked up again by its
		// world number and index.
		LevelDataEntry firstLevel = Data.GetLevelDataEntry(SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetOrderedList().FirstOrDefault().level.name);
		ParamUILevelInfo param = new ParamUILevelInfo(Data.GetLevelDataEntry(firstLevel.worldNumber, firstLevel.worldIndex), FromPanel.LevelSelectPanel);
		Router.Instance.StartRoute("LEVEL_INFO", param);
	}
}
