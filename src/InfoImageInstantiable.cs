/*
 * An image widget that becomes active when its instantiator attaches it; Register hands its
 * GameObject and levelName to LevelBasedImagesWidget.
 */
using UnityEngine;

public class InfoImageInstantiable : InstantiableUIWidget
{
	[HideInInspector]
	public string levelName;

	public override void SetInstantiator(InstantiableUIWidgetInstantiator inst, object param = null)
	{
		instantiator = inst;
		gameObject.SetActive (true);
	}

	public void Register() {
		LevelBasedImagesWidget.RegisterInfoImageUIWidget(gameObject, levelName);
	}
}
