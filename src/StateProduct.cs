/*
 * Holds one shop product from the API and converts it to and from ApiStructures.Product, mapping
 * each type string through the converters here and on StateItem, StateUserBox and StateCurrency.
 * CreateFromProduct builds an instance and runs Fill. Purchase then sends a buy either to the
 * store billing flow or to the game's own purchase request, chosen by inAppPurchasable. The price
 * and discount getters read the player's owned skin parts and arena play count from
 * AppStateManager, so that state must be loaded first. NeedsUpdating and UpdateItem work as a pair
 * over the same small set of fields to refresh an existing product in place.
 */
using UnityEngine;
using System;

public class StateProduct
{

  public int id;
  public StateCurrencyType currency;
  public StateCurrencyType currencyType;
  public StateProductType productType;
  public StateBoxType boxType;
  public StateSkin skin;
  public StatePrice price;

  public StateItemType itemType;
  public float expireDuration;
  public int quantity;
  public string appleStoreId;
  public string googleStoreId;
  /// <summary>
  /// Fill only ever sets this to true, from the store ids, and never resets it, so a later Fill
  /// with no ids keeps an earlier true value.
  /// </summary>
  public bool inAppPurchasable;
  public ApiStructures.ProductMetadata metadata;

  public StateProduct ()
  {
    Init ();
  }

  #region Convert

  /// <summary>
  /// Inverse of GetTypeFromString: Undefined and any unlisted value give an empty string, and
  /// GetTypeFromString reads that back as Undefined.
  /// </summary>
  public static string GetStringFromType (StateProductType type)
  {
    switch (type) {
      case StateProductType.Skin:
        return "skin";
      case StateProductType.ArenaTicketPack:
        return "arena_ticket_pack";
      case StateProductType.ArenaRetries:
        return "arena_retries";
      case StateProductType.LevelSkip:
        return "level_skip";
      case StateProductType.CurrencyPack:
        return "currency_pack";
      default:
        return string.Empty;
    }
  }

  public static StateProductType GetTypeFromString (string type)
  {
    switch (type) {
      case "skin":
        return StateProductType.Skin;
      case "arena_ticket_pack":
        return StateProductType.ArenaTicketPack;
      case "arena_retries":
        return StateProductType.ArenaRetries;
      case "level_skip":
        return StateProductType.LevelSkip;
      case "currency_pack":
        return StateProductType.CurrencyPack;
      default:
        return StateProductType.Undefined;
    }
  }

  #endregion

  #region Init

  void Init ()
  {
    if (AppStateManager.DEBUG_MODE) {
      DebugInit ();
    }
  }

  void DebugInit ()
  {

  }

  #endregion

  #region Setters

  public void Fill (ApiStructures.Product s)
  {
    id = s.id;
    itemType = StateItem.GetTypeFromString(s.item_type);
    boxType = StateUserBox.GetTypeFromString(s.box_type);
    productType = GetTypeFromString (s.buyable_type);
    currency = StateCurrency.GetTypeFromString (s.currency);
    currencyType = StateCurrency.GetTypeFromString (s.currency_type);
    skin = StateSkin.CreateFromSkin (s.skin);
    price = StatePrice.CreateFromPrice (s.price);
    expireDuration = s.expire_duration;
    quantity = s.quantity;
    googleStoreId = s.google_store_id;
    appleStoreId = s.apple_store_id;
    // Either store id is enough, so a product with only an Apple id still goes through the billing
    // flow.
    if (!string.IsNullOrEmpty (googleStoreId) || !string.IsNullOrEmpty (appleStoreId)) {
      inAppPurchasable = true;
    }
    metadata = s.metadata;
  }

  /// <summary>
  /// inAppPurchasable and metadata are not carried into the result; inAppPurchasable is derived
  /// again from the store ids when the result is passed to Fill.
  /// </summary>
  public ApiStructures.Product GetApiProduct ()
  {
    ApiStructures.Product p = new ApiStructures.Product ();
    p.id = id;
    p.item_type = StateItem.GetStringFromType(itemType);
    p.box_type = StateUserBox.GetStringFromType(boxType);
    p.buyable_type = GetStringFromType (productType);
    p.currency = StateCurrency.GetStringFromType (currency);
    p.currency_type = StateCurrency.GetStringFromType (currencyType);
    p.skin = skin.GetApiSkin ();
    p.price = price.GetApiPrice ();
    p.expire_duration = expireDuration;
    p.quantity = quantity;
    p.apple_store_id = appleStoreId;
    p.google_store_id = googleStoreId;
    return p;
  }

