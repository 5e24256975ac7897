/*
 * Mirrors the arena main panel's current tab on a SingleObjectActivateWidget. Summary, Friends and
 * Country select options 0, 1 and 2; any other tab leaves the active option unchanged.
 */
using UnityEngine;

public class ArenaSwitchButtonsWidget : MonoBehaviour
{
	private SingleObjectActivateWidget objectActivateWidget;
	
	private void OnEnable()
	{
		objectActivateWidget = GetComponent<SingleObjectActivateWidget>();
		ArenaMainPanel.AddArenaMainistener(ArenaMainEvent);
	}
	
	private void OnDisable()
	{
		// Unsubscribes so the handler does not run while the object is disabled.
		ArenaMainPanel.RemoveArenaMainListener(ArenaMainEvent);
	}

	void ArenaMainEvent(object sender, ArenaMainEvent e)
	{
		switch (e.newTab)
		{
			case ArenaMainPanelTabType.Summary:
				objectActivateWidget.ActivateOption(0);
				break;
			case ArenaMainPanelTabType.Friends:
				objectActivateWidget.ActivateOption(1);
				break;
			case ArenaMainPanelTabType.Country:
				objectActivateWidget.ActivateOption(2);
				break;
			default:
				break;
		}
	}
}
