// Stand-in for the game server's v1 API: the routes the Api*.cs clients call, answered from the store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    static class ApiRoutes
    {
        public static void Register(Router r, Store st)
        {
            r.On("POST", "registrations", (q, a) => Registration(st, q));
            r.On("GET", "users/{id}", (q, a) => NotSelf(q, a[0]) ?? Res.Ok(Shape.User(q.User)));
            r.On("PUT", "users/{id}", (q, a) => NotSelf(q, a[0]) ?? PutUser(st, q));
            r.On("PUT", "users/{id}/touch", (q, a) => NotSelf(q, a[0]) ?? Touch(q));
            r.On("PUT", "users/{id}/experience", (q, a) => NotSelf(q, a[0]) ?? Experience(st, q));
            r.On("PUT", "recover", (q, a) => Recover(st, q));
            r.On("PUT", "transfer-facebook", (q, a) => TransferFacebook(st, q));
            r.On("GET", "experiences", (q, a) => Res.Ok(new { experiences = st.Experiences.Select(e => new { id = e.Id, points = e.Points, type = e.Type }).ToArray() }));

            r.On("POST", "devices", (q, a) => Res.Ok(Shape.Device(UpdateDevice(st.NewDevice(q.User), q.Body.At("device")))));
            r.On("GET", "devices/{id}", (q, a) => OwnDevice(st, q, a[0], d => Res.Ok(Shape.Device(d))));
            r.On("PUT", "devices/{id}", (q, a) => OwnDevice(st, q, a[0], d => Res.Ok(Shape.Device(UpdateDevice(d, q.Body.At("device"))))));

            r.On("GET", "friends", (q, a) => Friends(st, q.User));
            r.On("POST", "friends", (q, a) =>
            {
                q.User.FriendFbIds = new HashSet<string>(q.Body.Arr("facebook_ids", n => n?.ToString() ?? "").Where(s => s != ""));
                return Friends(st, q.User);
            });

            r.On("GET", "level-plays", (q, a) => LevelPlays(q.User));
            r.On("POST", "level-plays/regenerate", (q, a) => { st.SyncLevelPlays(q.User); return LevelPlays(q.User); });
            r.On("GET", "level-plays/{id}", (q, a) => OwnLevelPlay(q, a[0], lp => Res.Ok(Shape.LevelPlay(lp))));
            r.On("PUT", "level-plays/{id}", (q, a) => OwnLevelPlay(q, a[0], lp => PutLevelPlay(st, q, lp)));
            r.On("GET", "level-plays/{id}/ranking", (q, a) => OwnLevelPlay(q, a[0], lp => LevelBoard(st, q, lp.Level.Id)));
            r.On("GET", "levels/{id}/leaderboard", (q, a) =>
                st.Levels.Any(l => l.Id.ToString() == a[0]) ? LevelBoard(st, q, int.Parse(a[0])) : Res.NotFound("Level"));

            r.On("GET", "arenas", (q, a) => Res.Ok(new { arenas = st.Arenas.Where(x => x == st.CurrentArena).Select(Shape.Arena).ToArray() }));
            r.On("GET", "arenas/history", (q, a) => Res.Ok(new
            {
                arenas = st.Arenas.Where(x => x.Settled && q.User.ArenaPlays.Any(p => p.ArenaId == x.Id && p.PlayCount > 0)).Select(Shape.Arena).ToArray()
            }));
            r.On("GET", "arenas/{id}", (q, a) => WithArena(st, a[0], arena => Res.Ok(new
            {
                meta = new { players = Store.Scopes.Select(s => new { scope = s, count = st.ArenaRuns(arena.Id, st.Scope(q.User, s)).Count }).ToArray() }
            })));
            r.On("GET", "arenas/{id}/arena-play", (q, a) => WithArena(st, a[0], arena => ArenaPlay(st, q.User, st.ArenaPlayOf(q.User, arena.Id))));
            r.On("POST", "arenas/{id}/arena-play", (q, a) => WithArena(st, a[0], arena => ArenaPlay(st, q.User, st.ArenaPlayOf(q.User, arena.Id))));
            r.On("PUT", "arenas/{id}/arena-play", (q, a) => WithArena(st, a[0], arena => PutArenaPlay(st, q, arena)));
            r.On("GET", "arenas/{id}/leaderboard", (q, a) => WithArena(st, a[0], arena => ArenaBoard(st, q, arena)));
            r.On("GET", "arenas/{id}/arena-play/ranking", (q, a) => WithArena(st, a[0], arena => ArenaBoard(st, q, arena)));
            r.On("GET", "leaderboards/{type}/ranking", (q, a) => TotalBoard(st, q, a[0]));
            r.On("GET", "leaderboards/{type}/leaderboard", (q, a) => TotalBoard(st, q, a[0]));

            r.On("GET", "currencies", (q, a) => Res.Ok(new { currencies = Shape.Currencies(q.User.Currencies) }));
            r.On("GET", "user-skins", (q, a) => Res.Ok(new { user_skins = q.User.Skins.Select(Shape.UserSkin).ToArray() }));
            r.On("PUT", "user-skins/{id}", (q, a) => SelectSkin(q, a[0]));
            r.On("GET", "user-boxes", (q, a) => { st.GrantDaily(q.User); return Res.Ok(new { user_boxes = q.User.Boxes.Select(Shape.UserBox).ToArray() }); });
            r.On("PUT", "user-boxes/{id}/open", (q, a) => OpenBox(st, q, a[0]));
            r.On("GET", "boxes", (q, a) => Res.Ok(new { boxes = st.Boxes.Select(Shape.LootBox).ToArray() }));
            r.On("GET", "products", (q, a) => Res.Ok(new { products = st.Products.Select(p => Shape.Product(p, st)).ToArray() }));
            r.On("POST", "purchase", (q, a) => Purchase(st, q));
            r.On("GET", "orders", (q, a) => Res.Ok(new { orders = q.User.Orders.Select(Shape.Order).ToArray() }));
            r.On("GET", "rewards", (q, a) => Res.Ok(new { rewards = st.Rewards.Select(x => Shape.Reward(x, st)).ToArray() }));
            r.On("GET", "items", (q, a) => Res.Ok(new { items = new object[0] }));
            r.On("GET", "items/{id}", (q, a) => Res.NotFound("Item"));

            r.On("POST", "events/level-finish", (q, a) => LevelFinish(st, q, false));
            r.On("POST", "events/level-finish-video-watch", (q, a) => LevelFinish(st, q, true));
            r.On("POST", "events/daily-reward-video-watch", (q, a) => DailyVideo(st, q));
            r.On("POST", "events/first-time-reward", (q, a) => FirstTimeReward(st, q));
            r.On("POST", "events/arena-refund-video-watch", (q, a) => ArenaRefund(q));
            r.On("POST", "events/unlock-level-replay", (q, a) =>
                OwnLevelPlay(q, q.Query["level_play_id"], lp => { lp.ReplayUnlocked = true; return Res.Ok(Shape.LevelPlay(lp)); }));

            r.On("GET", "user-challenges", (q, a) => Challenges(st, q.User));
            r.On("GET", "settings", (q, a) => Res.Ok(new { settings = st.Settings.Select(kv => new { key = kv.Key, value = kv.Value }).ToArray() }));
            r.On("GET", "notifications", (q, a) => Notifications(q));
            r.On("PUT", "notifications/{id}", (q, a) =>
            {
                var n = q.User.Notifications.FirstOrDefault(x => x.Id.ToString() == a[0]);
                if (n == null) return Res.NotFound("Notification");
                n.Read = q.Body.At("notification").Flag("read");
                return Res.Ok(Shape.Notification(n));
            });
            r.On("POST", "analytic/events", (q, a) =>
            {
                int count = q.Body.At("events") is JsonArray events ? events.Count : 0;
                q.User.AnalyticEvents += count;
                return Res.Ok(new { received = count });
            });
        }

        static Res Invalid(string message, string field, string detail = "") => Res.Error(422, message, field, detail);

        static bool ValidName(string name) => name != null && name.Length >= 3 && name.Length <= 16 && name.All(char.IsLetterOrDigit);

        static Res NotSelf(Req q, string id) => id == q.User.Id.ToString() ? null : Res.Error(403, "Not allowed", "id", "A player can only reach their own record.");

        static Res Registration(Store st, Req q)
        {
            var reg = q.Body.At("registration");
            string name = reg.At("user").Str("name")?.Trim();
            if (!ValidName(name)) return Invalid("Name must be 3 to 16 letters or digits", "name");
            var u = st.NewUser(name);
            u.LastIp = q.Ip;
            Fill(u, reg.At("user"));
            var d = UpdateDevice(st.NewDevice(u), reg.At("device"));
            return Res.Ok(new { user = Shape.User(u), device = Shape.Device(d) });
        }

        /// <summary>Copies the profile fields the body carries; empty values leave the stored ones as they are.</summary>
        static void Fill(User u, JsonNode b)
        {
            string V(string key, string old) { var v = b.Str(key); return string.IsNullOrEmpty(v) ? old : v; }
            u.AppleId = V("apple_id", u.AppleId); u.GoogleId = V("google_id", u.GoogleId);
            u.CountryCode = V("country_code", u.CountryCode); u.CountryName = V("country_name", u.CountryName);
            u.FirstName = V("first_name", u.FirstName); u.LastName = V("last_name", u.LastName);
            u.Email = V("email", u.Email); u.TimeZone = V("time_zone", u.TimeZone);
        }

        static Res PutUser(Store st, Req q)
        {
            var u = q.User;
            var b = q.Body.At("user");
            if (b == null) return Invalid("User data missing", "user");
            string fb = b.Str("fb_id") ?? "";
            if (fb != "" && fb != u.FbId)
            {
                var other = st.Users.FirstOrDefault(x => x != u && x.FbId == fb);
                if (other != null)
                    return Res.Error(400, "This Facebook account is linked to another player", "fb_id", "Restore that player or move the account here.", new { user = Shape.User(other) });
                u.FbId = fb;
            }
            string name = b.Str("name");
            if (!string.IsNullOrEmpty(name) && name != u.Name)
            {
                if (!ValidName(name)) return Invalid("Name must be 3 to 16 letters or digits", "name");
                u.Name = name;
            }
            Fill(u, b);
            return Res.Ok(Shape.User(u));
        }

        static Res Touch(Req q)
        {
            q.User.TouchedAt = DateTime.UtcNow;
            q.User.LastIp = q.Ip;
            return Res.Ok(Shape.User(q.User));
        }

        static Res Recover(Store st, Req q)
        {
            string fb = q.Query["fb_id"] ?? "";
            var owner = st.Users.FirstOrDefault(x => fb != "" && x.FbId == fb);
            if (owner == null) return Res.NotFound("Player with this Facebook account");
            st.Devices[q.Token].UserId = owner.Id;
            return Res.Ok(Shape.User(owner));
        }

        static Res TransferFacebook(Store st, Req q)
        {
            string fb = q.Query["fb_id"] ?? "";
            if (fb == "") return Invalid("Facebook id missing", "fb_id");
            foreach (var other in st.Users.Where(x => x.FbId == fb)) other.FbId = "";
            q.User.FbId = fb;
            return Res.Ok(Shape.User(q.User));
        }

        static Res Experience(Store st, Req q)
        {
            var u = q.User;
            foreach (var id in q.Query.GetValues("experience_ids[]") ?? new string[0])
            {
                var e = st.Experiences.FirstOrDefault(x => x.Id.ToString() == id);
                if (e == null || ((e.Type == "test_exp" || e.Type == "exp_test") && !u.OnceExperiences.Add(e.Id))) continue;
                u.XpPoints += e.Points;
            }
            int old = u.XpLevel, epic = int.Parse(st.Setting("client_epic_step"));
            u.XpLevel = Store.LevelFor(u.XpPoints);
            for (int l = old + 1; l <= u.XpLevel; l++)
                st.GrantBox(u, l == 2 ? "second_level_box" : l % epic == 0 ? "epic_level_box" : "normal_level_box");
            return Res.Ok(Shape.Experience(u));
        }

        static Device UpdateDevice(Device d, JsonNode b)
        {
            if (b == null) return d;
            string V(string key, string old) { var v = b.Str(key); return string.IsNullOrEmpty(v) ? old : v; }
            d.Name = V("name", d.Name); d.DeviceType = V("device_type", d.DeviceType); d.UniqueId = V("unique_identifier", d.UniqueId);
            d.OsVersion = V("os_version", d.OsVersion); d.PushToken = V("push_token", d.PushToken);
            if (b.Has("notifications_enabled")) d.Notifications = b.Flag("notifications_enabled");
            return d;
        }

        static Res OwnDevice(Store st, Req q, string id, Func<Device, Res> then)
        {
            var d = st.Devices.Values.FirstOrDefault(x => x.Id.ToString() == id && x.UserId == q.User.Id);
            return d == null ? Res.NotFound("Device") : then(d);
        }

        static Res Friends(Store st, User u) =>
            Res.Ok(new { friends = st.Users.Where(x => x != u && x.FbId != "" && u.FriendFbIds.Contains(x.FbId)).Select(Shape.User).ToArray() });

        static Res LevelPlays(User u) => Res.Ok(new { level_plays = u.LevelPlays.OrderBy(p => p.Sequence).Select(Shape.LevelPlay).ToArray() });

        static Res OwnLevelPlay(Req q, string id, Func<LevelPlay, Res> then)
        {
            var lp = q.User.LevelPlays.FirstOrDefault(p => p.Id.ToString() == id);
            return lp == null ? Res.NotFound("Level play") : then(lp);
        }

        /// <summary>A finished run: a faster time replaces the best one (and tells the players it passed), stars add up, the next level opens.</summary>
        static Res PutLevelPlay(Store st, Req q, LevelPlay lp)
        {
            var u = q.User;
            var b = q.Body.At("level_play");
            if (b == null) return Invalid("Level play data missing", "level_play");
            float time = b.Num("time");
            if (time > 0 && (lp.Time <= 0 || time < lp.Time))
            {
                foreach (var (other, play) in st.LevelRuns(lp.Level.Id, st.Users))
                    if (other != u && play.Time > time && (lp.Time <= 0 || play.Time <= lp.Time))
                        st.Notify(other, "level_rank_change", "You lost a place", string.Format("{0} beat your time on {1}.", u.Name, lp.Level.Name), u, lp.Level);
                lp.Time = time;
                lp.Replay = b.Str("replay") ?? "";
            }
            var stars = b.Arr("stars", n => n is JsonValue v && v.TryGetValue(out bool s) && s);
            for (int i = 0; i < lp.Stars.Length && i < stars.Length; i++) lp.Stars[i] |= stars[i];
            lp.PlayCount++;
            st.Unlock(u);
            return Res.Ok(Shape.LevelPlay(lp));
        }

        static List<(int rank, T item)> Pick<T>(Req q, List<T> ordered, Func<T, bool> mine)
        {
            var ranked = ordered.Select((x, i) => (rank: i + 1, item: x)).ToList();
            if (q.Query["from"] != null)
                return ranked.Where(t => t.rank >= q.QInt("from", 1) && t.rank <= q.QInt("to", 20)).ToList();
            int me = ordered.FindIndex(x => mine(x)), leaders = q.QInt("leader_count", 10), around = q.QInt("around_count", 10);
            return ranked.Where(t => t.rank <= leaders || (me >= 0 && Math.Abs(t.rank - 1 - me) <= around)).ToList();
        }

        static bool WithReplay(Req q, string scope) => q.Query["include_replay"] == "true" || q.Query["include_replay"] == scope;

        static Res LevelBoard(Store st, Req q, int levelId)
        {
            var result = new Dictionary<string, object>();
            foreach (var scope in Store.Scopes)
                result[scope] = new
                {
                    leaderboard = Pick(q, st.LevelRuns(levelId, st.Scope(q.User, scope)), x => x.user == q.User).Select(t => new
                    {
                        user = Shape.User(t.item.user), level = Shape.Level(t.item.play.Level), id = t.item.play.Id, time = t.item.play.Time,
                        replay = WithReplay(q, scope) ? t.item.play.Replay : "", rank = t.rank
                    }).ToArray()
                };
            return Res.Ok(result);
        }

        static Res WithArena(Store st, string id, Func<Arena, Res> then)
        {
            var arena = st.Arenas.FirstOrDefault(a => a.Id.ToString() == id);
            return arena == null ? Res.NotFound("Arena") : then(arena);
        }

        static Res ArenaPlay(Store st, User u, ArenaPlay p)
        {
            var (rank, points) = st.ArenaStanding(u, p.ArenaId);
            return Res.Ok(Shape.ArenaPlay(p, rank, points));
        }

        /// <summary>One arena run uses up a retry; a faster time becomes the best run.</summary>
        static Res PutArenaPlay(Store st, Req q, Arena arena)
        {
            if (arena.Settled || arena.End <= DateTime.UtcNow) return Res.Error(400, "This arena has ended", "arena_id");
            var u = q.User;
            var p = st.ArenaPlayOf(u, arena.Id);
            var b = q.Body.At("arena_play");
            float time = b.Num("time");
            if (time > 0 && (p.Time <= 0 || time < p.Time))
            {
                foreach (var (other, play) in st.ArenaRuns(arena.Id, st.Users))
                    if (other != u && play.Time > time && (p.Time <= 0 || play.Time <= p.Time))
                        st.Notify(other, "arena_rank_change", "You lost a place", string.Format("{0} passed you in the arena.", u.Name), u, arena.Level, arena);
                p.Time = time;
                p.Replay = b.Str("replay") ?? "";
                p.Splits = b.At("metadata").Arr("splits", n => n is JsonValue v && v.TryGetValue(out double d) ? (float)d : 0f);
            }
            p.Retries = Math.Max(0, p.Retries - 1);
            return ArenaPlay(st, u, p);
        }

        static Res ArenaBoard(Store st, Req q, Arena arena)
        {
            var (rank, _) = st.ArenaStanding(q.User, arena.Id);
            var result = new Dictionary<string, object>
            {
                ["meta"] = new { box = Shape.Box(st.Box(Store.TierBox(rank, st.ArenaRuns(arena.Id, st.Users).Count))) }
            };
            foreach (var scope in Store.Scopes)
                result[scope] = new
                {
                    leaderboard = Pick(q, st.ArenaRuns(arena.Id, st.Scope(q.User, scope)), x => x.user == q.User).Select(t => new
                    {
                        user = Shape.User(t.item.user), id = t.item.play.Id, time = t.item.play.Time, replay = WithReplay(q, scope) ? t.item.play.Replay : "",
                        metadata = new { splits = t.item.play.Splits }, rank = t.rank, points = st.ArenaStanding(t.item.user, arena.Id).points
                    }).ToArray()
                };
            return Res.Ok(result);
        }

        /// <summary>Player totals: level points (10 a finished level, 5 a star), arena points, and both together.</summary>
        static Res TotalBoard(Store st, Req q, string type)
        {
            Func<User, (int arena, int level)> points = u => (st.ArenaPoints(u), st.LevelPoints(u));
            Func<(int arena, int level), int> key = type switch
            {
                "arena-total" => p => p.arena,
                "level-total" => p => p.level,
                "best-total" => p => p.arena + p.level,
                _ => null
            };
            if (key == null) return Res.NotFound("Leaderboard");
            var result = new Dictionary<string, object>();
            foreach (var scope in Store.Scopes)
            {
                var ordered = st.Scope(q.User, scope).Select(u => (user: u, p: points(u))).OrderByDescending(x => key(x.p)).ThenBy(x => x.user.Id).ToList();
                result[scope] = new
                {
                    leaderboard = Pick(q, ordered, x => x.user == q.User).Select(t =>
                    {
                        var row = Shape.User(t.item.user);
                        row["rank"] = t.rank;
                        row["arena_points"] = t.item.p.arena;
                        row["level_points"] = t.item.p.level;
                        row["best_points"] = t.item.p.arena + t.item.p.level;
                        return row;
                    }).ToArray()
                };
            }
            return Res.Ok(result);
        }

        static Res SelectSkin(Req q, string id)
        {
            var s = q.User.Skins.FirstOrDefault(x => x.Id.ToString() == id);
            if (s == null) return Res.NotFound("Skin");
            if (q.Body.At("user_skin").Flag("selected"))
            {
                if (s.Parts < s.Skin.Parts) return Res.Error(400, "This skin is still locked", "selected");
                foreach (var other in q.User.Skins) other.Selected = false;
                s.Selected = true;
            }
            else s.Selected = false;
            return Res.Ok(Shape.UserSkin(s));
        }

        static int SkinRefund(Store st, SkinDef skin, int surplus)
        {
            var product = st.Products.First(p => p.Buyable == "skin" && p.SkinId == skin.Id);
            return (int)Math.Ceiling(product.Price / float.Parse(st.Setting("duplicate_skin_divider"), CultureInfo.InvariantCulture)) * surplus;
        }

        /// <summary>Draws one loot a box slot by weight (seeded by the box id, so a box always holds the same loot) and pays it out.</summary>
        static Res OpenBox(Store st, Req q, string id)
        {
            var u = q.User;
            var box = u.Boxes.FirstOrDefault(b => b.Id.ToString() == id);
            if (box == null) return Res.NotFound("Box");
            if (box.OpenedAt != null) return Res.Error(400, "This box is already open", "id");
            var rnd = new Random(box.Id);
            var currencies = new List<Currency>();
            var skins = new List<UserSkin>();
            var loots = new List<object>();
            foreach (var item in box.Box.Items)
            {
                int pick = rnd.Next(item.Loots.Sum(l => l.Weight));
                var loot = item.Loots.First(l => (pick -= l.Weight) < 0);
                var roll = new Roll { Id = st.NewId(), UserBoxId = box.Id, BoxItemId = item.Id, Loot = loot, BoxType = box.Box.Type };
                u.Rolls.Add(roll);
                if (loot.SkinId > 0)
                {
                    var us = u.Skins.First(s => s.Skin.Id == loot.SkinId);
                    int surplus = Math.Max(0, us.Parts + loot.Quantity - us.Skin.Parts);
                    us.Parts = Math.Min(us.Skin.Parts, us.Parts + loot.Quantity);
                    skins.Add(us);
                    if (surplus > 0)
                    {
                        u.Wallet("soft").Amount += SkinRefund(st, us.Skin, surplus);
                        currencies.Add(u.Wallet("soft"));
                    }
                }
                else
                {
                    u.Wallet(loot.Currency).Amount += loot.Quantity;
                    currencies.Add(u.Wallet(loot.Currency));
                }
                loots.Add(Shape.Roll(roll, st));
            }
            box.OpenedAt = DateTime.UtcNow;
            return Res.Ok(new { user_box = Shape.UserBox(box), rewards = Shape.Rewards(currencies.Distinct(), skins.Distinct(), null, loots) });
        }

        /// <summary>Buys a product with the player's game currency (refused when short), or records a store purchase for in-app products.</summary>
        static Res Purchase(Store st, Req q)
        {
            var u = q.User;
            var p = st.Products.FirstOrDefault(x => x.Id == q.QInt("product_id"));
            if (p == null) return Res.NotFound("Product");
            int qty = Math.Max(1, q.QInt("quantity", 1));
            if (p.InApp) return StorePurchase(st, q, p, qty);

            ArenaPlay arenaPlay = null;
            LevelPlay levelPlay = null;
            UserSkin skin = null;
            int price = p.Price * qty;
            switch (p.Buyable)
            {
                case "skin":
                    skin = u.Skins.First(s => s.Skin.Id == p.SkinId);
                    price = (skin.Skin.Parts - skin.Parts) * p.Price;
                    if (price == 0) return Res.Error(400, "You already own this skin", "product_id");
                    break;
                case "arena_retries":
                    var arena = st.Arenas.FirstOrDefault(a => a.Id == q.QInt("arena_id"));
                    if (arena == null || arena != st.CurrentArena) return Res.Error(400, "This arena is not running", "arena_id");
                    arenaPlay = st.ArenaPlayOf(u, arena.Id);
                    if (p.Currency == "soft")
                        price = (int)Math.Ceiling(Math.Pow(int.Parse(st.Setting("client_arena_price_step")), arenaPlay.PlayCount + 1) * p.Price) * qty;
                    break;
                case "level_skip":
                    levelPlay = u.LevelPlays.FirstOrDefault(lp => lp.Id == q.QInt("level_play_id"));
                    if (levelPlay == null) return Res.NotFound("Level play");
                    break;
            }
            var wallet = u.Wallet(p.Currency);
            if (wallet.Amount < price)
                return Res.Error(400, "Not enough " + p.Currency, "price", string.Format("The price is {0}, the balance {1}.", price, wallet.Amount));
            wallet.Amount -= price;

            switch (p.Buyable)
            {
                case "skin":
                    skin.Parts = skin.Skin.Parts;
                    return Res.Ok(Shape.UserSkin(skin));
                case "arena_retries":
                    arenaPlay.Retries += p.Quantity * qty;
                    arenaPlay.PlayCount++;
                    arenaPlay.LastPaid = price;
                    arenaPlay.LastPaidCurrency = p.Currency;
                    arenaPlay.Refunded = false;
                    return ArenaPlay(st, u, arenaPlay);
                case "level_skip":
                    levelPlay.Skipped = true;
                    st.Unlock(u);
                    var next = u.LevelPlays.FirstOrDefault(lp => lp.Sequence == levelPlay.Sequence + 1) ?? levelPlay;
                    return Res.Ok(Shape.LevelPlay(next));
                default:
                    u.Wallet(p.CurrencyType).Amount += p.Quantity * qty;
                    return Res.Ok(new { currencies = Shape.Currencies(new[] { wallet, u.Wallet(p.CurrencyType) }.Distinct()) });
            }
        }

        /// <summary>A store purchase counts once per store transaction, and only when the store reported it as purchased.</summary>
        static Res StorePurchase(Store st, Req q, ProductDef p, int qty)
        {
            var b = q.Body.At("purchase");
            if (b == null) return Invalid("Store purchase data missing", "purchase");
            string tx = b.Str("store_transaction_id") ?? "";
            if (b.Str("status") != "PURCHASED" || tx == "" || b.Str("store_product_id") != p.StoreId)
                return Res.Error(400, "The store purchase is not valid", "purchase", "Expected a purchased transaction of " + p.StoreId + ".");
            var order = q.User.Orders.FirstOrDefault(o => o.TransactionId == tx);
            if (order == null)
            {
                order = new Order
                {
                    Id = st.NewId(), Receipt = b.Str("transaction_receipt") ?? "", DateUtc = b.Str("transaction_date_utc") ?? "",
                    DateLocal = b.Str("transaction_date_local") ?? "", TransactionId = tx, ProductId = p.StoreId, Status = "completed",
                    Mode = b.Str("mode") ?? "", LocalCurrency = b.Str("local_currency") ?? "", LocalAmount = b.Num("local_currency_amount")
                };
                q.User.Orders.Add(order);
                q.User.Wallet(p.CurrencyType).Amount += p.Quantity * qty;
            }
            return Res.Ok(new { meta = new { order = Shape.Order(order) } });
        }

        static int UnlockedSkins(User u) => u.Skins.Count(s => s.Parts == s.Skin.Parts);

        /// <summary>Pays the coins of a finished level; after a watched video they are multiplied by the reward quantity plus the unlocked skins.</summary>
        static Res LevelFinish(Store st, Req q, bool video) => OwnLevelPlay(q, q.Query["level_play_id"], lp =>
        {
            int coins = q.QInt("coins", -1);
            if (coins < 0) return Invalid("Coins missing", "coins");
            var wallet = q.User.Wallet("soft");
            wallet.Amount += video ? coins * (st.Reward("level_finish_video_watch").Quantity + UnlockedSkins(q.User)) : coins;
            return Res.Ok(new { rewards = Shape.Rewards(new[] { wallet }) });
        });

        static Res DailyVideo(Store st, Req q)
        {
            var roll = q.User.Rolls.FirstOrDefault(r => r.Id == q.QInt("loot_id") && r.BoxType == "daily");
            if (roll == null) return Res.NotFound("Daily loot");
            if (roll.VideoRewarded) return Res.Error(400, "This daily reward was already doubled", "loot_id");
            roll.VideoRewarded = true;
            var wallet = q.User.Wallet(roll.Loot.Currency);
            wallet.Amount += roll.Loot.Quantity * st.Reward("daily_reward_video_watch").Quantity;
            return Res.Ok(new { rewards = Shape.Rewards(new[] { wallet }) });
        }

        static Res FirstTimeReward(Store st, Req q)
        {
            var reward = st.Rewards.FirstOrDefault(r => r.Id == q.QInt("reward_id") && r.Type == "first_time_reward");
            if (reward == null) return Res.NotFound("Reward");
            if (q.User.FirstTimeRewardTaken) return Res.Error(400, "The first-time reward was already given", "reward_id");
            q.User.FirstTimeRewardTaken = true;
            var box = st.GrantBox(q.User, reward.BoxType);
            return Res.Ok(new { rewards = Shape.Rewards(boxes: new[] { box }) });
        }

        /// <summary>Gives back what the player last paid to enter the arena, once, for the first two entries.</summary>
        static Res ArenaRefund(Req q)
        {
            var p = q.User.ArenaPlays.FirstOrDefault(x => x.Id == q.QInt("arena_play_id"));
            if (p == null) return Res.NotFound("Arena play");
            string currency = q.Query["currency_type"] ?? "";
            if (p.PlayCount >= 2 || p.Refunded || p.LastPaid == 0 || p.LastPaidCurrency != currency)
                return Res.Error(400, "Nothing to refund", "arena_play_id");
            p.Refunded = true;
            var wallet = q.User.Wallet(currency);
            wallet.Amount += p.LastPaid;
            return Res.Ok(new { rewards = Shape.Rewards(new[] { wallet }) });
        }

        /// <summary>Two daily challenges a player, new each UTC day, on levels they have opened or that the game keeps open (the
        /// first after the tutorial); never on the tutorial, whose win ends as the first tutorial.</summary>
        static Res Challenges(Store st, User u)
        {
            int day = (int)(DateTime.UtcNow.Date - DateTime.UnixEpoch).TotalDays;
            var pool = u.LevelPlays.Where(p => p.Unlocked || p.Level == st.Levels[1]).Select(p => p.Level).Where(l => l != st.Levels[0]).ToList();
            if (u.ChallengeDay != day && pool.Count > 0)
            {
                u.ChallengeDay = day;
                u.ChallengeLevels = new List<Level> { pool[(day + u.Id) % pool.Count], pool[(day + u.Id + 1) % pool.Count] };
            }
            var types = new[] { "all_coins", "super_par_time" };
            return Res.Ok(new
            {
                user_challenges = u.ChallengeLevels.Select((level, k) => new
                {
                    id = (day * 10000 + u.Id) * 2 + k, status = "active", challenge = new { id = k + 1, type = types[k] },
                    level = Shape.Level(level)
                }).ToArray()
            });
        }

        static Res Notifications(Req q)
        {
            int size = Math.Max(1, q.QInt("page_size", 20)), page = Math.Max(1, q.QInt("page", 1));
            var all = q.User.Notifications.OrderByDescending(n => n.Id).ToList();
            return Res.Ok(new
            {
                meta = new { total_pages = (all.Count + size - 1) / size, total_entries = all.Count, page_size = size, page_number = page },
                notifications = all.Skip((page - 1) * size).Take(size).Select(Shape.Notification).ToArray()
            });
        }
    }
}
