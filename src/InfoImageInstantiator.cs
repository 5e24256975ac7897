/*
 * Shows a level's info image. StartInstantiation looks up that level's prefab, removes earlier
 * children and then spawns the prefab.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class InfoImageInstantiator : InstantiableUIWidgetInstantiator {

	/// <summary>
	/// Left empty so nothing spawns until a level name is given.
	/// </summary>
	protected override void Start()
	{
	}

	void RemovOld() {
		RabbitUtils.DeleteAllChildren (this.gameObject);
	}

	public void StartInstantiation(string levelName)
	{
		UIWidget = LevelBasedImagesWidget.GetInfoImageUIWidgetForLevelName (levelName);
		RemovOld ();
		Instantiate ();
	}
}
