/*
 * Applies the same mapping to ShopPanel tab events: the first entry matching the new tab sets the
 * color, and otherwise defaultColor is tweened in, including when eventList is null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShopEventColor
{
	public ShopTabType tabType;
	public RabbitColors color;
}

/// <summary>
/// Tweens the Graphic to the color of the selected tab
/// </summary>
public class ColorSwitcherShopPanel : ColorSwitcher
{
	public RabbitColors defaultColor;
	public List<ShopEventColor> eventList;

	void OnEnable()
	{
		ShopPanel.AddListener(ShopEvent);
	}

	void OnDisable()
	{
		ShopPanel.RemoveListener(ShopEvent);
	}

	private void ShopEvent(object sender, ShopEvent e)
	{
		if (eventList != null)
		{
			foreach (ShopEventColor em in eventList)
			{
				if (e.newTab == em.tabType)
				{
					SetColor(em.color);
					// Stops at the first match, so later duplicates for the same tab are ignored.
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
