public class LevelInfoHeaderInstantiator : InstantiableUIWidgetInstantiator {
	public LevelInfoPanelNew panel;
	
	/// <summary>
	/// Only "close" is handled; any other action name is ignored.
	/// </summary>
	public override void OnAction(string button)
	{
		switch (button) {
		case "close":
			panel.GoToLevelSelect (false);
			break;
		default:
			break;
		}
	}
}
