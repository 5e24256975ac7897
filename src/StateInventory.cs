/*
 * Holds a player's inventory state: reward boxes, items, three currency balances and a record of
 * new items, all serializable so they can be saved with the app state. Init must run before the
 * currency setters, because they call Fill on the currency objects it creates. Server currency
 * data is routed by its type string into the matching balance. Replacing the box list through
 * SetBoxes raises a non-serialized event so listeners can refresh. Queries over the box list find
 * the unopened daily reward, the other unopened boxes, and a skin name for the best box held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class StateInventory
{
    public List<StateUserBox> boxes;

    public List<StateItem> items;

    public StateCurrency cSoft;
    public StateCurrency cHard;
    public StateCurrency cArenaTickets;

    public StateInventoryNewItems newItems;

    public StateInventory()
    {
    }

    /// <summary>
    /// Creates the new-items record on first request, so callers get a non-null object even when
    /// loaded state had none.
    /// </summary>
    public StateInventoryNewItems GetNewItems()
    {
        if (newItems == null)
        {
            newItems = new StateInventoryNewItems();
        }

        return newItems;
    }

    /// <summary>
    /// The field attribute keeps the delegate list out of serialized state, so listeners must
    /// register again after state is loaded.
    /// </summary>
    [field: NonSerialized] private event Action OnBoxesUpdate;

    public void AddBoxUpdateListener(Action listener)
    {
        OnBoxesUpdate += listener;
    }

    public void RemoveBoxUpdateListener(Action listener)
    {
        OnBoxesUpdate -= listener;
    }

    public void OnBoxesListUpdate()
    {
        // Copying to a local before the null check means the call cannot hit a delegate that was
        // emptied between the check and the call.
        Action handler = OnBoxesUpdate;
        if (handler != null)
        {
            handler();
        }
    }

    public void Init()
    {
        boxes = new List<StateUserBox>();
        items = new List<StateItem>();

        cSoft = new StateCurrency(StateCurrencyType.Soft);
        cHard = new StateCurrency(StateCurrencyType.Hard);
        cArenaTickets = new StateCurrency(StateCurrencyType.ArenaTicket);

        if (AppStateManager.DEBUG_MODE)
        {
            DebugInit();
        }
    }

    public void ReInit()
    {
    }

    /// <summary>
    /// A currency whose type matches none of the three balances is skipped. Unlike SetCurrency,
    /// this method does not save the app state.
    /// </summary>
    public void SetCurrencies(ApiStructures.CurrencyResponse currencies)
    {
        foreach (ApiStructures.Currency c in currencies.currencies)
        {
            if (StateCurrency.GetTypeFromString(c.type) == StateCurrencyType.Soft)
            {
                cSoft.Fill(c);
            }

            if (StateCurrency.GetTypeFromString(c.type) == StateCurrencyType.Hard)
            {
                cHard.Fill(c);
            }

            if (StateCurrency.GetTypeFromString(c.type) == StateCurrencyType.ArenaTicket)
            {
                cArenaTickets.Fill(c);
            }
        }
    }

    public void SetCurrency(ApiStructures.Currency c)
    {
        if (StateCurrency.GetTypeFromString(c.type) == StateCurrencyType.Soft)
        {
            cSoft.Fill(c);
        }

        if (StateCurrency.GetTypeFromString(c.type) == StateCurrencyType.Hard)
        {
            cHard.Fill(c);
        }

        if (StateCurrency.GetTypeFromString(c.type) == StateCurrencyType.ArenaTicket)
        {
            cArenaTickets.Fill(c);
        }

        // Each single-currency update saves the whole app state at once.
        AppStateManager.Instance.SaveAppState();
    }

    public StateCurrency GetCurrencyByType(StateCurrencyType type)
    {
        switch (type)
        {
            case StateCurrencyType.Soft:
                return cSoft;

            case StateCurrencyType.Hard:
                return cHard;

            case StateCurrencyType.ArenaTicket:
                return cArenaTickets;

            default:
                // Callers must handle null for any other currency type.
                return null;
        }
    }

    public bool IsDailyRewardAvailable()
    {
        StateUserBox dailyReward = boxes.FirstOrDefault(b => (b.type == StateBoxType.DailyReward && !b.opened));
        if (dailyReward != null)
        {
            return true;
        }

        return false;
    }

    public StateUserBox GetDailyReward()
    {
        return boxes.FirstOrDefault(b => (b.type == StateBoxType.DailyReward && !b.opened));
    }

    public List<StateUserBox> GetUnopenedBoxes()
    {
        // Daily reward boxes are left out here, since GetDailyReward returns them.
        return boxes.FindAll(b => (b.type != StateBoxType.DailyReward && !b.opened));
    }

    /// <summary>
    /// Checks in priority order. Arena tier 1 or tier 2 gives "arena"; tier 3, epic or level-2
    /// boxes give "epic"; no unopened box gives "red". Example: with both a tier 3 box and a
    /// level-2 box unopened, the tier 3 check returns "epic" first.
    /// </summary>
    public string GetBestBoxSkinId()
    {
        List<StateUserBox> unopenedBoxes = GetUnopenedBoxes();
        if (unopenedBoxes != null && unopenedBoxes.Count > 0)
        {
            StateUserBox box;

            //check arena key
            box = unopenedBoxes.FirstOrDefault(b => (b.type == StateBoxType.ArenaTier1));
            if (box != null)
            {
                return "arena";
            }
            box = unopenedBoxes.FirstOrDefault(b => (b.type == StateBoxType.ArenaTier2));
            if (box != null)
            {
                return "arena";
            }

            box = unopenedBoxes.FirstOrDefault(b => (b.type == StateBoxType.ArenaTier3));
            if (box != null)
            {
                return "epic";
            }

            box = unopenedBoxes.FirstOrDefault(b => (b.type == StateBoxType.EpicBox));
            if (box != null)
            {
                return "epic";
            }

            box = unopenedBoxes.FirstOrDefault(b => (b.type == StateBoxType.Level2Box));
            if (box != null)
            {
                return "epic";
            }
        }

        return "red";
    }

    ///
    /// DEBUG
    ///

    private void DebugInit()
    {
    }

    public void AddItemList(List<StateItem> itemList)
    {
        // Replaces the list reference, and no event is raised, unlike SetBoxes.
        items = itemList;
    }

    public void SetBoxes(List<StateUserBox> boxList)
    {
        boxes = boxList;
        // Listeners are notified only after the new list is assigned, so handlers read the new
        // boxes.
        OnBoxesListUpdate();
    }
}