  public static StateProduct CreateFromProduct (ApiStructures.Product s)
  {
    StateProduct e = new StateProduct ();
    e.Fill (s);
    return e;
  }

  #endregion

  #region Update Product

  /// <summary>
  /// The quantity and levelPlay arguments reach only the server path; the billing path is given
  /// just this product.
  /// </summary>
  public void Purchase (Action onSuccess, Action onFailure = null, int quantity = 1, StateLevelPlay levelPlay = null)
  {

    if (inAppPurchasable) {
      BillingManager.Instance.BuyProduct (this, () => {
        Debug.Log ("Purchased!");
        onSuccess ();
      }, (storePurchaseSuccess) => {
        Debug.LogError ("Purchase failed!");
        if (storePurchaseSuccess) {
          onSuccess ();
        } else if (onFailure != null) {
          onFailure ();
        }
      });
    } else {
      ZenririoNetworkManager.Instance.apiPurchase.PurchaseProduct ((success) => {
        if (success) {
          switch (productType) {
          case StateProductType.Skin:
            // Skin purchases reload the player's skin list and call onSuccess only through that
            // request, so the new skin is present when the caller continues.
            ZenririoNetworkManager.Instance.GetUserSkins (onSuccess);
            break;
          default:
            onSuccess ();
            break;
          }
        } else {
          if (onFailure != null) {
            onFailure ();
          }
        }
      }, this, quantity, levelPlay);
    }
  }

  #endregion

  #region Getters

  /// <summary>
  /// Gives the share of the skin's parts the player already owns as a percentage: 3 of 10 parts
  /// gives 30. Zero on either side gives 0, and other product types have no discount.
  /// </summary>
  public float GetDiscountAmount ()
  {
    switch (productType) {
    case StateProductType.Skin:
      StateUserSkin us = AppStateManager.Instance.GetSkinList ().GetSkin (skin.name);
      if (us.parts != 0 && skin.partsCount != 0) {
        return (float) us.parts / (float) skin.partsCount * 100f;
      }
      return 0f;
    default:
      return 0f;
    }
  }

  public int GetPriceAmount ()
  {
    switch (productType) {
    case StateProductType.Skin:
      StateUserSkin us = AppStateManager.Instance.GetSkinList ().GetSkin (skin.name);
      // Charges only for the missing parts: 10 parts, 3 owned and a price of 5 give (10 - 3) * 5 =
      // 35.
      return (skin.partsCount - us.parts) * price.amount;
    case StateProductType.ArenaRetries:
      if (currency == StateCurrencyType.Soft) {
        // Soft-currency retries grow with each play: base 1.5, playCount 1 and amount 10 give
        // ceil(1.5^2 * 10) = ceil(22.5) = 23.
        return Mathf.CeilToInt (Mathf.Pow (AppStateManager.Instance.GetSettingsList ().GetArenaPriceBaseValue (),
          AppStateManager.Instance.GetCurrentArena ().arena.playCount + 1) * price.amount);
      } else {
        return price.amount;
      }
    default:
      return price.amount;
    }
  }

  /// <summary>
  /// Returns only the Google id, and only when inAppPurchasable is set; otherwise the result is
  /// empty.
  /// </summary>
  public string GetStoreId ()
  {
    if (inAppPurchasable) {
      return googleStoreId;
    }
    return string.Empty;
  }

  #endregion

  /// <summary>
  /// Compares only quantity, store id and the store title and description, so no other field marks
  /// a product as changed. metadata must be non-null on both sides.
  /// </summary>
  public bool NeedsUpdating(StateProduct other)
  {
    if (quantity != other.quantity ||
        GetStoreId() != other.GetStoreId() ||
        metadata.store_description != other.metadata.store_description ||
        metadata.store_title != other.metadata.store_title) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Copies the fields NeedsUpdating checks, plus the Apple id, and writes the texts into the
  /// existing metadata instead of replacing it. Price, types and inAppPurchasable keep their
  /// earlier values.
  /// </summary>
  public void UpdateItem(StateProduct newProduct)
  {
    quantity = newProduct.quantity;
    appleStoreId = newProduct.appleStoreId;
    googleStoreId = newProduct.googleStoreId;
    metadata.store_description = newProduct.metadata.store_description;
    metadata.store_title = newProduct.metadata.store_title; 
  }
}
