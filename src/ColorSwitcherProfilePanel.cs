/*
 * While enabled, maps ProfilePanel tab events to palette colors: the first eventList entry
 * matching the new tab wins, and defaultColor covers unmatched tabs and a null list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ProfileEventColor
{
	public ProfilePanelTabType tabType;
	public RabbitColors color;
}

/// <summary>
/// Tweens the Graphic to the color of the selected tab
/// </summary>
public class ColorSwitcherProfilePanel : ColorSwitcher
{
	public RabbitColors defaultColor;
	public List<ProfileEventColor> eventList;

	void OnEnable()
	{
		ProfilePanel.AddListener(ArenaMainEvent);
	}

	void OnDisable()
	{
		ProfilePanel.RemoveListener(ArenaMainEvent);
	}

	private void ArenaMainEvent(object sender, ProfilePanelEvent e)
	{
		if (eventList != null)
		{
			foreach (ProfileEventColor em in eventList)
			{
				if (e.newTab == em.tabType)
				{
					SetColor(em.color);
                    // Returning here skips the default below and any later duplicate entries for
                    // the same tab.
                    return;
				}
			}
            SetColor(defaultColor);
		}
        else
        {
            SetColor(defaultColor);
        }
	}
}
