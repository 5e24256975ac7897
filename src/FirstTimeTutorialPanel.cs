/*
 * Offers the tutorial: yes loads the tutorial level in solo mode, while no marks it finished and
 * moves to the FIRST_TIME_AFTER route.
 */
using UnityEngine;

public class FirstTimeTutorialPanel : UIPanelBase
{
	public void YesPressed()
	{
		LevelDataEntry firstLevel = Data.GetLevelDataEntry("0_tutorial");
		LoadManager.Instance.LoadSpecificLevel(firstLevel.worldNumber, firstLevel.worldIndex, PlayMode.Solo, false, true, LevelPlayMode.Undefined, RankScope.Global, null);
	}

	public void NoPressed()
	{
		Data.SetFirstTutorialFinished(true);
		Router.Instance.StartRoute("FIRST_TIME_AFTER");
	}
}
