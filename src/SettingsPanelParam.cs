/*
 * Carries which SettingsPanelNEW tab to open; the constructor leaves tab at its default.
 */
using UnityEngine;

public class SettingsPanelParam{
	public  SettingsPanelNEW.SettingsTab tab;

	public SettingsPanelParam()
	{
		
	}
}
