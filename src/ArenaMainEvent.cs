/*
 * EventArgs payload pairing a newly selected ArenaMainPanelTabType with the one it replaces.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ArenaMainEvent : EventArgs
{
    public ArenaMainPanelTabType newTab, lastTab;
    public ArenaMainEvent(ArenaMainPanelTabType inNewTab, ArenaMainPanelTabType inLastTab)
    {
        newTab = inNewTab;
        lastTab = inLastTab;
    }
}
