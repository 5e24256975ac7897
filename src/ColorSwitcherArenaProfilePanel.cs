/*
 * While enabled, recolors the inherited Graphic on each arena tab event received from
 * ProfilePanel, using the first matching entry in eventList.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ProfileEventArenaColor
{
	public ProfilePanelArenaTabType tabType;
	public RabbitColors color;
}

/// <summary>
/// Tweens the Graphic to the color of the selected tab
/// </summary>
public class ColorSwitcherArenaProfilePanel : ColorSwitcher
{
	public RabbitColors defaultColor;
	public List<ProfileEventArenaColor> eventList;

	void OnEnable()
	{
		ProfilePanel.AddListener(ArenaMainEvent);
	}

	void OnDisable()
	{
		ProfilePanel.RemoveListener(ArenaMainEvent);
	}

	private void ArenaMainEvent(object sender, ProfilePanelArenaEvent e)
	{
		if (eventList != null)
		{
			foreach (ProfileEventArenaColor em in eventList)
			{
				if (e.newTab == em.tabType)
				{
					SetColor(em.color);
					return;
				}
			}
			// Reached when no entry matches the new tab, so any unmapped tab falls back to
			// defaultColor, just as a null list does.
			SetColor(defaultColor);
		}
		else
		{
			SetColor(defaultColor);
		}
	}
}
