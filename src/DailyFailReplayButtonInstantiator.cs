/// <summary>
/// Sends the widget's "restart" action to the fail panel's RestartLevel; any other action name is
/// ignored.
/// </summary>
public class DailyFailReplayButtonInstantiator : InstantiableUIWidgetInstantiator {
	public DailyChallengeFailPanel panel;

	public override void OnAction(string button)
	{
		switch (button) {
			case "restart":
				panel.RestartLevel ();
				break;
			default:
				break;
		}
	}
}
