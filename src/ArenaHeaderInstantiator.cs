/// <summary>
/// Sends the header widget's "close" action to the arena panel's GoToMainMenu; any other action
/// name is ignored.
/// </summary>
public class ArenaHeaderInstantiator : InstantiableUIWidgetInstantiator {
	public ArenaMainPanel panel;

	public override void OnAction(string button)
	{
		switch (button) {
			case "close":
				panel.GoToMainMenu ();
				break;
			default:
				break;
		}
	}
}
