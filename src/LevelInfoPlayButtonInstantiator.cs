public class LevelInfoPlayButtonInstantiator : InstantiableUIWidgetInstantiator {
	public LevelInfoPanelNew panel;

	/// <summary>
	/// Only "play" is handled; any other action name is ignored.
	/// </summary>
	public override void OnAction(string button)
	{
		switch (button)
		{
		case "play":
			panel.LoadSelectedLevel ();
			break;
		default:
			break;
		}
	}
}
