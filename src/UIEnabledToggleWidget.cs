/*
 * Binds the Toggle on the same object to the stored UI-enabled flag, reading it on each enable and
 * writing it through SetUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEnabledToggleWidget : MonoBehaviour 
{
	private Toggle myToggle = null;

	void Awake()
	{
		myToggle = GetComponent<Toggle>();
	}

	void OnEnable()
	{
		myToggle.isOn = Data.UIEnabled();
	}

	public void SetUI( bool value )
	{
		Data.SetUIEnabled( value );
	}
}
