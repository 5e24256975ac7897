// Stand-in for the legacy leaderboard host (RabbitNetwork.hostName + "/api/..."): its players, runs and rankings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    sealed class LegacyUser
    {
        public int Id, Coins, Diamonds, SkinId;
        public string Name, Token, Country = "US", FacebookId = "", AppleId = "", DeviceToken = "", SkinName = "";
        public bool Notifications = true;
        public DateTime NameChangedAt = DateTime.MinValue;
        public List<LegacyLevel> Levels = new();
        public List<int> Skins = new();
        public HashSet<string> Friends = new();
        public JsonNode Info, LevelInfo, UserData;
    }

    sealed class LegacyLevel
    {
        public int Id, WinCondition;
        public string Name, Actions = "", Check = "";
        public float WinTime;
        public bool Star1, Star2, Star3;
    }

    sealed partial class Store
    {
        public readonly List<LegacyUser> LegacyUsers = new();
    }

    static class LegacyRoutes
    {
        public static void Register(Router r, Store st)
        {
            var users = st.LegacyUsers;
            LegacyUser ByToken(string t) => users.FirstOrDefault(u => u.Token == t);
            LegacyUser ById(string id) => users.FirstOrDefault(u => u.Id.ToString() == id);
            Res Known(LegacyUser u, Func<LegacyUser, Res> then) => u == null ? new Res(404, new { error = "No user found" }) : then(u);
            void Put(string pattern, Func<LegacyUser, Req, Res> then) => r.On("PUT", pattern, (q, a) => Known(ByToken(a[0]), u => then(u, q)));
            IEnumerable<LegacyUser> Friends(LegacyUser u) => users.Where(x => x == u || (x.FacebookId != "" && u.Friends.Contains(x.FacebookId)));
            IEnumerable<LegacyUser> Region(string cc) => users.Where(x => x.Country == cc);

            r.On("GET", "test", (q, a) => Res.Ok(new { success = true }));
            r.On("PUT", "user/create/user", (q, a) =>
            {
                string name = q.Body.Str("name")?.Trim() ?? "";
                if (name == "") return Message("The name can't be empty");
                if (users.Any(u => u.Name == name)) return Message("That name is taken");
                var u = new LegacyUser { Id = users.Count + 1, Name = name, Token = Guid.NewGuid().ToString("N") };
                if (!string.IsNullOrEmpty(q.Body.Str("country"))) u.Country = q.Body.Str("country");
                users.Add(u);
                return Res.Ok(UserJ(u));
            });
            r.On("GET", "user/facebook/{fb}", (q, a) =>
            {
                var u = users.FirstOrDefault(x => x.FacebookId != "" && x.FacebookId == a[0]);
                return Res.Ok(u == null ? new Dictionary<string, object> { ["error"] = "User does not exist" } : UserJ(u));
            });
            r.On("GET", "user/name/{t}/canchange", (q, a) => Known(ByToken(a[0]), u =>
            {
                int wait = (int)Math.Max(0, (u.NameChangedAt.AddDays(1) - DateTime.UtcNow).TotalSeconds);
                return Res.Ok(new { canChange = wait == 0, time = wait });
            }));
            Put("user/name/{t}", (u, q) =>
            {
                string name = q.Body.Str("name")?.Trim() ?? "";
                if (name == "") return Message("The name can't be empty");
                if (users.Any(x => x != u && x.Name == name)) return Message("That name is taken");
                if (u.NameChangedAt.AddDays(1) > DateTime.UtcNow) return Message("The name can be changed once a day");
                u.Name = name;
                u.NameChangedAt = DateTime.UtcNow;
                return Res.Ok(UserJ(u));
            });
            r.On("GET", "user/{t}", (q, a) =>
            {
                var u = ByToken(a[0]);
                return Res.Ok(u == null ? new Dictionary<string, object> { ["error"] = "No user found" } : UserJ(u));
            });
            Put("user/{t}/try/apple", (u, q) => TryLink(users, u, q.Body.Str("appleId") ?? "", x => x.AppleId, (x, v) => x.AppleId = v));
            Put("user/{t}/try/facebook", (u, q) => TryLink(users, u, q.Body.Str("facebookId") ?? "", x => x.FacebookId, (x, v) => x.FacebookId = v));
            r.On("GET", "user/{other}/merge/{t}/user", (q, a) => Known(ByToken(a[0]), other => Known(ByToken(a[1]), u =>
            {
                foreach (var l in u.Levels) Record(st, other, l);
                other.Skins = other.Skins.Union(u.Skins).ToList();
                other.Friends.UnionWith(u.Friends);
                return Res.Ok(UserJ(other));
            })));
            Put("user/{t}/friend/facebook", (u, q) => { u.Friends = new HashSet<string>(q.Body.Arr("ids", n => n?.ToString() ?? "")); return Res.Ok(UserJ(u)); });
            Put("user/{t}/devicetoken", (u, q) => { u.DeviceToken = q.Body.Str("deviceToken") ?? ""; return Res.Ok(UserJ(u)); });
            Put("user/{t}/notifications", (u, q) => { u.Notifications = q.Body.Flag("notificationsEnabled"); return Res.Ok(UserJ(u)); });
            Put("user/{t}/info", (u, q) => { u.Info = q.Body; return Res.Ok(q.Body ?? new JsonObject()); });
            Put("user/{t}/info/level", (u, q) => { u.LevelInfo = q.Body; return Res.Ok(q.Body ?? new JsonObject()); });
            Put("user/{t}/userdata", (u, q) => { u.UserData = q.Body; return Res.Ok(new { }); });
            r.On("GET", "user/{t}/diamonds/get", (q, a) => Known(ByToken(a[0]), u => Res.Ok(new { diamonds = u.Diamonds })));
            Put("user/{t}/diamonds", (u, q) =>
            {
                int d = (int)q.Body.Num("diamonds");
                u.Diamonds = q.Body.Flag("set") ? d : u.Diamonds + d;
                return Res.Ok(new { diamonds = u.Diamonds });
            });
            Put("user/{t}/coins", (u, q) => { u.Coins += (int)q.Body.Num("coins"); return Res.Ok(UserJ(u)); });
            Put("user/{t}/skin/unlock", (u, q) =>
            {
                int id = (int)q.Body.Num("skinId");
                if (!u.Skins.Contains(id)) u.Skins.Add(id);
                return Res.Ok(UserJ(u));
            });
            Put("user/{t}/skin", (u, q) => { u.SkinId = (int)q.Body.Num("skinId"); return Res.Ok(UserJ(u)); });
            Put("user/{t}/level/create", (u, q) =>
            {
                var b = q.Body;
                if (string.IsNullOrEmpty(b.Str("name"))) return Res.Error(422, "Level name missing", "name");
                var run = new LegacyLevel
                {
                    Name = b.Str("name"), Actions = b.Str("actions") ?? "", Check = b.Str("check") ?? "", WinCondition = (int)b.Num("winCondition"),
                    WinTime = b.Num("winTime"), Star1 = b.Flag("star1"), Star2 = b.Flag("star2"), Star3 = b.Flag("star3")
                };
                return Res.Ok(LevelJ(Record(st, u, run)));
            });

            r.On("GET", "combined/{t}/ranks/{n}", (q, a) => Known(ByToken(a[0]), u =>
            {
                int n = int.Parse(a[1]);
                object[] Scope(IEnumerable<LegacyUser> among) => users.SelectMany(x => x.Levels).Select(l => l.Name).Distinct().SelectMany(level =>
                    Runs(among, level).Select((x, i) => (x, rank: i + 1)).Where(t => t.rank <= n || t.x.user == u)
                        .Select(t => (object)new { username = t.x.user.Name, levelname = level, winTime = t.x.run.WinTime, rank = t.rank, id = t.x.user.Id })).ToArray();
                return Res.Ok(new { global = Scope(users), region = Scope(Region(u.Country)), friends = Scope(Friends(u)) });
            }));
            r.On("GET", "friends/{t}/ranks", (q, a) => Known(ByToken(a[0]), u => OwnRanks(u, Friends(u))));
            r.On("GET", "region/{cc}/{id}/ranks", (q, a) => Known(ById(a[1]), u => OwnRanks(u, Region(a[0]))));
            r.On("GET", "friends/{t}/rank/{around}/{level}", (q, a) => Known(ByToken(a[0]), u => Around(u, Friends(u), a[2], a[1], null)));
            r.On("GET", "friends/{t}/rank/{around}/{count}/{level}", (q, a) => Known(ByToken(a[0]), u => Around(u, Friends(u), a[3], a[1], a[2])));
            r.On("GET", "region/{cc}/{id}/rank/{around}/{level}", (q, a) => Known(ById(a[1]), u => Around(u, Region(a[0]), a[3], a[2], null)));
            r.On("GET", "region/{cc}/{id}/rank/{around}/{count}/{level}", (q, a) => Known(ById(a[1]), u => Around(u, Region(a[0]), a[4], a[2], a[3])));
            r.On("GET", "globallisttimeremaining", (q, a) =>
            {
                var now = DateTime.UtcNow;
                int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
                return Res.Ok(new { remaining = (float)(now.Date.AddDays(days == 0 ? 7 : days) - now).TotalSeconds });
            });
            r.On("GET", "list/{t}/global/friends/{around}/{count}", (q, a) => Known(ByToken(a[0]), u => Highscores(u, Friends(u), a[1], a[2])));
            r.On("GET", "list/{t}/global/{around}/{count}", (q, a) => Known(ByToken(a[0]), u => Highscores(u, users, a[1], a[2])));
            r.On("GET", "list/{t}/{cc}/global/{around}/{count}", (q, a) => Known(ByToken(a[0]), u => Highscores(u, Region(a[1]), a[2], a[3])));
            r.On("GET", "rank/{t}/global/friends", (q, a) => Known(ByToken(a[0]), u => OwnHighscore(u, Friends(u))));
            r.On("GET", "rank/{t}/global", (q, a) => Known(ByToken(a[0]), u => OwnHighscore(u, users)));
            r.On("GET", "rank/{t}/{cc}/global", (q, a) => Known(ByToken(a[0]), u => OwnHighscore(u, Region(a[1]))));
            r.On("GET", "level/best/friends/{t}/{count}/{level}", (q, a) => Known(ByToken(a[0]), u => Best(Friends(u), null, a[1], a[2])));
            r.On("GET", "level/best/region/{cc}/{count}/{level}", (q, a) => Best(Region(a[0]), null, a[1], a[2]));
            r.On("GET", "level/best/{count}/{level}", (q, a) => Best(users, null, a[0], a[1]));
            r.On("GET", "{id}/level/best/friends/{t}/{count}/{level}", (q, a) => Known(ByToken(a[1]), u => Best(Friends(u), ById(a[0]), a[2], a[3])));
            r.On("GET", "{id}/level/best/region/{cc}/{count}/{level}", (q, a) => Best(Region(a[1]), ById(a[0]), a[2], a[3]));
            r.On("GET", "{id}/level/best/{count}/{level}", (q, a) => Best(users, ById(a[0]), a[1], a[2]));
            r.On("GET", "{id}/level/{count}/{level}", (q, a) => Known(ById(a[0]), u =>
            {
                var rnd = new Random(u.Id * 31 + a[2].Length);
                var picks = Runs(users.Where(x => x != u), a[2]).OrderBy(_ => rnd.Next()).Take(int.Parse(a[1]));
                return Res.Ok(new { Levels = picks.Select(x => GameJ(x.user, x.run)).ToArray() });
            }));
            r.On("GET", "{id}/ranks", (q, a) => Known(ById(a[0]), u => OwnRanks(u, users)));
            r.On("GET", "{id}/rank/{around}/{level}", (q, a) => Known(ById(a[0]), u => Around(u, users, a[2], a[1], null)));
            r.On("GET", "{id}/rank/{around}/{count}/{level}", (q, a) => Known(ById(a[0]), u => Around(u, users, a[3], a[1], a[2])));

            Res OwnRanks(LegacyUser u, IEnumerable<LegacyUser> among) => Res.Ok(new
            {
                ranks = u.Levels.Where(l => l.WinTime > 0).Select(l => new
                {
                    name = l.Name, rank = (Runs(among, l.Name).FindIndex(x => x.user == u) + 1).ToString(), winTime = l.WinTime, id = l.Id
                }).ToArray()
            });
            Res Around(LegacyUser u, IEnumerable<LegacyUser> among, string level, string around, string count)
            {
                var runs = Runs(among, level);
                int me = runs.FindIndex(x => x.user == u), near = int.Parse(around), top = count == null ? 0 : int.Parse(count);
                return Res.Ok(new
                {
                    ranks = runs.Select((x, i) => (x, i)).Where(t => t.i < top || (me >= 0 && Math.Abs(t.i - me) <= near))
                        .Select(t => new { name = t.x.user.Name, rank = (t.i + 1).ToString(), winTime = t.x.run.WinTime, id = t.x.user.Id }).ToArray()
                });
            }
            Res Highscores(LegacyUser u, IEnumerable<LegacyUser> among, string around, string count)
            {
                var table = Table(among);
                int me = table.FindIndex(x => x.user == u), near = int.Parse(around), top = int.Parse(count);
                return Res.Ok(new
                {
                    list = table.Select((x, i) => (x, i)).Where(t => t.i < top || (me >= 0 && Math.Abs(t.i - me) <= near))
                        .Select(t => new { name = t.x.user.Name, rank = t.i + 1, points = t.x.points, id = t.x.user.Id }).ToArray()
                });
            }
            Res OwnHighscore(LegacyUser u, IEnumerable<LegacyUser> among)
            {
                var table = Table(among);
                int i = table.FindIndex(x => x.user == u);
                return Res.Ok(new { name = u.Name, rank = i + 1, points = i < 0 ? 0 : table[i].points, id = u.Id });
            }
            Res Best(IEnumerable<LegacyUser> among, LegacyUser without, string count, string level) =>
                Res.Ok(new { Levels = Runs(among.Where(x => x != without), level).Take(int.Parse(count)).Select(x => GameJ(x.user, x.run)).ToArray() });
        }

        static Res Message(string msg) => Res.Ok(new { msg, err = true });

        /// <summary>Links an Apple or Facebook id, or names the player who already holds it so the client can merge.</summary>
        static Res TryLink(List<LegacyUser> users, LegacyUser u, string id, Func<LegacyUser, string> get, Action<LegacyUser, string> set)
        {
            var holder = users.FirstOrDefault(x => x != u && id != "" && get(x) == id);
            if (holder != null) return Res.Ok(new { info = "This account belongs to another player", otherAuthToken = holder.Token });
            set(u, id);
            return Res.Ok(UserJ(u));
        }

        /// <summary>Keeps a player's best run of a level: a faster time replaces the run, stars add up.</summary>
        static LegacyLevel Record(Store st, LegacyUser u, LegacyLevel run)
        {
            var best = u.Levels.FirstOrDefault(l => l.Name == run.Name);
            if (best == null) u.Levels.Add(best = new LegacyLevel { Id = st.NewId(), Name = run.Name });
            if (run.WinTime > 0 && (best.WinTime <= 0 || run.WinTime < best.WinTime))
            {
                best.WinTime = run.WinTime;
                best.Actions = run.Actions;
                best.Check = run.Check;
                best.WinCondition = run.WinCondition;
            }
            best.Star1 |= run.Star1; best.Star2 |= run.Star2; best.Star3 |= run.Star3;
            return best;
        }

        static List<(LegacyUser user, LegacyLevel run)> Runs(IEnumerable<LegacyUser> among, string level) =>
            among.Select(u => (u, u.Levels.FirstOrDefault(l => l.Name == level && l.WinTime > 0))).Where(x => x.Item2 != null)
                .OrderBy(x => x.Item2.WinTime).ThenBy(x => x.Item1.Id).ToList();

        /// <summary>Points: 100 a finished level and 50 a star.</summary>
        static List<(LegacyUser user, float points)> Table(IEnumerable<LegacyUser> among) =>
            among.Select(u => (u, (float)u.Levels.Where(l => l.WinTime > 0).Sum(l => 100 + 50 * ((l.Star1 ? 1 : 0) + (l.Star2 ? 1 : 0) + (l.Star3 ? 1 : 0)))))
                .OrderByDescending(x => x.Item2).ThenBy(x => x.Item1.Id).ToList();

        static object LevelJ(LegacyLevel l) => new
        {
            id = l.Id, name = l.Name, actions = l.Actions, winCondition = l.WinCondition, winTime = l.WinTime,
            star1 = l.Star1, star2 = l.Star2, star3 = l.Star3, check = l.Check
        };

        static object GameJ(LegacyUser u, LegacyLevel l) => new
        {
            id = l.Id, name = l.Name, actions = l.Actions, winCondition = l.WinCondition, winTime = l.WinTime,
            star1 = l.Star1, star2 = l.Star2, star3 = l.Star3, check = l.Check, User = UserJ(u, false)
        };

        static Dictionary<string, object> UserJ(LegacyUser u, bool withLevels = true) => new()
        {
            ["id"] = u.Id, ["name"] = u.Name, ["username"] = u.Name, ["authToken"] = u.Token, ["country"] = u.Country,
            ["facebookId"] = u.FacebookId, ["appleId"] = u.AppleId, ["deviceToken"] = u.DeviceToken, ["coins"] = u.Coins,
            ["diamonds"] = u.Diamonds, ["skinId"] = u.SkinId, ["skinName"] = u.SkinName, ["notificationsEnabled"] = u.Notifications,
            ["Levels"] = withLevels ? u.Levels.Select(LevelJ).ToArray() : new object[0],
            ["Skins"] = u.Skins.Select(s => new { skinId = s }).ToArray(), ["msg"] = "", ["err"] = false
        };
    }
}
