/*
 * Confirms paying for an arena entry with either coins or an arena ticket, depending on the
 * StateProduct passed to PreShow. PreShow switches between the coin and ticket layouts and shows
 * either the price or the ticket count before and after paying. OnAnyClick starts the purchase
 * once. On success it records the currency, sends an analytics event, saves app state and loads
 * the arena level; on failure it returns to the previous route. startedBuy blocks a second
 * purchase, and the back action, while a purchase is pending.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ArenaPayDialog : UIPanelBase
{
    /// <summary>
    /// True from the moment Purchase is called until one of its callbacks runs.
    /// </summary>
    private bool startedBuy = false;
    private StateProduct product;
    /// <summary>
    /// When PreShow gets no param, product and isTicket keep their values from the previous
    /// showing.
    /// </summary>
    private bool isTicket;

    public GameObject coinPay;
    public TextMeshProUGUI coinPrice;
    public GameObject ticketPay;
    public TextMeshProUGUI ticketNumber;
    public TextMeshProUGUI ticketNumberLower;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        startedBuy = false;

        if (param != null)
        {
            // A param of any other type makes this cast throw InvalidCastException.
            product = (StateProduct) param;
            if (product.currency == StateCurrencyType.ArenaTicket)
            {
                isTicket = true;
            }
            else
            {
                isTicket = false;
            }
        }
        else
        {
            Debug.LogError("I NEED A PARAM GOD DAMNIT");
        }
        
        coinPay.SetActive(!isTicket);
        ticketPay.SetActive(isTicket);
        
        

        if (!isTicket)
        {
            coinPrice.text = product.GetPriceAmount().ToString();
        }

        if (isTicket)
        {
            ticketNumber.text = AppStateManager.Instance.GetInventory().cArenaTickets.amount.ToString();
            // The lower label previews the count after paying, so 3 tickets show as "3" and "2".
            ticketNumberLower.text = (AppStateManager.Instance.GetInventory().cArenaTickets.amount - 1).ToString();
        }



        UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
        yield break;
    }

    public void OnAnyClick()
    {
        // Captured before the purchase so the success callback uses this same arena even if it
        // runs later.
        var arena = AppStateManager.Instance.GetCurrentArena();

        if (product != null)
        {
            if (!startedBuy)
            {
                // The first callback handles success and the second handles failure; 1 is passed
                // unchanged to Purchase.
                product.Purchase(() =>
                {
                    startedBuy = false;
                    // The arena keeps the currency it was paid with for later use.
                    arena.arena.currencyType = product.price.currencyType;

                    ApiAnalytic.AnalyticEventBasic interactEvent = new ApiAnalytic.AnalyticEventBasic();
                    interactEvent.parameters.currency_type = product.price.currencyType.ToString();
                    interactEvent.parameters.arena_id = arena.arena.id.ToString();
                    interactEvent.parameters.play_count = arena.arena.playCount.ToString();
                    interactEvent.parameters.amount = product.GetPriceAmount().ToString();
                    interactEvent.parameters.product_id = product.id.ToString();

                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("arena_entry_buy", interactEvent);



                    AppStateManager.Instance.SaveAppState();

                    LoadManager.Instance.LoadSpecificLevel(
                        arena.levelData.worldNumber,
                        arena.levelData.worldIndex,
                        PlayMode.Arena,
                        true);
                    
                } , () =>
                {
                    startedBuy = false;
                    GoBackOneRoute();
                }, 1);

                // Set after Purchase returns, so further clicks are ignored until a callback
                // clears the flag.
                startedBuy = true;
            }

        }
        else
        {
            // With no product there is nothing to buy, so any click just closes the dialog.
            GoBackOneRoute();
        }
    }
    
    public void OnBackClick()
    {
        if (!startedBuy)
        {
            GoBackOneRoute();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            OnBackClick();
        }
    }

}
