/*
 * Tracks skins and tickets the player has newly received, plus whether they have been shown.
 * Adding items clears the matching seen flag, marking them seen sets it, and clearing resets both.
 * Every change writes the whole app state through AppStateManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StateInventoryNewItems
{
    public List<StateUserSkin> skins;

    public bool newTickets;

    public bool sawSkins;
    public bool sawTickets;

    public StateInventoryNewItems()
    {
    }

    /// <summary>
    /// Creates the list on first use, because the constructor leaves it null.
    /// </summary>
    public void AddSkin(StateUserSkin skin)
    {
        if (skins == null)
        {
            skins = new List<StateUserSkin>();
        }

        sawSkins = false;
        skins.Add(skin);
        AppStateManager.Instance.SaveAppState();
    }

    public void AddTickets()
    {
        sawTickets = false;
        newTickets = true;
        AppStateManager.Instance.SaveAppState();
    }

    public void ClearSkins()
    {
        sawSkins = false;
        skins.Clear();
        AppStateManager.Instance.SaveAppState();
    }

    public void ClearTickets()
    {
        newTickets = false;
        sawTickets = false;

        AppStateManager.Instance.SaveAppState();
    }

    public void SetSkinSeen()
    {
        sawSkins = true;
        AppStateManager.Instance.SaveAppState();
    }

    public void SetTicketsSeen()
    {
        sawTickets = true;
        AppStateManager.Instance.SaveAppState();
    }
}
