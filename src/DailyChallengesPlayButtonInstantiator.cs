/// <summary>
/// Sends the spawned button's "play" action to DailyChallengesPanel.PlayTheLevel; any other action
/// name does nothing.
/// </summary>
public class DailyChallengesPlayButtonInstantiator : InstantiableUIWidgetInstantiator {
	public DailyChallengesPanel panel;

	public override void OnAction(string button)
	{
		switch (button)
		{
		case "play":
			panel.PlayTheLevel ();
			break;
		default:
			break;
		}
	}
}
