/*
 * Builds the shop tab's list of purchasable products when the tab is enabled. It does this at most
 * once per minCheckInterval seconds, and not while a build is still running. SetupData waits for
 * the billing manager, asks the server for the current product list and merges it into the
 * player's stored list. It then creates one ShopHeliumEntry per product, ordered by quantity.
 * loadingWidget shows its first state while the request runs, and its second state if no
 * successful answer arrives within updateItemsTimeout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeliumTabWidget : MonoBehaviour
{

    public RectTransform content;
    public ShopHeliumEntry shopEntry;

    public List<HeliumEntryData> displayData = new List<HeliumEntryData>();

    public ShopPanel parent;

    public GameObject alwaysKeep;

    List<BillingStateProduct> products;

    [SpaceAttribute]
    public float updateItemsTimeout = 5.0f;

    public DoubleDialogWidget loadingWidget;

    /// <summary>
    /// Negative infinity lets the first enable pass the interval check.
    /// </summary>
    float lastTimeChecked = float.NegativeInfinity;

    float minCheckInterval = 2.0f;

    /// <summary>
    /// Non-null while SetupData runs. Both of its exit paths set it back to null, so a later enable
    /// can start a new run.
    /// </summary>
    Coroutine setupCoroutine;

    private void OnEnable()
    {
        if (setupCoroutine == null) {
            // A visible second state, which SetupData shows on failure, is hidden first.
            if (loadingWidget.GetShowingSecond()) {
                loadingWidget.HideAll();
            }
            if (Time.realtimeSinceStartup - lastTimeChecked >= minCheckInterval)
            {
                // Started on the GlobalSettings singleton rather than this component, so the
                // coroutine is not tied to this tab's lifetime.
                setupCoroutine = SingletonBase<GlobalSettings>.Instance.StartCoroutine(SetupData());
            }
        }
    }

    IEnumerator SetupData()
    {

        yield return new WaitUntil(() =>{
            return SingletonBase<BillingManager>.Instance.PurchasesReady();
        });

        products = SingletonBase<BillingManager>.Instance.GetBillingStateProducts().OrderBy(p => p.stateProduct.quantity).ToList();
        loadingWidget.ShowFirst();
        // The interval is measured from the start of the request, not from its end.
        lastTimeChecked = Time.realtimeSinceStartup;
        bool updateFinishedOk = false;
        // The callback sets updateFinishedOk only on success, so a failed request is handled like
        // a timeout once updateItemsTimeout has passed.
        SingletonBase<ZenririoNetworkManager>.Instance.apiProduct.GetProducts( (List<StateProduct> list, bool success) =>
        {
            if (success)
            {
                KeepInAppsUpToDate(list);
                SingletonBase<BillingManager>.Instance.CheckItems();
                products = SingletonBase<BillingManager>.Instance.GetBillingStateProducts().OrderBy(p => p.stateProduct.quantity).ToList();
                updateFinishedOk = true;
            }
        });

        yield return new WaitUntilWithTimeoutRealtime( () => { return updateFinishedOk; }, updateItemsTimeout);

        if (!updateFinishedOk) {
            loadingWidget.ShowSecond();
            InputManager.uiInputDisabled = false;
            setupCoroutine = null;
            yield break;
        }

        loadingWidget.HideAll();
        InputManager.uiInputDisabled = false;
        RabbitUtils.DeleteAllChildren(content.gameObject, alwaysKeep);
        int counter = 0;

        foreach (var prod in products)
        {
            if (prod == null) {
                continue;
            }
            var newEntry = Instantiate(shopEntry, content);
            var product = new HeliumEntryData();
            // type comes from the product's position in quantity order, counting only non-null
            // products, so the smallest quantity gets type 0.
            product.type = (HeliumEntryType)counter;
            counter++;
            product.ammount = prod.stateProduct.quantity.ToString();
            product.discount = string.Empty;
            product.titleKey = "Title key";
            product.descriptionKey = "Description key";
            newEntry.GetComponent<ShopHeliumEntry>().Init(product, prod.stateProduct, prod.billingProduct, parent);
        }
        setupCoroutine = null;

        
    }

    /// <summary>
    /// Makes the player's stored product list match the server for in-app purchasable items. The
    /// first pass adds missing ids and updates changed ones. The second pass removes stored ids the
    /// server no longer lists. Products that are not in-app purchasable are never added, updated or
    /// removed here.
    /// </summary>
    private void KeepInAppsUpToDate(List<StateProduct> newList)
    {
        StateProductList currList = SingletonBase<AppStateManager>.Instance.GetProductList();

        foreach (var newStateProduct in newList)
        {
            if (!newStateProduct.inAppPurchasable)
            {
                continue;
            }

            var inPlayerList = currList.products.FirstOrDefault(x => x.id == newStateProduct.id);
            if (inPlayerList == null)
            {
                currList.products.Add(newStateProduct);
            }
            else if (inPlayerList.NeedsUpdating(newStateProduct))
            {
                inPlayerList.UpdateItem(newStateProduct);
            }
        }

        // Loops over a copy because RemoveAll changes currList.products during the loop.
        foreach (var inPlayerStateProduct in new List<StateProduct>(currList.products))
        {
            if (!inPlayerStateProduct.inAppPurchasable)
            {
                continue;
            }

            var inOnlineList = newList.FirstOrDefault(x => x.id == inPlayerStateProduct.id);
            if (inOnlineList == null)
            {
                currList.products.RemoveAll(x => x.id == inPlayerStateProduct.id);
            }
        }
    }
}
