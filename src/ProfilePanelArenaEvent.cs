/*
 * Event arguments holding the new and the previous arena tab of the profile panel.
 */
using System;

public class ProfilePanelArenaEvent : EventArgs
{
    public ProfilePanelArenaTabType newTab, lastTab;
    public ProfilePanelArenaEvent(ProfilePanelArenaTabType inNewTab, ProfilePanelArenaTabType inLastTab)
    {
        newTab = inNewTab;
        lastTab = inLastTab;
    }
}
