/*
 * Subscribes to LevelInfoPanelNew tab events while enabled and tweens the inherited Graphic to the
 * color mapped to the newly selected tab.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LevelInfoEventColor
{
	public LevelInfoTabType tabType;
	public RabbitColors color;
}

/// <summary>
/// Tweens the Graphic to the color of the selected tab
/// </summary>
public class ColorSwitcherLevelInfo : ColorSwitcher
{
	public List<LevelInfoEventColor> eventList;

	void OnEnable()
	{
		LevelInfoPanelNew.AddListener(LevelInfoEvent);
	}

	void OnDisable()
	{
		LevelInfoPanelNew.RemoveListener(LevelInfoEvent);
	}

	private void LevelInfoEvent(object sender, LevelInfoEvent e)
	{
		if (eventList != null)
		{
			// Every matching entry is applied, and a tab with no entry keeps the current color.
			foreach (LevelInfoEventColor em in eventList)
			{
				if (e.newTab == em.tabType)
				{
					SetColor(em.color);
				}
			}
		}
	}
}
