/*
 * Sends purchase requests to the server's purchase endpoint and applies what comes back.
 * PurchaseProduct covers products bought inside the game. Its request carries everything in the
 * query string, and on success HandleRequestResponse refreshes currencies and updates arena or
 * level-play state before the callback gets true. The AquireInAppPurchaseProduct overloads report
 * a store transaction instead: they post it as JSON and hand the server's order to the callback.
 * Each public method builds a send coroutine and passes it, with a fallback that reports failure,
 * through HandleServerStatus to the network manager's SC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class ApiPurchase : ApiBase
{
    public ApiPurchase()
    {
        // {0} is the product id, {1} the quantity, and {2} an optional extra query parameter that
        // begins with '&' or is empty.
        urlSuffix = "purchase?product_id={0}&quantity={1}{2}";
    }

    /// <summary>
    /// Builds the POST for an in-game purchase. For product 7 with quantity 2, an ArenaRetries
    /// product in arena 3 gives the path purchase?product_id=7&amp;quantity=2&amp;arena_id=3, and a
    /// type with no extra parameter ends at quantity=2.
    /// </summary>
    UnityWebRequest GetRequestObject(ApiCallType callType, StateProduct product, int quantity, StateLevelPlay levelPlay)
    {
        UnityWebRequest unityWebRequest;

        string tmpPostUrl = string.Empty;

        switch (product.productType)
        {
            case StateProductType.ArenaRetries:
                // The arena is read from app state when the request is built, so a current arena
                // must be set before retries are bought.
                tmpPostUrl = "&arena_id=" + SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.id;
                break;
            case StateProductType.LevelSkip:
                // levelPlay is read only for LevelSkip and must be non-null for that type.
                tmpPostUrl = "&level_play_id=" + levelPlay.id;
                break;
            default:
                tmpPostUrl = string.Empty;
                break;
        }

        // The body is empty, so the product, the quantity and any arena or level-play id travel in
        // the URL.
        unityWebRequest = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, product.id, quantity, tmpPostUrl), versioned), string.Empty);
        unityWebRequest.SetRequestHeader("Content-Type", "application/json");

        AddApiTokenHeader(unityWebRequest);

        return unityWebRequest;
    }

    void HandleRequestResponse(UnityWebRequest uwr, StateProduct product)
    {
        // Currencies are refreshed for every product type, including the types the switch below
        // ignores.
        SingletonBase<ZenririoNetworkManager>.Instance.GetCurrencies(null);

        switch (product.productType)
        {
            case StateProductType.ArenaRetries:
                {
                    // The body is read as an arena play and applied to the current arena, which is
                    // the same arena whose id went into the URL.
                    ApiStructures.ArenaPlay arenaPlay = JsonUtility.FromJson<ApiStructures.ArenaPlay>(uwr.downloadHandler.text);

                    StateArenaPlay stateArenaPlay = new StateArenaPlay();
                    stateArenaPlay.Fill(arenaPlay);
                    SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.UpdateArena(stateArenaPlay);
                    break;
                }
            case StateProductType.LevelSkip:
                {
                    ApiStructures.LevelPlay levelPlay = JsonUtility.FromJson<ApiStructures.LevelPlay>(uwr.downloadHandler.text);
                    // The returned level play must already exist in the level-play list under the
                    // same id. Its entry is refilled in place and then the app state is saved.
                    SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayById(levelPlay.id).Fill(levelPlay);
                    SingletonBase<AppStateManager>.Instance.SaveAppState();
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Turns a store transaction into the server's purchase JSON. Mode is prod or test following
    /// PRODUCTION_SERVER, and the transaction fields are copied across. Both dates use the
    /// round-trip ISO 8601 'o' format, and the currency code and price come from the billing
    /// product rather than from the transaction.
    /// </summary>
    string GetJsonPost(VoxelBusters.NativePlugins.BillingProduct product, VoxelBusters.NativePlugins.BillingTransaction transaction)
    {
        ApiStructures.PurchaseRequest purchaseRequest = new ApiStructures.PurchaseRequest();
        if (ZenririoNetwork.PRODUCTION_SERVER)
        {
            purchaseRequest.purchase.mode = "prod";
        }
        else
        {
            purchaseRequest.purchase.mode = "test";
        }
        purchaseRequest.purchase.raw_purchase_data = transaction.RawPurchaseData;
        purchaseRequest.purchase.status = transaction.TransactionState.ToString();
        purchaseRequest.purchase.store_product_id = transaction.ProductIdentifier;
        purchaseRequest.purchase.store_transaction_id = transaction.TransactionIdentifier;
        purchaseRequest.purchase.transaction_date_local = transaction.TransactionDateLocal.ToString("o");
        purchaseRequest.purchase.transaction_date_utc = transaction.TransactionDateUTC.ToString("o");
        purchaseRequest.purchase.transaction_receipt = transaction.TransactionReceipt;
        purchaseRequest.purchase.local_currency = product.CurrencyCode;
        purchaseRequest.purchase.local_currency_amount = product.Price;


        return JsonUtility.ToJson(purchaseRequest);
    }


    /// <summary>
    /// Applies the same mapping as the overload above, reading the lowercase fields of a
    /// TransactionEntry. A change to one overload needs the same change in the other.
    /// </summary>
    string GetJsonPost(VoxelBusters.NativePlugins.BillingProduct product, TransactionEntry transaction)
    {
        ApiStructures.PurchaseRequest purchaseRequest = new ApiStructures.PurchaseRequest();
        if (ZenririoNetwork.PRODUCTION_SERVER)
        {
            purchaseRequest.purchase.mode = "prod";
        }
        else
        {
            purchaseRequest.purchase.mode = "test";
        }
        purchaseRequest.purchase.raw_purchase_data = transaction.rawPurchaseData;
        purchaseRequest.purchase.status = transaction.transactionState.ToString();
        purchaseRequest.purchase.store_product_id = transaction.productIdentifier;
        purchaseRequest.purchase.store_transaction_id = transaction.transactionIdentifier;
        purchaseRequest.purchase.transaction_date_local = transaction.transactionDateLocal.ToString("o");
        purchaseRequest.purchase.transaction_date_utc = transaction.transactionDateUTC.ToString("o");
        purchaseRequest.purchase.transaction_receipt = transaction.transactionReceipt;
        purchaseRequest.purchase.local_currency = product.CurrencyCode;
        purchaseRequest.purchase.local_currency_amount = product.Price;


        return JsonUtility.ToJson(purchaseRequest);
    }

    UnityWebRequest GetRequestObjectInApp(ApiCallType callType, StateProduct product, VoxelBusters.NativePlugins.BillingProduct bProduct, VoxelBusters.NativePlugins.BillingTransaction transaction, int quantity)
    {
        UnityWebRequest unityWebRequest;

        string tmpPostUrl = string.Empty;

        // The extra parameter is always empty here, so product 7 with quantity 1 gives the path
        // purchase?product_id=7&quantity=1.
        unityWebRequest = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, product.id, quantity, tmpPostUrl), versioned), string.Empty);
        // Replacing the upload handler after Post puts the transaction JSON in the body, in place
        // of the empty string passed to Post.
        unityWebRequest.uploadHandler = GenerateUploadHandlerPost(GetJsonPost(bProduct, transaction));
        unityWebRequest.SetRequestHeader("Content-Type", "application/json");

        AddApiTokenHeader(unityWebRequest);

        return unityWebRequest;
    }

    UnityWebRequest GetRequestObjectInApp(ApiCallType callType, StateProduct product, VoxelBusters.NativePlugins.BillingProduct bProduct, TransactionEntry transaction, int quantity)
    {
        UnityWebRequest unityWebRequest;

        string tmpPostUrl = string.Empty;

        unityWebRequest = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, product.id, quantity, tmpPostUrl), versioned), string.Empty);
        unityWebRequest.uploadHandler = GenerateUploadHandlerPost(GetJsonPost(bProduct, transaction));
        unityWebRequest.SetRequestHeader("Content-Type", "application/json");

        AddApiTokenHeader(unityWebRequest);

        return unityWebRequest;
    }

    ApiStructures.Order HandleRequestResponseInApp(UnityWebRequest uwr, StateProduct product)
    {
        Debug.Log(uwr.downloadHandler.text);
        // The order is taken from meta.order of the parsed response. Currencies are refreshed
        // after parsing and before the order is returned.
        ApiStructures.PurchaseResponse purchase = JsonUtility.FromJson<ApiStructures.PurchaseResponse>(uwr.downloadHandler.text);
        SingletonBase<ZenririoNetworkManager>.Instance.GetCurrencies(null);
        return purchase.meta.order;
    }

    public void PurchaseProduct(Action<bool> response, StateProduct product, int quantity, StateLevelPlay levelPlay)
    {
        // The fallback given to HandleServerStatus reports false, the same value the coroutine
        // reports when a request fails.
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.POST, response, product, quantity, levelPlay), delegate
        {
            response(false);
        }));
    }

    public void AquireInAppPurchaseProduct(Action<ApiStructures.Order, bool> response, StateProduct product, VoxelBusters.NativePlugins.BillingProduct bProduct, VoxelBusters.NativePlugins.BillingTransaction transaction, int quantity = 1)
    {
        // quantity defaults to 1. The fallback reports an empty Order with false, matching the
        // coroutine's failure result, so callers must check the flag before using the order.
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestInApp(ApiCallType.POST, response, product, bProduct, transaction, quantity), delegate
        {
            response(new ApiStructures.Order(), false);
        }));
    }

    public void AquireInAppPurchaseProduct(Action<ApiStructures.Order, bool> response, StateProduct product, VoxelBusters.NativePlugins.BillingProduct bProduct, TransactionEntry transaction, int quantity = 1)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestInApp(ApiCallType.POST, response, product, bProduct, transaction, quantity), delegate
        {
            response(new ApiStructures.Order(), false);
        }));
    }

    IEnumerator CSendRequest(ApiCallType callType, Action<bool> response, StateProduct product, int quantity, StateLevelPlay levelPlay)
    {
        var uwr = GetRequestObject(callType, product, quantity, levelPlay);

        yield return uwr.SendWebRequest();

        // On success the state is updated before response(true), so the callback already sees the
        // new arena or level-play data. On failure, HandleFail runs before response(false).
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            HandleRequestResponse(uwr, product);

            response(true);
        }
        else
        {
            HandleFail();

            response(false);
        }
    }

    IEnumerator CSendRequestInApp(ApiCallType callType, Action<ApiStructures.Order, bool> response, StateProduct product, VoxelBusters.NativePlugins.BillingProduct bProduct, VoxelBusters.NativePlugins.BillingTransaction transaction, int quantity)
    {
        var uwr = GetRequestObjectInApp(callType, product, bProduct, transaction, quantity);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // The order reaches the caller only through the callback. A failed request gives a
            // new, empty Order with false.
            response(HandleRequestResponseInApp(uwr, product), true);
        }
        else
        {
            HandleFail();

            response(new ApiStructures.Order(), false);
        }
    }

    IEnumerator CSendRequestInApp(ApiCallType callType, Action<ApiStructures.Order, bool> response, StateProduct product, VoxelBusters.NativePlugins.BillingProduct bProduct, TransactionEntry transaction, int quantity)
    {
        var uwr = GetRequestObjectInApp(callType, product, bProduct, transaction, quantity);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponseInApp(uwr, product), true);
        }
        else
        {
            HandleFail();

            response(new ApiStructures.Order(), false);
        }
    }
}
