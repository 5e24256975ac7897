/*
 * Listens to ArenaMainPanel tab changes while enabled and tweens the inherited Graphic to the
 * color mapped to the new tab.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ArenaMainEventColor
{
    public ArenaMainPanelTabType tabType;
    public RabbitColors color;
}

public class ColorSwitcherArenaMainPanel : ColorSwitcher
{
    public List<ArenaMainEventColor> eventList;

    void OnEnable()
    {
        ArenaMainPanel.AddArenaMainistener(ArenaMainEvent);
    }

    void OnDisable()
    {
        ArenaMainPanel.RemoveArenaMainListener(ArenaMainEvent);
    }

    private void ArenaMainEvent(object sender, ArenaMainEvent e)
    {
        if (eventList != null)
        {
            // There is no early return, so every entry whose tabType matches calls SetColor, and
            // an unmatched tab leaves the color unchanged.
            foreach (ArenaMainEventColor em in eventList)
            {
                if (e.newTab == em.tabType)
                {
                    SetColor(em.color);
                }
            }
        }
    }
}
