/*
 * Binds the Toggle on the same object to the effects-enabled setting: the toggle is refreshed on
 * each enable, and SetSound writes the setting back.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundToggleWidget : MonoBehaviour 
{
	private Toggle myToggle = null;

	void Awake()
	{
		myToggle = GetComponent<Toggle>();
	}

	void OnEnable()
	{
		myToggle.isOn = DataStructures.settingsController.fxEnabled;
	}

	public void SetSound( bool value )
	{
		DataStructures.settingsController.fxEnabled = value;
	}
}
