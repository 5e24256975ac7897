// Stand-in for the game server's database: seed catalogue, players and their progress, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    sealed class Level { public int Id, Coins, ParTime, AllCoinsParTime; public string Name, Type = "normal"; }
    sealed class SkinDef { public int Id, Parts, GroupSeq, Seq; public string Name, Group, GroupType; }
    /// <summary>One possible outcome of a box slot: a currency amount or skin parts.</summary>
    sealed class LootDef { public int Id, Weight, SkinId, Quantity; public string Currency = ""; }
    sealed class BoxItemDef { public int Id; public string Type; public LootDef[] Loots; }
    sealed class BoxDef { public int Id; public string Type; public BoxItemDef[] Items; }
    sealed class ProductDef
    {
        public int Id, SkinId, Price, Quantity;
        public string Buyable, Currency, CurrencyType = "", StoreId = "", Title = "", Description = "";
        public bool InApp => StoreId != "";
    }
    sealed class RewardDef { public int Id, Quantity; public string Type, Currency = "", BoxType = "", SkinId = ""; }
    sealed class ExperienceDef { public int Id, Points; public string Type; }
    sealed class Arena { public int Id, Sequence; public Level Level; public DateTime Start, End; public bool Settled; }

    sealed class Device
    {
        public int Id, UserId;
        public string Name = "", DeviceType = "", UniqueId = "", OsVersion = "", PushToken = "", Token;
        public bool Notifications;
    }

    sealed class Currency { public int Id, Amount; public string Type; }
    sealed class UserSkin { public int Id, Parts; public SkinDef Skin; public bool Selected; }
    sealed class UserBox { public int Id; public BoxDef Box; public DateTime? OpenedAt; }
    sealed class Roll { public int Id, UserBoxId, BoxItemId; public LootDef Loot; public string BoxType; public bool VideoRewarded; }
    sealed class LevelPlay
    {
        public int Id, Sequence, PlayCount;
        public Level Level;
        public bool Unlocked, ReplayUnlocked, Skipped;
        public string Replay = "";
        public float Time;
        public bool[] Stars = new bool[3];
    }
    sealed class ArenaPlay
    {
        public int Id, ArenaId, Retries, PlayCount, LastPaid;
        public float Time;
        public string Replay = "", LastPaidCurrency = "";
        public float[] Splits = new float[0];
        public bool Refunded;
    }
    sealed class Notification
    {
        public int Id;
        public string Type, Title, Message, Text = "", Name = "", LevelName = "";
        public bool Read;
        public User From;
        public Level Level;
        public Arena Arena;
    }
    sealed class Order
    {
        public int Id;
        public string Receipt, DateUtc, DateLocal, TransactionId, ProductId, Status, Mode, LocalCurrency;
        public float LocalAmount, EurAmount;
    }

    sealed class User
    {
        public int Id, XpPoints, XpLevel = 1, DailySlot = -1, AnalyticEvents, ChallengeDay = -1;
        public string Name, FbId = "", AppleId = "", GoogleId = "", CountryCode = "US", CountryName = "United States",
            LastIp = "", FirstName = "", LastName = "", Email = "", TimeZone = "";
        public DateTime TouchedAt;
        public bool FirstTimeRewardTaken;
        public List<Currency> Currencies = new();
        public List<UserSkin> Skins = new();
        public List<UserBox> Boxes = new();
        public List<Roll> Rolls = new();
        public List<LevelPlay> LevelPlays = new();
        public List<ArenaPlay> ArenaPlays = new();
        public List<Notification> Notifications = new();
        public List<Order> Orders = new();
        public List<Level> ChallengeLevels = new();
        public HashSet<string> FriendFbIds = new();
        public HashSet<int> OnceExperiences = new();

        public Currency Wallet(string type) => Currencies.First(c => c.Type == type);
        public LevelPlay Play(int levelId) => LevelPlays.FirstOrDefault(p => p.Level.Id == levelId && p.Time > 0);
    }

    sealed partial class Store
    {
        int nextId = 1;
        public int NewId() => nextId++;

        public readonly List<Level> Levels = new();
        public readonly List<SkinDef> Skins = new();
        public readonly List<BoxDef> Boxes = new();
        public readonly List<ProductDef> Products = new();
        public readonly List<RewardDef> Rewards = new();
        public readonly List<ExperienceDef> Experiences = new();
        public readonly List<KeyValuePair<string, string>> Settings = new();
        public readonly List<Arena> Arenas = new();
        public readonly List<User> Users = new();
        public readonly Dictionary<string, Device> Devices = new();
        /// <summary>Levels the arenas take in turn.</summary>
        readonly string[] arenaLevels = { "3_caves", "4_cliffs", "5_river", "6_canyon" };
        static readonly TimeSpan ArenaLength = TimeSpan.FromDays(7);
        public static readonly string[] Wallets = { "soft", "hard", "arena_ticket" };
        static readonly int[] StartBalances = { 500, 50, 2 };

        public Store()
        {
            int l = 1;
            foreach (var (name, coins, par, all) in new[] { ("0_tutorial", 3, 20, 25), ("1_meadow", 5, 25, 32), ("2_forest", 6, 30, 38),
                ("3_caves", 8, 35, 44), ("4_cliffs", 8, 40, 50), ("5_river", 10, 45, 56), ("6_canyon", 10, 50, 62), ("7_summit", 12, 60, 75) })
                Levels.Add(new Level { Id = l++, Name = name, Coins = coins, ParTime = par, AllCoinsParTime = all });

            int s = 1;
            foreach (var name in new[] { "Kill Bill", "Blood Baron", "Green Menace", "Blue Thunder" })
                Skins.Add(new SkinDef { Id = s, Name = name, Parts = 4, Group = "Starters", GroupType = "normal", GroupSeq = 1, Seq = s++ });
            foreach (var name in new[] { "Erik", "Godfather", "Squatronic", "Big Squatronic" })
                Skins.Add(new SkinDef { Id = s, Name = name, Parts = 10, Group = "Legends", GroupType = "epic", GroupSeq = 2, Seq = s++ - 4 });

            int lootId = 1, itemId = 1, boxId = 1;
            LootDef C(string cur, int qty, int w) => new LootDef { Id = lootId++, Currency = cur, Quantity = qty, Weight = w };
            LootDef S(int skin, int qty, int w) => new LootDef { Id = lootId++, SkinId = skin, Quantity = qty, Weight = w };
            BoxItemDef I(params LootDef[] loots) => new BoxItemDef { Id = itemId++, Type = loots[0].SkinId > 0 ? "skin" : "currency", Loots = loots };
            void B(string type, params BoxItemDef[] items) => Boxes.Add(new BoxDef { Id = boxId++, Type = type, Items = items });
            B("daily", I(C("soft", 100, 50), C("soft", 150, 30), C("soft", 250, 20)));
            B("second_level_box", I(C("soft", 200, 100)), I(C("hard", 10, 100)));
            B("normal_level_box", I(C("soft", 100, 60), C("soft", 200, 40)), I(S(5, 1, 50), S(6, 1, 50)));
            B("epic_level_box", I(C("hard", 20, 70), C("hard", 50, 30)), I(S(5, 2, 50), S(6, 2, 50)), I(C("arena_ticket", 1, 100)));
            B("first_time_yellow", I(S(1, 4, 100)));
            B("first_time_red", I(S(2, 4, 100)));
            B("first_time_green", I(S(3, 4, 100)));
            B("first_time_blue", I(S(4, 4, 100)));
            B("arena_tier_1", I(C("hard", 50, 100)), I(C("arena_ticket", 3, 100)), I(S(5, 2, 50), S(6, 2, 50)));
            B("arena_tier_2", I(C("hard", 30, 100)), I(C("arena_ticket", 2, 100)));
            B("arena_tier_3", I(C("hard", 20, 100)), I(C("arena_ticket", 1, 100)));
            B("arena_tier_4", I(C("soft", 300, 100)), I(C("arena_ticket", 1, 100)));
            B("arena_tier_5", I(C("soft", 150, 100)));

            int p = 1;
            void P(string buyable, string cur, int price, int qty = 1, int skin = 0, string gives = "", string store = "", string title = "") =>
                Products.Add(new ProductDef { Id = p++, Buyable = buyable, Currency = cur, Price = price, Quantity = qty, SkinId = skin, CurrencyType = gives, StoreId = store, Title = title, Description = title });
            for (int k = 1; k <= 4; k++) { P("skin", "soft", 50, skin: k); P("skin", "hard", 5, skin: k); }
            for (int k = 5; k <= 8; k++) { P("skin", "hard", 10, skin: k); P("skin", "arena_ticket", 1, skin: k); }
            P("arena_ticket_pack", "hard", 20, 1, gives: "arena_ticket");
            P("arena_ticket_pack", "hard", 80, 5, gives: "arena_ticket");
            P("arena_retries", "soft", 100, 3);
            P("arena_retries", "arena_ticket", 1, 3);
            P("level_skip", "hard", 10);
            P("currency_pack", "hard", 10, 500, gives: "soft");
            P("currency_pack", "", 0, 100, gives: "hard", store: "helium_100", title: "100 Helium");
            P("currency_pack", "", 0, 550, gives: "hard", store: "helium_550", title: "550 Helium");

            int r = 1;
            void R(string type, string cur = "", int qty = 0, string box = "", string skin = "") =>
                Rewards.Add(new RewardDef { Id = r++, Type = type, Currency = cur, Quantity = qty, BoxType = box, SkinId = skin });
            R("level_finish", "soft", 1);
            R("level_finish_video_watch", "soft", 2);
            R("daily_reward_video_watch", "soft", 2);
            R("first_time_reward", box: "first_time_yellow", skin: "1");
            R("first_time_reward", box: "first_time_red", skin: "2");
            R("first_time_reward", box: "first_time_green", skin: "3");
            R("first_time_reward", box: "first_time_blue", skin: "4");
            R("arena_refund_video_watch", "arena_ticket", 1);

            int e = 1;
            foreach (var (type, points) in new[] { ("test_exp", 10), ("coin_quest", 20), ("respawn_quest", 20), ("time_quest", 30), ("all_quest", 50),
                ("level_finish", 25), ("arena_finish", 40), ("death", 1), ("rabbit_rush_finish", 30), ("boost_1", 50), ("exp_test", 5) })
                Experiences.Add(new ExperienceDef { Id = e++, Type = type, Points = points });

            Settings.Add(new("level_set", "[" + string.Join(",", Levels.Select(x => x.Id)) + "]"));
            Settings.Add(new("daily_challenge_par_time_multiplier", "0.8"));
            Settings.Add(new("duplicate_skin_divider", "5"));
            Settings.Add(new("client_daily_reward_hours", "[0,6,12,18]"));
            Settings.Add(new("client_epic_step", "6"));
            Settings.Add(new("client_arena_price_step", "2"));

            var start = DateTime.UtcNow.Date.AddDays(-1);
            Arenas.Add(new Arena { Id = 1, Sequence = 1, Level = LevelByName(arenaLevels[0]), Start = start, End = start + ArenaLength });
            nextId = 100;
        }

        public string Setting(string key) => Settings.FirstOrDefault(kv => kv.Key == key).Value ?? "";
        public int[] IntList(string key) => Setting(key).Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries).Select(v => int.Parse(v.Trim())).ToArray();
        public Level LevelByName(string name) => Levels.First(x => x.Name == name);
        public BoxDef Box(string type) => Boxes.First(b => b.Type == type);
        public SkinDef Skin(int id) => Skins.FirstOrDefault(x => x.Id == id);
        public RewardDef Reward(string type) => Rewards.First(x => x.Type == type);
        public Arena CurrentArena => Arenas.FirstOrDefault(a => a.Start <= DateTime.UtcNow && DateTime.UtcNow < a.End);

        public User UserByToken(string token) =>
            token != null && Devices.TryGetValue(token, out var d) ? Users.FirstOrDefault(u => u.Id == d.UserId) : null;

        public User NewUser(string name)
        {
            var u = new User { Id = Users.Count + 1, Name = name, TouchedAt = DateTime.UtcNow };
            for (int i = 0; i < Wallets.Length; i++) u.Currencies.Add(new Currency { Id = NewId(), Type = Wallets[i], Amount = StartBalances[i] });
            foreach (var s in Skins) u.Skins.Add(new UserSkin { Id = NewId(), Skin = s });
            Users.Add(u);
            SyncLevelPlays(u);
            GrantDaily(u);
            return u;
        }

        public Device NewDevice(User u) { var d = new Device { Id = NewId(), UserId = u.Id, Token = Guid.NewGuid().ToString("N") }; Devices[d.Token] = d; return d; }

        /// <summary>Makes the player's level plays follow the level_set setting, keeping the progress on levels that stay.</summary>
        public void SyncLevelPlays(User u)
        {
            var plays = new List<LevelPlay>();
            int seq = 1;
            foreach (int id in IntList("level_set"))
            {
                var level = Levels.FirstOrDefault(x => x.Id == id);
                if (level == null) continue;
                var lp = u.LevelPlays.FirstOrDefault(x => x.Level.Id == id) ?? new LevelPlay { Id = NewId(), Level = level };
                lp.Sequence = seq++;
                plays.Add(lp);
            }
            u.LevelPlays = plays;
            Unlock(u);
        }

        /// <summary>The first level is open; every further one opens once the one before is won (a cutscene is won untimed) or skipped.</summary>
        public void Unlock(User u)
        {
            for (int i = 0; i < u.LevelPlays.Count; i++)
                u.LevelPlays[i].Unlocked |= i == 0 || u.LevelPlays[i - 1].PlayCount > 0 || u.LevelPlays[i - 1].Skipped;
        }

        public UserBox GrantBox(User u, string type)
        {
            var b = new UserBox { Id = NewId(), Box = Box(type) };
            u.Boxes.Add(b);
            return b;
        }

        /// <summary>One daily box per slot of client_daily_reward_hours (UTC), while none is left unopened.</summary>
        public void GrantDaily(User u)
        {
            var now = DateTime.UtcNow;
            int hour = IntList("client_daily_reward_hours").Where(h => h <= now.Hour).DefaultIfEmpty(0).Max();
            int slot = (int)(now.Date - DateTime.UnixEpoch).TotalDays * 24 + hour;
            if (slot == u.DailySlot || u.Boxes.Any(b => b.Box.Type == "daily" && b.OpenedAt == null)) return;
            u.DailySlot = slot;
            GrantBox(u, "daily");
            Notify(u, "daily_reward", "Daily reward", "Your daily reward is ready.");
        }

        public Notification Notify(User u, string type, string title, string message, User from = null, Level level = null, Arena arena = null)
        {
            var n = new Notification { Id = NewId(), Type = type, Title = title, Message = message, Text = message, From = from, Level = level, Arena = arena,
                Name = from?.Name ?? "", LevelName = level?.Name ?? "" };
            u.Notifications.Add(n);
            return n;
        }

        public bool Friends(User a, User b) =>
            a == b || (b.FbId != "" && a.FriendFbIds.Contains(b.FbId)) || (a.FbId != "" && b.FriendFbIds.Contains(a.FbId));

        public IEnumerable<User> Scope(User viewer, string scope) =>
            scope == "country" ? Users.Where(u => u.CountryCode == viewer.CountryCode)
            : scope == "friends" ? Users.Where(u => Friends(viewer, u)) : Users;

        public static readonly string[] Scopes = { "global", "country", "friends" };

        /// <summary>Finished runs of a level, fastest first.</summary>
        public List<(User user, LevelPlay play)> LevelRuns(int levelId, IEnumerable<User> among) =>
            among.Select(u => (u, u.Play(levelId))).Where(x => x.Item2 != null).OrderBy(x => x.Item2.Time).ThenBy(x => x.Item2.Id).ToList();

        /// <summary>Timed runs of an arena, fastest first.</summary>
        public List<(User user, ArenaPlay play)> ArenaRuns(int arenaId, IEnumerable<User> among) =>
            among.Select(u => (u, u.ArenaPlays.FirstOrDefault(p => p.ArenaId == arenaId && p.Time > 0))).Where(x => x.Item2 != null)
                .OrderBy(x => x.Item2.Time).ThenBy(x => x.Item2.Id).ToList();

        public ArenaPlay ArenaPlayOf(User u, int arenaId)
        {
            var p = u.ArenaPlays.FirstOrDefault(x => x.ArenaId == arenaId);
            if (p == null) u.ArenaPlays.Add(p = new ArenaPlay { Id = NewId(), ArenaId = arenaId });
            return p;
        }

        /// <summary>Global rank of a timed arena run and its points: 1000 for the first, less the lower the rank.</summary>
        public (int rank, int points) ArenaStanding(User u, int arenaId)
        {
            var runs = ArenaRuns(arenaId, Users);
            int i = runs.FindIndex(x => x.user == u);
            return i < 0 ? (0, 0) : (i + 1, (int)Math.Round(1000.0 * (runs.Count - i) / runs.Count));
        }

        public static string TierBox(int rank, int total)
        {
            double ahead = total == 0 || rank == 0 ? 1 : (double)(rank - 1) / total;
            return "arena_tier_" + (ahead < 0.1 ? 1 : ahead < 0.25 ? 2 : ahead < 0.5 ? 3 : ahead < 0.75 ? 4 : 5);
        }

        public int LevelPoints(User u) => u.LevelPlays.Where(p => p.Time > 0).Sum(p => 10 + 5 * p.Stars.Count(s => s));
        public int ArenaPoints(User u) => Arenas.Sum(a => ArenaStanding(u, a.Id).points);

        /// <summary>Ends arenas whose time is over: tier boxes by final rank, then the next arena starts.</summary>
        public void Tick()
        {
            foreach (var a in Arenas.Where(a => !a.Settled && a.End <= DateTime.UtcNow).ToList())
            {
                a.Settled = true;
                var runs = ArenaRuns(a.Id, Users);
                for (int i = 0; i < runs.Count; i++)
                {
                    string tier = TierBox(i + 1, runs.Count);
                    GrantBox(runs[i].user, tier);
                    Notify(runs[i].user, "arena_end", "Arena ended", string.Format("You finished the arena in place {0}.", i + 1), level: a.Level, arena: a);
                }
                if (Arenas.Max(x => x.Id) == a.Id)
                {
                    var next = new Arena { Id = a.Id + 1, Sequence = a.Sequence + 1, Level = LevelByName(arenaLevels[a.Sequence % arenaLevels.Length]),
                        Start = a.End, End = a.End + ArenaLength };
                    if (next.End <= DateTime.UtcNow) { next.Start = DateTime.UtcNow; next.End = next.Start + ArenaLength; }
                    Arenas.Add(next);
                    foreach (var u in Users) Notify(u, "arena_start", "New arena", "A new arena has started.", level: next.Level, arena: next);
                }
            }
        }

        public void EndCurrentArena()
        {
            var a = CurrentArena;
            if (a != null) a.End = DateTime.UtcNow;
            Tick();
        }

        /// <summary>XP tiers: level L spans 100*(L-1)*L/2 up to the next level's start minus one.</summary>
        public static int TierLow(int level) => 100 * (level - 1) * level / 2;
        public static int LevelFor(int points) { int l = 1; while (TierLow(l + 1) <= points) l++; return l; }
    }
}
