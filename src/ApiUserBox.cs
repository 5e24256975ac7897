/*
 * Opens a user's box and lists the user's boxes over the game's REST API. It turns the JSON
 * replies into state objects and, on request, applies the rewards to the app state. OpenUserBox
 * and GetUserBoxes each start a coroutine that builds a request with GetRequestObject and waits
 * for it. The coroutine then checks the reply with ZenririoNetwork.IsFailedRequest and passes
 * either a parsed result and true, or null and false, to the caller's callback. An open reply
 * becomes a BoxOpenResponse whose BoxRewardHolder converts every reward list, but the app state
 * only changes when the caller runs ApplyReward.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiUserBox : ApiBase
{
    public class BoxOpenResponse
    {
        /// <summary>
        /// Raw box record from the open reply, kept as the API structure without conversion to a
        /// state type.
        /// </summary>
        public ApiStructures.UserBox box;
        public ApiUserBox.BoxRewardHolder rewards;

        public BoxOpenResponse()
        {
        }

        /// <summary>
        /// BoxRewardHolder.ApplyReward already saves, and this saves the app state once more after
        /// it returns.
        /// </summary>
        public void ApplyReward()
        {
            rewards.ApplyReward();
            SingletonBase<AppStateManager>.Instance.SaveAppState();
        }
    }

    /// <summary>
    /// One loot entry converted to state types; for a skin reward it also works out whether the
    /// parts would overflow the skin's part count and how much gold replaces the surplus.
    /// </summary>
    public class BoxLoot
    {
        public int id;
        public StateSkin rewardedSkin;
        public StateItemType rewardedItemType;
        public StateCurrencyType rewardedCurrencyType;
        public ApiStructures.Box rewardedBox;
        public int quantity;
        public float expireDuration;
        /// <summary>
        /// isSkinRefunded and goldReward stay false and 0 unless CreateFromLoot finds a surplus of
        /// skin parts.
        /// </summary>
        public bool isSkinRefunded;

        public int goldReward;

        public BoxLoot()
        {
        }

        /// <summary>
        /// Copies the raw loot fields, converting skin, item type and currency type through their
        /// state factories, then runs the refund check against the locally held skin.
        /// </summary>
        public static BoxLoot CreateFromLoot(ApiStructures.Loot l)
        {
            BoxLoot bl = new BoxLoot();

            bl.id = l.id;
            bl.rewardedSkin = StateSkin.CreateFromSkin(l.rewarded_skin);
            bl.rewardedItemType = StateItem.GetTypeFromString(l.rewarded_item_type);
            bl.rewardedCurrencyType = StateCurrency.GetTypeFromString(l.rewarded_currency_type);
            bl.rewardedBox = l.rewarded_box;
            bl.quantity = l.quantity;
            bl.expireDuration = l.expire_duration;

            // A skin id of 0 counts as no skin, so currency, item and box loot skip the refund
            // check.
            if (bl.rewardedSkin != null && bl.rewardedSkin.id != 0)
            {
                // Looks the skin up by name in the local skin list, so the check compares against
                // the parts the user holds now.
                StateUserSkin userSkin = SingletonBase<AppStateManager>.Instance.GetSkinList().GetSkin(bl.rewardedSkin.name);

                // Surplus is held parts plus granted quantity minus the part count: holding 8 of
                // 10 parts and receiving 5 gives 3 surplus parts, so the reward is refunded.
                if (userSkin.parts + bl.quantity > bl.rewardedSkin.partsCount)
                {
                    bl.isSkinRefunded = true;
                    List<StateProduct> skinList = SingletonBase<AppStateManager>.Instance.GetProductList().GetProductListByType(StateProductType.Skin);
                    StateProduct skin = skinList.FirstOrDefault((StateProduct p) => p.skin.id == bl.rewardedSkin.id);
                    // Gold per surplus part is the product price divided by the settings' skin
                    // divider, rounded up, times the surplus. For example, a price of 120 and a
                    // divider of 10 give 12 per part, so 3 surplus parts give 36 gold. Expects a
                    // Skin product with a matching skin id in the product list.
                    bl.goldReward = (int) Mathf.Ceil((skin.price.amount / SingletonBase<AppStateManager>.Instance.GetSettingsList().GetSkinDivider())) * (userSkin.parts + bl.quantity - bl.rewardedSkin.partsCount); 
                }
            }

            return bl;
        }
    }

    public class BoxItemLoot
    {
        public int id;
        public BoxLoot loot;

        public BoxItemLoot()
        {
        }

        public static BoxItemLoot CreateFromUserBoxItemLoot(ApiStructures.UserBoxItemLoot ubil)
        {
            BoxItemLoot ubl = new BoxItemLoot();
            ubl.id = ubil.id;
            ubl.loot = BoxLoot.CreateFromLoot(ubil.loot);
            return ubl;
        }
    }

    /// <summary>
    /// Holds every reward list from an open reply as state objects; ApplyReward writes the
    /// currencies and skins to the app state, while the items, boxes and loots are only carried.
    /// </summary>
    public class BoxRewardHolder
    {
        public List<StateUserSkin> userSkins;
        public List<StateUserBox> userBoxes;
        public List<StateItem> items;
        public List<StateCurrency> currencies;
        public List<BoxItemLoot> userBoxItemLoots;

        public BoxRewardHolder()
        {
        }

        /// <summary>
        /// Each raw list is converted element by element, keeping the server's order.
        /// </summary>
        public static BoxRewardHolder CreateFromBoxReward(ApiStructures.BoxRewards rewards)
        {
            BoxRewardHolder h = new BoxRewardHolder();
            h.userSkins = rewards.user_skins.Select((ApiStructures.UserSkin us) => StateUserSkin.CreateFromUserSkin(us)).ToList();
            h.userBoxes = rewards.user_boxes.Select((ApiStructures.UserBox ub) => StateUserBox.CreateFromUserBox(ub)).ToList();
            h.items = rewards.items.Select((ApiStructures.Item i) => StateItem.CreateFromItem(i)).ToList();
            h.currencies = rewards.currencies.Select((ApiStructures.Currency c) => StateCurrency.CreateFromCurrency(c)).ToList();
            h.userBoxItemLoots = rewards.user_box_item_loots.Select((ApiStructures.UserBoxItemLoot ubil) => BoxItemLoot.CreateFromUserBoxItemLoot(ubil)).ToList();
            return h;
        }

        /// <summary>
        /// Returns the quantity of the first loot whose currency type is Soft; it expects at least
        /// one such entry in userBoxItemLoots.
        /// </summary>
        public int GetDailyCoinAmount()
        {
            BoxItemLoot currency = userBoxItemLoots.FirstOrDefault((BoxItemLoot u) => u.loot.rewardedCurrencyType == StateCurrencyType.Soft);
            return currency.loot.quantity;
        }

        public void ApplyReward()
        {
            foreach(StateCurrency sc in currencies)
            {
                // Arena tickets are flagged as new before the balance is written.
                if(sc.type == StateCurrencyType.ArenaTicket)
                {
                    SingletonBase<AppStateManager>.Instance.GetInventory().GetNewItems().AddTickets();
                }

                // Each currency is written in turn, so a type that appears twice ends with its
                // last value.
                SingletonBase<AppStateManager>.Instance.GetInventory().SetCurrency(sc.GetApiCurrency());
            }

            foreach (StateUserSkin sus in userSkins)
            {
                // Reads the local copy before UpdateSkin runs, so the check sees the parts held
                // before this reward; a skin that was already complete is not flagged as new.
                StateUserSkin skin = SingletonBase<AppStateManager>.Instance.GetSkinList().GetSkin(sus.skin.name);

                if(skin.parts < skin.skin.partsCount)
                {
                    SingletonBase<AppStateManager>.Instance.GetInventory().GetNewItems().AddSkin(skin);
                }
                SingletonBase<AppStateManager>.Instance.GetSkinList().UpdateSkin(sus);
            }

            SingletonBase<AppStateManager>.Instance.SaveAppState();
            // After saving, the box list is fetched again with no callbacks so the local boxes
            // match the server.
            SingletonBase<ZenririoNetworkManager>.Instance.GetUserBoxes(null, null);
        }
    }

    public ApiUserBox() : base()
    {
        // Filled by GetRequestObject: empty placeholders give "user-boxes", while "/", id 42 and
        // "/open" give "user-boxes/42/open".
        urlSuffix = "user-boxes{0}{1}{2}";
    }
    
    /// <summary>
    /// GET lists all boxes and ignores box; any other call type builds a PUT open request and needs
    /// a non-null box.
    /// </summary>
    UnityWebRequest GetRequestObject(ApiCallType callType, StateUserBox box)
    {
        UnityWebRequest uwr;
        if (callType == ApiCallType.GET)
        {
            uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Empty, string.Empty, string.Empty), versioned));
        }
        else
        {
            // The PUT sends an empty JSON object as its body, and the box id in the path selects
            // which box to open.
            uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, "/", box.id, "/open"), versioned), "{}");
            uwr.SetRequestHeader("Content-Type", "application/json");
        }
        AddApiTokenHeader(uwr);

        return uwr;
    }
    
    BoxOpenResponse HandleRequestResponse(UnityWebRequest uwr)
    {
        BoxOpenResponse boxOpenResponse = new BoxOpenResponse();

        // The reply carries both the updated box and its rewards.
        ApiStructures.UserBoxOpenResponse response = JsonUtility.FromJson<ApiStructures.UserBoxOpenResponse>(uwr.downloadHandler.text);
        boxOpenResponse.box = response.user_box;
        boxOpenResponse.rewards = BoxRewardHolder.CreateFromBoxReward(response.rewards);

        return boxOpenResponse;
    }

    List<StateUserBox> HandleRequestResponseForAll(UnityWebRequest uwr)
    {
        Debug.Log(uwr.downloadHandler.text);

        List<StateUserBox> ubx = new List<StateUserBox>();

        ApiStructures.UserBoxResponse response = JsonUtility.FromJson<ApiStructures.UserBoxResponse>(uwr.downloadHandler.text);

        ubx = response.user_boxes.Select((ApiStructures.UserBox ub) => StateUserBox.CreateFromUserBox(ub)).ToList();

        return ubx;
    }
    
    public void OpenUserBox(System.Action<BoxOpenResponse, bool> response, StateUserBox box)
    {
        // The lambda reports null and false to the caller when HandleServerStatus invokes it.
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.PUT, response, box), () => { response(null, false); }));
    }

    public void GetUserBoxes(System.Action<List<StateUserBox>, bool> response)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestForAll(ApiCallType.GET, response), () => { response(null, false); }));
    }

    /// <summary>
    /// Waits for the request to finish; on failure it runs HandleFail before telling the caller,
    /// and on success it parses the reply.
    /// </summary>
    IEnumerator CSendRequest(ApiCallType callType, System.Action<BoxOpenResponse,bool> response, StateUserBox box)
    {
        UnityWebRequest uwr = GetRequestObject(callType, box);
        yield return uwr.SendWebRequest();
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponse(uwr), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }

    IEnumerator CSendRequestForAll(ApiCallType callType, System.Action<List<StateUserBox>, bool> response)
    {
        UnityWebRequest uwr = GetRequestObject(callType, null);
        yield return uwr.SendWebRequest();
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponseForAll(uwr), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }
}
