/*
 * Event arguments carrying the shop tab switched to and the one left.
 */
using System;

public class ShopEvent : EventArgs
{
    public ShopTabType newTab, lastTab;
    public ShopEvent(ShopTabType inNewTab, ShopTabType inLastTab)
    {
        newTab = inNewTab;
        lastTab = inLastTab;
    }
}
