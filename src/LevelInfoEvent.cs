/*
 * Event arguments holding the new and the previous level info tab.
 */
using System;

public class LevelInfoEvent : EventArgs
{
    public LevelInfoTabType newTab, lastTab;
    public LevelInfoEvent(LevelInfoTabType inNewTab, LevelInfoTabType inLastTab)
    {
        newTab = inNewTab;
        lastTab = inLastTab;
    }
}
