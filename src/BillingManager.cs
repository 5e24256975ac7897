/*
 * Joins the app store's product list with a product list from the game server, runs purchases, and
 * keeps each purchased transaction in a binary file until the server confirms it. Store products
 * arrive through the billing event and server products through SetProductList. Each sets a flag
 * whose setter calls CheckItems, which pairs the two lists once both flags are true and then
 * starts validating stored transactions. BuyProduct remembers the product and callbacks, and the
 * purchase event saves the transaction before asking the server to acquire it. Confirmed entries
 * are removed from the file; failed ones are counted and rescheduled after a short, capped delay.
 */
using ApiStructures;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class BillingManager : SingletonBase<BillingManager>
{
    List<HeliumEntryData> data = new List<HeliumEntryData>();
    List<StateProduct> stateProducts = new List<StateProduct>();
    List<BillingStateProduct> billingStateProducts = new List<BillingStateProduct>();

    Queue<TransactionEntry> unvalidatedTransactions = new Queue<TransactionEntry>();

    /// <summary>
    /// Readiness flags. Code writes them through the properties below, so setting either one reruns
    /// CheckItems.
    /// </summary>
    bool _gotStoreItems = false;
    bool _gotServerItems = false;
    BillingProduct[] billingProductsArray;

    TransactionsRoot transactionsRoot;
    /// <summary>
    /// Transactions awaiting server confirmation are written to this file under
    /// Application.persistentDataPath.
    /// </summary>
    string fileName = "levels.dat";

    /// <summary>
    /// Retry delay tuning for ValidateTransactions: there is no delay up to validationCutoff
    /// retries, then validationDelayStep seconds per extra retry, capped at maxValidationDelay.
    /// </summary>
    int validationCutoff = 5;
    float validationDelayStep = 0.1f;
    float maxValidationDelay = 0.4f;

    /// <summary>
    /// Setting the flag immediately rechecks readiness, so it does not matter which of the two
    /// lists arrives first.
    /// </summary>
    private bool gotServerItems
    {
        get { return _gotServerItems; }
        set { _gotServerItems = value; CheckItems(); }
    }

    private bool gotStoreItems
    {
        get { return _gotStoreItems; }
        set { _gotStoreItems = value; CheckItems(); }
    }
    void Start()
    {
        // The stored transaction list must be loaded before any callback reads transactionsRoot.
        LoadTransactionList();
        Debug.Log("Billing available:" + NPBinding.Billing.IsAvailable() + "Can make payments:" + NPBinding.Billing.CanMakePayments());
        Debug.Log("waiting for billing products response");

        // The answer arrives later through OnDidFinishProductsRequest, which OnEnable registers.
        NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
    }

    /// <summary>
    /// Prints each stored entry, then appends a fixed sample entry and saves, which exercises the
    /// persistence path without a real purchase.
    /// </summary>
    void DebugStartCheck()
    {
        foreach (TransactionEntry entry in transactionsRoot.rootList) {
            print(entry);
        }
        TransactionEntry te = new TransactionEntry();
        te.productIdentifier = "TransactionID";
        te.transactionDateUTC = DateTime.UtcNow;
        te.transactionDateLocal = DateTime.Now;
        te.transactionIdentifier = "The string that uniquely identifies a payment transaction. (read-only)";
        te.transactionReceipt = "A signed receipt that records all information about a payment transaction. (read-only)";
        te.rawPurchaseData = "{ \"events\":[{\"data_type\":\"events\",\"parameters\":{\"userid\":\"333\",\"type\":\"session\",\"ts_event\":\"1517336443\",\"platform\":\"android\"}}]}";
        var l = transactionsRoot.rootList;
        l.Add(te);
        transactionsRoot.rootList = l;
        SaveTransactionList();
    }

    void OnEnable()
    {
        // Register event listeners
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
    }
    void OnDisable()
    {
        // Deregister event listeners
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
    }

    #region callbacks

    void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error)
    {
        // On error the store flag stays false, so CheckItems never builds the paired list and
        // purchases stay unavailable.
        if (_error != null)
        {
            Debug.LogError("Could not get Billing products, error message:" + _error);
            return;
        }
        Debug.Log("OnDidFinishProductsRequest completed sucessfully");

        billingProductsArray = _regProductsList;

        gotStoreItems = true;
    }

    #endregion

    /// <summary>
    /// Called with the server's product list. It also replaces the list returned by
    /// GetHeliumEntryData with an empty one.
    /// </summary>
    public void SetProductList(List<StateProduct> inProducts)
    {
        data = new List<HeliumEntryData>();
        stateProducts = inProducts;
        gotServerItems = true;
    }

    public bool AllDataReady()
    {
        return _gotServerItems && _gotStoreItems;
    }

    public bool PurchasesReady()
    {
        return purchasesReady;
    }

    /// <summary>
    /// Rebuilds billingStateProducts from scratch each time both lists are present, so repeated
    /// calls do not duplicate entries.
    /// </summary>
    public void CheckItems()
    {
        if (AllDataReady())
        {
            Debug.Log("Setting billing items");
            if (billingStateProducts == null)
            {
                billingStateProducts = new List<BillingStateProduct>();
            }
            billingStateProducts.Clear();

            List<BillingProduct> billingProducts = new List<BillingProduct>(billingProductsArray);
            bool isIos = false;

            // Each server product is matched to a store product by store id. Server products with
            // no match are logged and left out, so BuyProduct rejects them.
            foreach (var p in stateProducts)
            {
                BillingStateProduct bsp = new BillingStateProduct();
                bsp.stateProduct = p;
                if (isIos)
                {
                    bsp.billingProduct = billingProducts.FirstOrDefault(b => b.ProductIdentifier == p.appleStoreId);
                }
                else
                {
                    bsp.billingProduct = billingProducts.FirstOrDefault(b => b.ProductIdentifier == p.googleStoreId);
                }

                if (bsp.billingProduct == null)
                {
                    Debug.LogError("Missing billing poduct:" + (isIos ? p.appleStoreId : p.googleStoreId));
                    continue;
                }
                Debug.Log("billing poduct:" + bsp.billingProduct);
                billingStateProducts.Add(bsp);
            }
            // Marks purchases as available and starts validating entries still in the file, such
            // as ones saved in an earlier session.
            purchasesReady = true;
            ValidateTransactions();
        }
    }

    public List<HeliumEntryData> GetHeliumEntryData()
    {
        return data;
    }

    public BillingProduct[] GetBillingProducts()
    {
        return billingProductsArray;
    }

    public List<BillingStateProduct> GetBillingStateProducts()
    {
        return billingStateProducts;
    }

    /// <summary>
    /// Handles the store's purchase result. Only a verified transaction in the PURCHASED state is
    /// saved and sent to the server; every other case reports failure through the buyer's callback
    /// without a server call.
    /// </summary>
    void OnDidFinishTransaction(BillingTransaction _transaction)
    {
        if (_transaction != null)
        {
            Debug.Log("Transaction:" + _transaction);
            if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
            {
                if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
                {
                    Debug.Log("Transaction PURCHASED!");
                    AddUnvalidatedTransaction(_transaction);
                    TryValidatingTransaction(_transaction);
                }
                else
                {
                    buyFailure(false);
                    Debug.LogError("Transaction State != PURCHASED");
                }
            }
            else
            {
                buyFailure(false);
                Debug.LogError("Transaction Verification != SUCCESS");
            }
        }
        else
        {
            buyFailure(false);
            Debug.LogError("Transaction is null!");
        }
        // Runs on every branch, so the UI is unlocked whatever the outcome.
        InputManager.uiInputDisabled = false;
    }

    /// <summary>
    /// Saving before the server call keeps the purchase if the response is lost. Setting retrying
    /// to true makes ValidateTransactions skip the entry while this first request is in flight.
    /// </summary>
    void AddUnvalidatedTransaction(BillingTransaction transaction)
    {
        var l = transactionsRoot.rootList;
        TransactionEntry te = new TransactionEntry(transaction);
        te.retrying = true;
        l.Add(te);
        transactionsRoot.rootList = l;
        SaveTransactionList();
    }

    /// <summary>
    /// Fetches the server's orders and drops local entries the server already has. It then
    /// schedules a retry coroutine for each remaining entry that is not already being retried.
    /// </summary>
    void ValidateTransactions()
    {
        SingletonBase<ZenririoNetworkManager>.Instance.apiOrder.GetOrders((OrderResponse orderList, bool success) =>
        {
            if (success == true)
            {
                // validate all transactions in order
                RemoveAlreadyValidatedTransactions(orderList.orders);
            }
            else
            {
                Debug.Log("Failed on getOrders()");
            }
            var tl = transactionsRoot.rootList;
            foreach (var transacitonEntry in tl) {
                if (transacitonEntry.retrying == false) {
                    transacitonEntry.retrying = true;
                    // Delay examples: retryCount 7 gives (7-5)*0.1 = 0.2 s; retryCount 3 gives a
                    // negative value clamped to 0; retryCount 10 gives 0.5, clamped to 0.4.
                    StartCoroutine(TryValidatingTransaction(transacitonEntry, Mathf.Clamp((transacitonEntry.retryCount - validationCutoff) * validationDelayStep, 0f, maxValidationDelay)));
                }
            }
        });
    }

    /// <summary>
    /// An entry counts as confirmed when both its product id and its transaction id equal an
    /// order's store ids. The loop runs over a ToList copy, so removals inside ValidateTransaction
    /// do not disturb it.
    /// </summary>
    void RemoveAlreadyValidatedTransactions(Order[] orders)
    {
        foreach (var order in orders)
        {
			foreach(var transacitonEntry in transactionsRoot.array.ToList())
	    	{
                if (order.store_product_id == transacitonEntry.productIdentifier && order.store_transaction_id == transacitonEntry.transactionIdentifier)
                {
                    Debug.Log("validated transaction in order");
                    ValidateTransaction(transacitonEntry);
                }
			}
        }
    }

    /// <summary>
    /// Retry path for a stored entry. After the optional delay it finds the paired product by store
    /// id; if there is none, the entry stays in the file with retrying still true.
    /// </summary>
    IEnumerator TryValidatingTransaction(TransactionEntry transactionEntry, float delay = 0f)
    {
        if (delay > 0f) {
            yield return new WaitForSecondsRealtime(delay);
        }

        BillingStateProduct product = billingStateProducts.FirstOrDefault(bsp => bsp.billingProduct.ProductIdentifier == transactionEntry.productIdentifier);
        if (product == null)
        {
            Debug.LogError("Missing billingStateProduct for entry:" + transactionEntry.productIdentifier);
            yield break;
        }

        SingletonBase<ZenririoNetworkManager>.Instance.apiPurchase.AquireInAppPurchaseProduct((Order order, bool success) =>
        {
            if (success)
            {
                // Revenue is tracked only on server success, using the euro amount the server
                // returns.
                AdjustManager.TrackRevenue(order.eur_amount, transactionEntry.transactionIdentifier, transactionEntry.transactionDateUTC, transactionEntry.productIdentifier);
                ValidateTransaction(transactionEntry);
            }
            else
            {
                SetRetryOnTransaction(transactionEntry);
            }
        }, product.stateProduct, product.billingProduct, transactionEntry);
    }

    /// <summary>
    /// First attempt for a live purchase. It uses buyingProduct, so it depends on BuyProduct having
    /// run for this purchase, and it reports to the buyer's callbacks.
    /// </summary>
    void TryValidatingTransaction(BillingTransaction transaction)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.apiPurchase.AquireInAppPurchaseProduct((Order order, bool success) =>
        {
            if (success)
            {
                AdjustManager.TrackRevenue(order.eur_amount, transaction.TransactionIdentifier, transaction.TransactionDateUTC, transaction.ProductIdentifier);
                ValidateTransaction(transaction);
                buySuccess(); // on IAP buy success
            }
            else
            {
                SetRetryOnTransaction(transaction);
                // Passes true here, while the store-side failures in OnDidFinishTransaction pass
                // false, so the caller can tell a server failure apart from a store failure.
                buyFailure(true); // on IAP buy failure
            }
        }, buyingProduct.stateProduct, buyingProduct.billingProduct, transaction);
    }

    /// <summary>
    /// Both overloads remove every entry with the same transaction id and save at once, so a
    /// confirmed purchase is not retried in a later session.
    /// </summary>
    void ValidateTransaction(BillingTransaction transaction)
    {
        var l = transactionsRoot.rootList;
        l.RemoveAll(t => t.transactionIdentifier == transaction.TransactionIdentifier);
        transactionsRoot.rootList = l;
        SaveTransactionList();
    }

    void ValidateTransaction(TransactionEntry transactionEntry)
    {
        var l = transactionsRoot.rootList;
        l.RemoveAll(t => t.transactionIdentifier == transactionEntry.transactionIdentifier);
        transactionsRoot.rootList = l;
        SaveTransactionList();
    }

    /// <summary>
    /// Both overloads count the failure, clear retrying so the next pass picks the entry up, save,
    /// and start a fresh ValidateTransactions pass. An entry no longer in the list is ignored.
    /// </summary>
    void SetRetryOnTransaction(BillingTransaction transaction)
    {
        var l = transactionsRoot.rootList;
        TransactionEntry te = l.FirstOrDefault(t => t.transactionIdentifier == transaction.TransactionIdentifier);
        if (te == null)
        {
            return;
        }
        te.retryCount++;
        te.retrying = false;
        transactionsRoot.rootList = l;
        SaveTransactionList();
        ValidateTransactions();
    }

    void SetRetryOnTransaction(TransactionEntry transactionEntry)
    {
        var l = transactionsRoot.rootList;
        TransactionEntry te = l.FirstOrDefault(t => t.transactionIdentifier == transactionEntry.transactionIdentifier);
        if (te == null)
        {
            return;
        }
        te.retryCount++;
        te.retrying = false;
        transactionsRoot.rootList = l;
        SaveTransactionList();
        ValidateTransactions();
    }

    void SaveTransactionList()
    {
        AppStateSerializer.WriteToBinaryFile(GetFilePath(), transactionsRoot);
    }

    void LoadTransactionList()
    {
        if (File.Exists(GetFilePath()))
        {
            transactionsRoot = AppStateSerializer.ReadFromBinaryFile<TransactionsRoot>(GetFilePath());
        }
        else
        {
            // With no file yet, the list starts as an empty entry array.
            transactionsRoot = new TransactionsRoot();
            transactionsRoot.array = new TransactionEntry[] { };
        }
    }

    private string GetFilePath()
    {
        var path = Path.Combine(Application.persistentDataPath, fileName);
        return path;
    }

    BillingStateProduct buyingProduct;
    bool purchasesReady = false;

    Action buySuccess;
    Action<bool> buyFailure;

    /// <summary>
    /// Looks up the paired product by server id, and an unknown or unpaired product fails at once
    /// with false. The product and callbacks live in single fields, so a second call before the
    /// purchase event replaces the first call's values.
    /// </summary>
    public void BuyProduct(StateProduct product, Action onSuccess, Action<bool> onFailure)
    {
        var bsp = billingStateProducts.FirstOrDefault(b => b.stateProduct.id == product.id);
        if (bsp != null)
        {
            buyingProduct = bsp;

            buySuccess = onSuccess;
            buyFailure = onFailure;

            NPBinding.Billing.BuyProduct(bsp.billingProduct);
        }
        else
        {
            onFailure(false);
        }
    }
}
