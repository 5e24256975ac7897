/*
 * Event arguments holding the new and the previous tab of the profile panel.
 */
using System;

public class ProfilePanelEvent : EventArgs
{
    public ProfilePanelTabType newTab, lastTab;
    public ProfilePanelEvent(ProfilePanelTabType inNewTab, ProfilePanelTabType inLastTab)
    {
        newTab = inNewTab;
        lastTab = inLastTab;
    }
}
