// Stand-in for the game server's serializers: the JSON shapes of the client's ApiStructures (snake_case keys).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    static class Shape
    {
        static string Time(DateTime t) => t.ToString("o");

        public static object Level(Level l) => l == null
            ? new { id = 0, name = "", coins = 0, par_time = 0, all_coins_par_time = 0, type = "" }
            : new { id = l.Id, name = l.Name, coins = l.Coins, par_time = l.ParTime, all_coins_par_time = l.AllCoinsParTime, type = l.Type };

        public static object Skin(SkinDef s) => new
        {
            id = s?.Id ?? 0,
            name = s?.Name ?? "",
            parts_count = s?.Parts ?? 0,
            metadata = new { group = new { name = s?.Group ?? "", sequence = s?.GroupSeq ?? 0 }, sequence = s?.Seq ?? 0 },
            group = new { id = s?.GroupSeq ?? 0, name = s?.Group ?? "", type = s?.GroupType ?? "", collectible_id = s?.Id ?? 0 }
        };

        public static Dictionary<string, object> User(User u) => new()
        {
            ["id"] = u.Id, ["name"] = u.Name, ["apple_id"] = u.AppleId, ["fb_id"] = u.FbId, ["google_id"] = u.GoogleId,
            ["country_code"] = u.CountryCode, ["country_name"] = u.CountryName, ["last_ip"] = u.LastIp, ["first_name"] = u.FirstName,
            ["last_name"] = u.LastName, ["email"] = u.Email, ["time_zone"] = u.TimeZone, ["xp_points"] = u.XpPoints, ["xp_level"] = u.XpLevel,
            ["metadata"] = new { skin = Skin(u.Skins.FirstOrDefault(s => s.Selected)?.Skin) }
        };

        public static object Device(Device d) => new
        {
            id = d.Id, user_id = d.UserId, name = d.Name, device_type = d.DeviceType, unique_identifier = d.UniqueId, os_version = d.OsVersion,
            notifications_enabled = d.Notifications, push_token = d.PushToken, api_token = d.Token
        };

        public static object Currency(Currency c) => new { id = c.Id, type = c.Type, amount = c.Amount };
        public static object Currencies(IEnumerable<Currency> cs) => cs.Select(Currency).ToArray();

        public static object UserSkin(UserSkin s) => new { id = s.Id, parts = s.Parts, selected = s.Selected, skin = Skin(s.Skin) };

        public static object Box(BoxDef b) => b == null ? new { id = 0, type = "", item_count = 0 } : new { id = b.Id, type = b.Type, item_count = b.Items.Length };

        public static object UserBox(UserBox b) => new { id = b.Id, opened_at = b.OpenedAt.HasValue ? Time(b.OpenedAt.Value) : "", box = Box(b.Box) };

        public static object LootBox(BoxDef b) => new
        {
            id = b.Id, type = b.Type, item_count = b.Items.Length,
            box_items = b.Items.Select(i => new
            {
                id = i.Id.ToString(), type = i.Type, quantity = 1,
                loots = i.Loots.Select(l => new
                {
                    id = l.Id, weight = l.Weight, rewarded_item_type = "", rewarded_currency_type = l.Currency,
                    rewarded_skin_id = l.SkinId, quantity = l.Quantity, box_item_type = i.Type
                }).ToArray()
            }).ToArray()
        };

        public static object Roll(Roll r, Store store) => new
        {
            id = r.Id, user_box_id = r.UserBoxId, box_item_id = r.BoxItemId,
            loot = new
            {
                id = r.Id, rewarded_skin = Skin(store.Skin(r.Loot.SkinId)), rewarded_item_type = "", rewarded_currency_type = r.Loot.Currency,
                rewarded_box = Box(null), quantity = r.Loot.Quantity, expire_duration = 0f
            }
        };

        /// <summary>EventReward / BoxRewards: every list is present, empty when nothing of that kind was given.</summary>
        public static object Rewards(IEnumerable<Currency> currencies = null, IEnumerable<UserSkin> skins = null, IEnumerable<UserBox> boxes = null,
            IEnumerable<object> loots = null) => new
        {
            user_skins = (skins ?? new UserSkin[0]).Select(UserSkin).ToArray(),
            user_boxes = (boxes ?? new UserBox[0]).Select(UserBox).ToArray(),
            user_box_item_loots = (loots ?? new object[0]).ToArray(),
            items = new object[0],
            currencies = Currencies(currencies ?? new Currency[0])
        };

        public static object LevelPlay(LevelPlay p) => new
        {
            id = p.Id, level = Level(p.Level), sequence = p.Sequence, unlocked = p.Unlocked, replay = p.Replay, time = p.Time,
            replay_unlocked = p.ReplayUnlocked, stars = p.Stars, play_count = p.PlayCount
        };

        public static object Arena(Arena a) => new
        {
            id = a.Id, level = Level(a.Level), start_at = Time(a.Start), end_at = Time(a.End), type = "speedrun", sequence = a.Sequence
        };

        public static object ArenaPlay(ArenaPlay p, int rank, int points) => new
        {
            id = p.Id, time = p.Time, replay = p.Replay, retries = p.Retries, play_count = p.PlayCount,
            metadata = new { splits = p.Splits }, rank, points
        };

        public static object Product(ProductDef p, Store store) => new
        {
            id = p.Id, currency = p.Currency, currency_type = p.CurrencyType, buyable_type = p.Buyable, box_type = "",
            skin = Skin(store.Skin(p.SkinId)), price = new { id = p.Id, currency_type = p.Currency, amount = p.Price }, item_type = "",
            expire_duration = 0f, quantity = p.Quantity, google_store_id = p.StoreId, apple_store_id = p.StoreId,
            metadata = new { store_title = p.Title, store_description = p.Description }
        };

        public static object Reward(RewardDef r, Store store) => new
        {
            id = r.Id, currency_type = r.Currency, box = r.BoxType == "" ? Box(null) : Box(store.Box(r.BoxType)), rewardable_type = r.Type,
            skin_id = r.SkinId, item_type = "", expire_duration = 0f, quantity = r.Quantity
        };

        public static object Notification(Notification n) => new
        {
            id = n.Id, type = n.Type, title = n.Title, read = n.Read, message = n.Message,
            metadata = new
            {
                user = n.From == null ? new Dictionary<string, object>() : User(n.From),
                level = Level(n.Level),
                arena = n.Arena == null ? (object)new { id = 0 } : Arena(n.Arena),
                template = new
                {
                    text = n.Text, rich_text_title = n.Title,
                    bindings = new { old_reward = "", new_reward = "", name = n.Name, ends_in = n.Arena == null ? "" : Time(n.Arena.End), level_name = n.LevelName }
                }
            }
        };

        public static object Order(Order o) => new
        {
            id = o.Id, transaction_receipt = o.Receipt, transaction_date_utc = o.DateUtc, transaction_date_local = o.DateLocal,
            store_transaction_id = o.TransactionId, store_product_id = o.ProductId, status = o.Status, mode = o.Mode,
            local_currency_amount = o.LocalAmount, local_currency = o.LocalCurrency, eur_amount = o.EurAmount
        };

        public static object Experience(User u)
        {
            int lo = Store.TierLow(u.XpLevel);
            return new { xp_points = u.XpPoints, xp_level = u.XpLevel, meta = new { tier = new { lo, hi = Store.TierLow(u.XpLevel + 1) - 1, level = u.XpLevel } } };
        }
    }
}
