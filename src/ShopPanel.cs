/*
 * Builds and runs a shop screen with tabs for helium, skins, tickets and an all view. PreShow
 * registers a listener that keeps the skin multiplier text current, then rebuilds the skin groups
 * and ticket widgets from the app state's product list before ChangeTab applies the tab from
 * ShopPanelParams, so selection lookups see fresh data; PreHide removes the listener again.
 * ChangeTab closes dialogs, marks new items seen, broadcasts a static ShopEvent and toggles
 * per-tab object lists. GoBack returns either to a stored level's info panel or to the previous
 * route.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using TMPro;



/// <summary>
/// Optional PreShow argument: tab picks the starting tab, and a non-null returnToLevelInfo makes
/// GoBack route to that level's info panel instead of back one route.
/// </summary>
public class ShopPanelParams
{
    public ShopTabType tab;
    public LevelDataEntry returnToLevelInfo = null;
}

public class ShopPanel : UIPanelBase, IBuyDialogParent
{
    public GameObject skinGroupContent;
    public GameObject skinGroupMaster;
    public GameObject epicSkinGroupMaster;
    public GameObject keepInSkinContent;
    public BuyDialogWidget buyDialog;
    public BuyDialogWidget buyDialogTickets;

    public PurchaseDialogWidget purchaseDialog;
    public PremiumPurchaseWidget premiumPurchaseWidget;

    public NotEnoughWidget notEnoughWidget;

    public List<ArenaTicketPurchaseWidget> tickets;
    public TextMeshProUGUI skinMultiplier;
    private List<StateProductSkinGroup> skinProducts;
    private List<ProductGroup> groups;
    /// <summary>
    /// Null unless the last PreShow got ShopPanelParams; GoBack falls back to the previous route
    /// when it is null.
    /// </summary>
    private ShopPanelParams myParams = null;
    private List<StateProduct> ticketProducts;


    public RectTransform skinsVerticalContent;
    /// <summary>
    /// Widget of the skin group holding the currently selected skin; set by CheckIfSkinSelected and
    /// read by ScrollToSelectedSkin to decide where to scroll.
    /// </summary>
    public GameObject selectedSkinGroup;
    /// <summary>
    /// Starts as Helium; ChangeTab compares against it to detect entering the Skins tab and sends
    /// it as the previous tab in ShopEvent.
    /// </summary>
    private ShopTabType currentTab = ShopTabType.Helium;

    [Space]
    public List<GameObject> allTabActivate = new List<GameObject>();
    public List<GameObject> heliumTabActivate = new List<GameObject>();
    public List<GameObject> skinsTabActivate = new List<GameObject>();
    public List<GameObject> ticketsTabActivate = new List<GameObject>();
    public List<GameObject> specialTabActivate = new List<GameObject>();
    public List<GameObject> bombTabActivate = new List<GameObject>();

    /// <summary>
    /// The static list of ShopEvent listeners. This is used to send static events around the 
    /// system without direct connections between them.
    /// </summary>
    private static event EventHandler<ShopEvent> levelInfoEvents;


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            GoBack();
        }
    }

    void GenerateSkins()
    {
        RabbitUtils.DeleteAllChildren(skinGroupContent, keepInSkinContent);
        skinProducts = SingletonBase<AppStateManager>.Instance.GetProductList().GetProductSkinGroup();
        groups = new List<ProductGroup>();
        foreach (StateProductSkinGroup product in skinProducts)
        {
            StateSkin skin = product.hard.skin;
            var skinMetadata = skin.metadata;


            string groupName = skinMetadata.group.name;
            // Groups products by their metadata group name with a linear search; the first product
            // seen for a group fixes its sequence and name.
            ProductGroup group = groups.FirstOrDefault(g => g.groupName == groupName);
            if (group != null)
            {
                group.skins.Add(product);
            }
            else
            {
                group = new ProductGroup();
                group.skins = new List<StateProductSkinGroup>();
                group.sequence = skinMetadata.group.sequence;
                group.groupName = skinMetadata.group.name;
                group.skins.Add(product);

                groups.Add(group);
            }

        }

        //sort the groups by sequence
        groups = groups.OrderBy(g => g.sequence).ToList();

        foreach (ProductGroup group in groups)
        {
            // The group's first product decides the prefab: a skin whose group type is "normal"
            // gets the regular group widget, and any other type gets the epic one.
            StateSkin skin = SingletonBase<AppStateManager>.Instance.GetSkinList().GetSkinBySkinId(group.skins[0].skinId);
            if (skin.group.type == "normal")
            {
                GameObject obj = Instantiate(skinGroupMaster, skinGroupContent.transform);
                group.gameObject = obj;
                // Must follow the gameObject assignment, since CheckIfSkinSelected stores
                // group.gameObject when the selected skin is in this group.
                CheckIfSkinSelected(group);
                // Skins inside the widget are ordered by their own metadata sequence,
                // independently of the group order.
                obj.GetComponent<SkinGroupWidget>().SetProductList(group.skins.OrderBy(s => s.hard.skin.metadata.sequence).ToList());
            }
            else
            {
                GameObject obj = Instantiate(epicSkinGroupMaster, skinGroupContent.transform);
                group.gameObject = obj;
                CheckIfSkinSelected(group);
                obj.GetComponent<SkinEpicGroupWidget>().SetProductList(group.skins.OrderBy(s => s.hard.skin.metadata.sequence).ToList());
            }
        }

    }

    void GenerateTickets()
    {
        ticketProducts = SingletonBase<AppStateManager>.Instance.GetProductList().GetProductListByType(StateProductType.ArenaTicketPack);
        // Sorted by price first, then filtered to hard currency. FindAll keeps order, so widget i
        // gets the i-th cheapest hard pack; e.g. hard prices 9, 3, 5 fill widgets 0, 1, 2 with 3,
        // 5, 9.
        ticketProducts = ticketProducts.OrderBy(ticket => ticket.price.amount).ToList();
        ticketProducts = ticketProducts.FindAll(ticket => ticket.currency == StateCurrencyType.Hard);

        // One product per widget slot, so the filtered list needs at least tickets.Count entries.
        for (int i = 0; i < tickets.Count; i++)
        {
            tickets[i].SetProduct(ticketProducts[i], i);
            tickets[i].SetShopPanel(this);
        }
    }

    void DebugGenerateSkins()
    {
        RabbitUtils.DeleteAllChildren(skinGroupContent);
        for (int i = 0; i < 1; i++)
        {
            GameObject obj = Instantiate(epicSkinGroupMaster, skinGroupContent.transform);
            obj.SetActive(true);
        }
    }


    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
    }

    void SetMultiplierText()
    {
        // Shows the quantity of the level-finish video-watch reward as the current multiplier,
        // plus the count of unlocked skins.
        StateReward rewardShit = SingletonBase<AppStateManager>.Instance.GetRewardList().GetRewardByRewardType(StateRewardType.LevelFinishVideoWatch);
        skinMultiplier.text = string.Format("<color #FFFFFF55>The more skins you own, the more money you earn.</color> Current gold multiplier: {0} <color #FFCC00FF><font=\"Gotham-ultra SDF\">+ {1}</color></font>", rewardShit.quantity, SingletonBase<AppStateManager>.Instance.GetSkinList().GetUnlockedSkinCount());
    }

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        base.PreShowStaticStuff();

        ShopSkinEntry.staticAnimationState = ShopSkinEntry.SkinAnimationState.None;

        // Lets the text refresh when skins are added while the shop is open; PreHide removes the
        // same method group.
        SingletonBase<AppStateManager>.Instance.GetSkinList().AddNewSkinsListener(SetMultiplierText);

        SetMultiplierText();

        // Both are regenerated on every show, before the tab change, so the selection lookups in
        // ChangeTab run against fresh groups.
        GenerateSkins();
        GenerateTickets();


        if (param is ShopPanelParams)
        {
            myParams = (ShopPanelParams)param;
            ChangeTab(myParams.tab);
        }
        else
        {
            myParams = null;
        }



        yield break;
    }


    public override IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        print("PreHIDE:" + name + " param:" + param);

        PreHideStaticStuff();

        SingletonBase<AppStateManager>.Instance.GetSkinList().RemoveNewSkinsListener(SetMultiplierText);

        yield break;
    }

    [EnumAction(typeof(ShopTabType))]
    public void ChangeTab(int argument)
    {
        ShopTabType tab = (ShopTabType)argument;
        ChangeTab(tab);
    }
    /// <summary>
    /// Does not clear selectedSkinGroup first: if no skin matches, an earlier value stays, and
    /// across several groups the last matching one wins.
    /// </summary>
    void CheckIfSkinSelected(ProductGroup productGroup)
    {
        int selectedSkinID = SingletonBase<AppStateManager>.Instance.GetSkinList().selectedSkin.skin.id;

        foreach (var item in productGroup.skins)
        {
            if (item.hard.skin.id == selectedSkinID)
            {
                selectedSkinGroup = productGroup.gameObject;
            }
        }
    }

    IEnumerator ScrollToSelectedSkin()
    {
        RectTransform content = skinsVerticalContent;
        // Expects the content's parent to be the viewport and its grandparent to carry the
        // ScrollRect.
        RectTransform viewport = content.parent as RectTransform;

        if (selectedSkinGroup == null)
        {
            content.anchoredPosition = Vector2.zero;
            content.parent.parent.GetComponent<ScrollRect>().StopMovement();
            yield break;
        }

        // Forces layout now, so the selected group's position and the content height are current
        // before they are read.
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);

        RectTransform selectedSkinRect = selectedSkinGroup.transform as RectTransform;

        // Distance from the content top to the selected group's bottom edge. E.g. a group at y
        // -600 with height 200 gives 800; with content 2000 tall and viewport 1200, the clamp
        // allows at most 800, so the content moves up 800.
        float targetTop = -selectedSkinRect.anchoredPosition.y + selectedSkinRect.rect.height;

        content.anchoredPosition = new Vector2(0, Mathf.Clamp(targetTop, 0, content.rect.height - viewport.rect.height));
        // Stops leftover inertia so the ScrollRect does not drift away from the position just set.
        content.parent.parent.GetComponent<ScrollRect>().StopMovement();

    }

    public void ChangeTab(ShopTabType newTab)
    {
        buyDialog.CloseBuyDialog();
        notEnoughWidget.CloseDialog();
        // Dialogs close first, so the ignored Undefined, Special and Bomb values still close them
        // while leaving the tab unchanged.
        if (newTab == ShopTabType.Undefined || newTab == ShopTabType.Special || newTab == ShopTabType.Bomb) return;

        // Selection and scroll are refreshed only when entering Skins from another tab; choosing
        // Skins again keeps the scroll position.
        if (currentTab != newTab && newTab == ShopTabType.Skins)
        {
            ShopSkinEntry.staticAnimationState = ShopSkinEntry.SkinAnimationState.None;
            if (groups != null)
            {
                foreach (ProductGroup group in groups)
                {
                    CheckIfSkinSelected(group);
                }
            }
            // ScrollToSelectedSkin has no yield return, so StartCoroutine runs it to completion
            // before ChangeTab continues.
            StartCoroutine(ScrollToSelectedSkin());
        }

        if (newTab == ShopTabType.Skins)
        {
            SingletonBase<AppStateManager>.Instance.GetInventory().GetNewItems().SetSkinSeen();
        }

        if (newTab == ShopTabType.Tickets)
        {
            SingletonBase<AppStateManager>.Instance.GetInventory().GetNewItems().SetTicketsSeen();
        }

        // send event notifying the ui manager to update all new item markers ( hacky )
        SendEvent(new ShopEvent(newTab, currentTab));

        // Updated only after SendEvent, so the event above carries the previous tab as its second
        // argument.
        currentTab = newTab;

        // Each list is active only while its own tab is current, so every switch hides the other
        // tabs' objects; null entries are skipped.
        foreach (GameObject obj in allTabActivate)
        {
            if (obj != null)
                obj.SetActive(newTab == ShopTabType.All);
        }

        foreach (GameObject obj in skinsTabActivate)
        {
            if (obj != null)
                obj.SetActive(newTab == ShopTabType.Skins);
        }

        foreach (GameObject obj in ticketsTabActivate)
        {
            if (obj != null)
                obj.SetActive(newTab == ShopTabType.Tickets);
        }

        foreach (GameObject obj in specialTabActivate)
        {
            if (obj != null)
                obj.SetActive(newTab == ShopTabType.Special);
        }

        foreach (GameObject obj in bombTabActivate)
        {
            if (obj != null)
                obj.SetActive(newTab == ShopTabType.Bomb);
        }


        foreach (GameObject obj in heliumTabActivate)
        {
            if (obj != null)
                obj.SetActive(newTab == ShopTabType.Helium);
        }


        // Reports the opened tab under this panel's route id.
        switch (newTab)
        {
            case ShopTabType.All:
                MenuLifecycleManager.Instance.SendAnalyticMenuEvent(myRoute.id, null, "all");

                break;
            case ShopTabType.Bomb:
                MenuLifecycleManager.Instance.SendAnalyticMenuEvent(myRoute.id, null, "bomb");

                break;
            case ShopTabType.Helium:
                MenuLifecycleManager.Instance.SendAnalyticMenuEvent(myRoute.id, null, "helium");

                break;
            case ShopTabType.Skins:
                MenuLifecycleManager.Instance.SendAnalyticMenuEvent(myRoute.id, null, "skins");

                break;
            case ShopTabType.Special:
                MenuLifecycleManager.Instance.SendAnalyticMenuEvent(myRoute.id, null, "special");

                break;
            case ShopTabType.Tickets:
                MenuLifecycleManager.Instance.SendAnalyticMenuEvent(myRoute.id, null, "tickets");

                break;
        }
    }

    /// <summary>
    /// Passes this panel as the IBuyDialogParent, together with both purchase callbacks and both
    /// prices.
    /// </summary>
    public void OpenBuyDialog(System.Action<System.Action> onSoftAction, System.Action<System.Action> onHardAction, int priceSoft, int priceHard)
    {
        buyDialog.OpenBuyDialog(this, onSoftAction, onHardAction, priceSoft, priceHard);
    }

    public void OpenBuyDialogTickets(System.Action<System.Action> onHardAction, int priceHard)
    {
        buyDialogTickets.OpenBuyDialog(this, onHardAction, priceHard);
    }

    public void DebugBuyHelium()
    {

    }

    public void OpenPremiumWidget(bool success, int amount = 0)
    {
        premiumPurchaseWidget.OpenDialog(success, amount);
    }

    public void GoBack()
    {
        if (myParams != null && myParams.returnToLevelInfo != null)
        {
            LevelDataEntry data = myParams.returnToLevelInfo;
            // Rebuilds the level entry from world number and index and marks the origin as the
            // level select panel.
            ParamUILevelInfo param = new ParamUILevelInfo(Data.GetLevelDataEntry(data.worldNumber, data.worldIndex), FromPanel.LevelSelectPanel);
            SingletonBase<Router>.Instance.StartRoute("LEVEL_INFO", param);
        }
        else
        {
            GoBackOneRoute();
        }
    }

    public void OnNotEnoughHelium()
    {
        ChangeTab(ShopTabType.Helium);
    }

    public void OpenPurchaseDialog()
    {
        purchaseDialog.OpenDialog();
    }

    public void ClosePurchaseDialog()
    {
        purchaseDialog.CloseDialog();
    }

    public void OpenNotEnoughDialog(int priceHard)
    {
        notEnoughWidget.OpenDialog(this, priceHard);
    }

    public void CloseNotEnoughDialog()
    {
        notEnoughWidget.CloseDialog();
    }

    /// <summary>
    /// Static method used to send events to any listeners.
    /// </summary>
    /// <param name="e">The specialized event args generated for the event.</param>
    /// <param name="sender">The object sending the event.</param>
    public static void SendEvent(ShopEvent e, object sender = null)
    {
        // Copies the delegate to a local before the null check, so an unsubscribe between the
        // check and the call cannot leave it null; with no listeners nothing happens.
        EventHandler<ShopEvent> handler = levelInfoEvents;

        if (handler != null)
        {
            handler(sender, e);
        }
    }

    /// <summary>
    /// Static method used for any class to attach their specialized event handler to listen for 
    /// shop events.
    /// </summary>
    /// <param name="listener">The listener.</param>
    public static void AddListener(EventHandler<ShopEvent> listener)
    {
        // Subscriptions are static and last until RemoveListener, keeping each listener's target
        // reachable.
        levelInfoEvents += listener;
    }

    /// <summary>
    /// Static method used for any class to remove their specialized event handler, for listening
    /// for shop events.
    /// </summary>
    /// <param name="listener">The listener.</param>
    public static void RemoveListener(EventHandler<ShopEvent> listener)
    {
        levelInfoEvents -= listener;
    }

    /// <summary>
    /// Grouping record built by GenerateSkins: sequence comes from the group's first product, and
    /// gameObject is the widget instantiated for it.
    /// </summary>
    internal class ProductGroup
    {
        public string groupName;
        public int sequence;
        public List<StateProductSkinGroup> skins;
        public GameObject gameObject;
    }
}
