// Jobs 1-4, 23 and 24 (boot and sync, onboarding, connection failure, main menu, local save, analytics) and the
// rules they rest on: ApiBase's failure count, IsFailedRequest's classification and the sync's retries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootAndNetworkTests
{
	/// <summary>Points the game at baseUrl as the setting GAME_SERVER_URL does (ZenririoNetwork reads it once, at first use).</summary>
	static void PointAt(string baseUrl) =>
		typeof(ZenririoNetwork).GetField("_debugApiUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, baseUrl + "/api");

	/// <summary>A base URL on which nothing listens: the server is down.</summary>
	static string DownUrl()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port;
	}

	/// <summary>A launch without a saved user (as InitManager brings the services up) that registers name and syncs.</summary>
	static void Register(string dir, string name, string server = null)
	{
		GameHost.Launch(dir, uiRoot: false, before: () => { if (server != null) PointAt(server); });
		GameHost.Register(name);
	}

	/// <summary>Route ids the Router queues from now on.</summary>
	static List<string> RecordRoutes()
	{
		var routes = new List<string>();
		Router.AddRouterEventsListener((s, e) => { if (e.type == RouterEvent.Type.RouteQueued) routes.Add(e.newRouteCall.routeId); });
		return routes;
	}

	/// <summary>Sits between the game and the stand-in server: forwards each request unless Answer gives one
	/// (status, body) for "METHOD /path", and keeps "METHOD /path body" of every request.</summary>
	sealed class Relay : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly HttpListener listener = new HttpListener();
		public readonly string BaseUrl = DownUrl();
		public Func<string, (int, string)?> Answer = r => null;
		readonly List<string> requests = new List<string>();

		public Relay()
		{
			listener.Prefixes.Add(BaseUrl + "/");
			listener.Start();
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext c;
					try { c = await listener.GetContextAsync(); } catch (Exception) { return; }
					_ = Task.Run(() => Handle(c));
				}
			});
		}

		async Task Handle(HttpListenerContext c)
		{
			string body = await new StreamReader(c.Request.InputStream).ReadToEndAsync();
			string request = c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath;
			lock (requests) requests.Add(request + " " + body);
			(int status, string text)? answer = Answer(request);
			if (answer == null)
			{
				var m = new HttpRequestMessage(new HttpMethod(c.Request.HttpMethod), GameHost.Server.BaseUrl + c.Request.RawUrl);
				if (c.Request.HttpMethod != "GET") m.Content = new StringContent(body, Encoding.UTF8, "application/json");
				if (c.Request.Headers["X-Api-Token"] != null) m.Headers.Add("X-Api-Token", c.Request.Headers["X-Api-Token"]);
				using HttpResponseMessage r = await client.SendAsync(m);
				answer = ((int)r.StatusCode, await r.Content.ReadAsStringAsync());
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer.Value.text);
			c.Response.StatusCode = answer.Value.status;
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
		}

		/// <summary>The bodies of the requests that start with request ("METHOD /path").</summary>
		public List<string> Bodies(string request)
		{
			lock (requests) return requests.Where(r => r.StartsWith(request + " ")).Select(r => r.Substring(request.Length + 1)).ToList();
		}

		public void Clear() { lock (requests) requests.Clear(); }

		public void Dispose() => listener.Close();
	}

	/// <summary>Fails request the given number of times with a server error, then lets it through.</summary>
	static Func<string, (int, string)?> FailTimes(string request, int times) =>
		r => r == request && Interlocked.Decrement(ref times) >= 0 ? (500, "Server error") : null;

	// ---- Jobs ----

	/// <summary>Against a stand-in server of its own: a registered player's next start syncs everything and opens the main
	/// menu; with that server down the same start fails.</summary>
	[Fact]
	public void BootAndServerSync()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			string dir = GameHost.NewDir(), name = GameHost.NewName("boot");
			Register(dir, name, server.BaseUrl);
			int id = AppStateManager.Instance.GetUser().id;

			// The next start restores the saved user and pulls the whole server state before it may continue.
			GameHost.NewLaunch(dir);
			PointAt(server.BaseUrl);
			Assert.True(GameHost.Boot(() => GameHost.Current == "MAIN_MENU", 600), "sync of the returning user, then the main menu");
			Assert.True(PreloaderManager.canContinue && ZenririoNetworkManager.Instance.IsUserAvailable());
			AppStateManager state = AppStateManager.Instance;
			Assert.Equal(id, state.GetUser().id);
			Assert.Equal(name, state.GetUser().name);
			Assert.Equal(500, state.GetInventory().cSoft.amount);
			Assert.Equal(50, state.GetInventory().cHard.amount);
			Assert.Equal(2, state.GetInventory().cArenaTickets.amount);
			Assert.Equal(state.GetSettingsList().GetLevelList(), state.GetLevelPlayList().GetLevelList());
			Assert.Equal(8, state.GetLevelPlayList().GetList().Count);
			Assert.Equal(8, state.GetSkinList().userSkins.Count);
			Assert.NotNull(state.GetCurrentArena());

			StateUser read = null;
			ZenririoNetworkManager.Instance.apiUser.GetUser((u, ok) => read = ok ? u : null, state.GetUser());
			Assert.True(GameHost.Run(() => read != null, 100), "user read back");
			Assert.Equal(name, read.name);
			Assert.Equal(id, read.id);

			// With the server down the same start ends in failure.
			server.Stop();
			GameHost.NewLaunch(dir);
			PointAt(server.BaseUrl);
			Assert.True(GameHost.Boot(() => PreloaderManager.hasFailed, 600), "sync fails");
			Assert.False(PreloaderManager.canContinue);
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void OnboardingAndRegistration()
	{
		// A first start: nobody is saved, so the onboarding level loads.
		GameHost.NewLaunch();
		Assert.True(GameHost.Boot(() => LoadManager.Instance.currentSceneData?.levelSettings?.isOnboardingLevel == true, 600));
		PlayerLoop.RunFrames(60); // its intro
		Assert.False(ZenririoNetworkManager.Instance.IsUserAvailable());

		// Its win opens the character choice (LevelManager.WinAnimation on the onboarding level; playing a level is PlayStoryLevel's test).
		Router.Instance.StartRoute("CHOOSE_MEH_PANEL");
		Assert.True(GameHost.Run(() => GameHost.Current == "CHOOSE_MEH_PANEL", 300));
		var choose = UnityEngine.Object.FindObjectOfType<ChooseMehPanel>();
		choose.SkinPressed(2);
		choose.SelectPressed();
		Assert.True(GameHost.Run(() => GameHost.Current == "INPUT_PANEL", 300));
		Assert.Equal("Blood Baron", Data.GetFirstTimeSkinSelection());

		var input = UnityEngine.Object.FindObjectOfType<InputPanel>();
		input.SetUsername("ab");
		Assert.True(input.errorText.gameObject.activeSelf);
		PlayerLoop.RunFrames(30);
		string name = GameHost.NewName("new");
		input.SetUsername(name + "\u200B");
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU", 600), "registered, synced, skin given, main menu");

		AppStateManager state = AppStateManager.Instance;
		Assert.Equal(name, state.GetUser().name);
		Assert.True(state.GetUser().id > 0);
		Assert.Equal("Blood Baron", state.GetSkinList().selectedSkin.skin.name);
		Assert.Equal(string.Empty, Data.GetFirstTimeSkinSelection());
		StateUser read = null;
		ZenririoNetworkManager.Instance.apiUser.GetUser((u, ok) => read = ok ? u : null, state.GetUser());
		Assert.True(GameHost.Run(() => read != null, 100));
		Assert.Equal(name, read.name);
	}

	[Fact]
	public void ConnectionFailureAndRetry()
	{
		string dir = GameHost.NewDir();
		Register(dir, GameHost.NewName("retry"));

		// The server is out of reach at the next start: the failure screen opens.
		GameHost.NewLaunch(dir);
		PointAt(DownUrl());
		Assert.True(GameHost.Boot(() => GameHost.Current == "FAILURE_PANEL", 900), "failure screen");
		Assert.True(PreloaderManager.hasFailed);
		Assert.False(ZenririoNetwork.isOnline);

		// It is back: Try Again syncs and opens the main menu.
		PointAt(GameHost.Server.BaseUrl);
		UnityEngine.Object.FindObjectOfType<FailurePanel>().TryAgainPressed();
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU", 900), "main menu after the retry");
		Assert.True(PreloaderManager.canContinue);
		Assert.False(PreloaderManager.hasFailed);
		Assert.Equal(500, AppStateManager.Instance.GetInventory().cSoft.amount);
	}

	[Fact]
	public void MainMenuHub()
	{
		using var relay = new Relay();
		Register(GameHost.NewDir(), GameHost.NewName("hub"), relay.BaseUrl);
		relay.Clear();
		Router.Instance.StartRoute("MAIN_MENU");
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU", 300));
		StateArena arena = AppStateManager.Instance.GetCurrentArena().arena;
		StateTemporary temp = AppStateManager.Instance.GetStateTemporary();
		Assert.True(GameHost.Run(() => temp.arenaRanks != null && temp.levelRanks != null && temp.bestRanks != null
			&& arena.currentGlobalCount >= 0 && arena.rankingLists != null, 300), "ranks and arena data");
		foreach (string board in new[] { "arena-total", "level-total", "best-total" })
			Assert.Single(relay.Bodies("GET /api/v1/leaderboards/" + board + "/ranking"));
		Assert.Single(relay.Bodies("GET /api/v1/arenas/" + arena.id + "/leaderboard"));

		var main = UnityEngine.Object.FindObjectOfType<MainPanel>();
		Assert.Equal(arena.currentGlobalCount.ToString(), main.galacticCount.text);
		// The arena stays shut until six levels are finished.
		main.ArenaButtonPressed();
		Assert.True(GameHost.Run(() => GameHost.Current == "NOT_TALL_ENOUGH_PANEL", 300));
	}

	/// <summary>A failed arena history request leaves the profile's history tab on its no-arenas state, not loading.</summary>
	[Fact]
	public void FailedArenaHistoryShowsNoArenas()
	{
		using var relay = new Relay();
		Register(GameHost.NewDir(), GameHost.NewName("hist"), relay.BaseUrl);
		relay.Answer = r => r == "GET /api/v1/arenas/history" ? (500, "Server error") : null;
		GameHost.Open("PROFILE_PANEL");
		var profile = RouterLists.staticRoutes["PROFILE_PANEL"].route.GetComponent<ProfilePanel>();
		foreach (string button in new[] { "ArenaButton", "HistoryButton" })
			profile.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == button).onClick.Invoke();
		Transform history = profile.arenaHistoryActivate[0].transform;
		Assert.True(GameHost.Run(() => relay.Bodies("GET /api/v1/arenas/history").Count > 0 && history.Find("NoArenas").gameObject.activeSelf, 100));
		Assert.False(history.Find("Loading").gameObject.activeSelf);
	}

	[Fact]
	public void LocalSaveAndReload()
	{
		string dir = GameHost.NewDir();
		Register(dir, GameHost.NewName("save"));
		AppStateManager state = AppStateManager.Instance;
		StateUser user = state.GetUser();
		int[] levels = state.GetLevelPlayList().GetLevelList();
		bool[] unlocked = state.GetLevelPlayList().GetOrderedList().Select(l => l.unlocked).ToArray();
		StateTemporary temp = state.GetStateTemporary();
		bool ranked = false;
		temp.AddUserRankingsUpdateListener((a, l, b) => ranked = true);
		temp.UpdateUserRanks();
		Assert.True(GameHost.Run(() => ranked, 100));
		temp.SetLastPlayedLevel(state.GetLevelPlayList().GetLevelPlayByName("1_meadow"));
		state.SaveAppState();

		// The next start reads both states back from the data folder, with the server out of reach.
		GameHost.NewLaunch(dir);
		PointAt(DownUrl());
		new GameObject("+InitManager").AddComponent<InitManager>();
		state = AppStateManager.Instance;
		Assert.True(state.LoadAppState());
		Assert.Equal((user.id, user.name, user.device.apiToken), (state.GetUser().id, state.GetUser().name, state.GetUser().device.apiToken));
		Assert.Equal(levels, state.GetLevelPlayList().GetLevelList());
		Assert.Equal(unlocked, state.GetLevelPlayList().GetOrderedList().Select(l => l.unlocked));
		Assert.Equal((500, 50, 2), (state.GetInventory().cSoft.amount, state.GetInventory().cHard.amount, state.GetInventory().cArenaTickets.amount));
		Assert.Equal(8, state.GetSkinList().userSkins.Count);
		temp = state.GetStateTemporary();
		Assert.Equal("1_meadow", temp.GetLastPlayedLevel().level.name);
		Assert.Contains(temp.levelRanks.global, r => r.id == user.id);

		// Restore forgets both.
		state.Restore();
		Assert.False(state.LoadAppState());
		Assert.Equal(0, state.GetUser().id);
		Assert.Null(state.GetStateTemporary().GetLastPlayedLevel());
	}

	[Fact]
	public void AnalyticsEvents()
	{
		using var relay = new Relay();
		Register(GameHost.NewDir(), GameHost.NewName("stats"), relay.BaseUrl);
		string id = AppStateManager.Instance.GetUser().id.ToString();
		const string post = "POST /api/v1/analytic/events";
		// Registration posts the player's attribution record at once.
		Assert.Contains(relay.Bodies(post), b => b.Contains("\"data_type\":\"users\""));
		List<JsonElement[]> Batches() => relay.Bodies(post).Where(b => b.Contains("\"data_type\":\"events\""))
			.Select(b => JsonDocument.Parse(b).RootElement.GetProperty("events").EnumerateArray().ToArray()).ToList();
		ApiAnalytic analytic = ZenririoNetworkManager.Instance.apiAnalytic;

		// Basic events go out in batches of eleven ...
		for (int i = 0; i < 10; i++) analytic.AddBasicEvent("level_start");
		PlayerLoop.RunFrames(10);
		Assert.Empty(Batches());
		analytic.AddBasicEvent("level_start");
		Assert.True(GameHost.Run(() => Batches().Count == 1, 100));
		Assert.Equal(11, Batches()[0].Length);
		Assert.All(Batches()[0].Select(e => e.GetProperty("parameters")), p =>
			Assert.Equal((id, "level_start", "android", "1.0.3"), (p.GetProperty("userid").GetString(), p.GetProperty("type").GetString(),
				p.GetProperty("platform").GetString(), p.GetProperty("app_version").GetString())));
		// ... an important one at once ...
		analytic.AddBasicEvent("notification_open", true);
		Assert.True(GameHost.Run(() => Batches().Count == 2, 100));
		Assert.Single(Batches()[1]);
		// ... and the rest by the 30 second loop, which skips a round while the last send is younger than 30 s.
		analytic.AddBasicEvent("shop_open");
		Assert.True(GameHost.Run(() => Batches().Count == 3, 3100));
		Assert.InRange(Time.realtimeSinceStartup, 60f, 61f);
		Assert.Equal("shop_open", Batches()[2].Single().GetProperty("parameters").GetProperty("type").GetString());

		// A batch on its way is sent once, and an event queued meanwhile goes with the next round.
		using var answered = new ManualResetEventSlim();
		relay.Answer = r => { if (r == post) answered.Wait(5000); return null; };
		for (int i = 0; i < 12; i++) analytic.AddBasicEvent("level_end");
		Assert.True(GameHost.Run(() => Batches().Count > 3, 100));
		analytic.AddBasicEvent("shop_close");
		answered.Set();
		Assert.True(GameHost.Run(() => Batches().Count > 4, 3100));
		Assert.Equal(5, Batches().Count);
		Assert.Equal(12, Batches()[3].Length);
		Assert.Equal("shop_close", Batches()[4].Single().GetProperty("parameters").GetProperty("type").GetString());
	}

	// ---- Rules ----

	[Fact]
	public void FourFailedStatusChecksInARowOpenTheFailurePanelOutsideGameplay()
	{
		Register(GameHost.NewDir(), GameHost.NewName("fails"));
		List<string> routes = RecordRoutes();
		int Opened() => routes.Count(r => r == "FAILURE_PANEL");
		StateUser user = AppStateManager.Instance.GetUser();
		string down = DownUrl();
		void Calls(int n, string server)
		{
			PointAt(server);
			for (int i = 0; i < n; i++)
			{
				bool? ok = null;
				ZenririoNetworkManager.Instance.apiUser.TouchUser(s => ok = s, user);
				Assert.True(GameHost.Run(() => ok != null, 100));
			}
		}
		StateLevelPlayList levels = AppStateManager.Instance.GetLevelPlayList();
		levels.lastFailedUnlock = levels.GetLevelPlayByName("2_forest");

		// Never during play: the count goes on, and the screen opens at the first failure after it.
		GameHost.Open("EMPTY_ROUTE");
		Calls(5, down);
		Assert.Equal(0, Opened());
		Assert.NotNull(levels.lastFailedUnlock);
		GameHost.Open("NOT_TALL_ENOUGH_PANEL");
		Calls(1, down);
		Assert.Equal(1, Opened());
		Assert.Null(levels.lastFailedUnlock);
		// Once, until an answered check resets the count.
		Calls(3, down);
		Assert.Equal(1, Opened());
		Calls(1, GameHost.Server.BaseUrl);
		Calls(3, down);
		Assert.Equal(1, Opened());
		Calls(1, down);
		Assert.Equal(2, Opened());
	}

	[Theory]
	[InlineData(200, "{\"status\":\"ok\"}", false, "before", 0)]
	[InlineData(200, "{\"errors\":[{\"message\":\"\",\"detail\":\"\"}]}", false, "before", 0)]
	[InlineData(403, "{}", false, "before", 0)]
	[InlineData(422, "{\"errors\":[{\"message\":\"Name taken\",\"detail\":\"d\"}],\"meta\":{\"user\":{\"id\":7}}}", true, "Name taken", 0)]
	[InlineData(401, "{\"errors\":[{\"message\":\"\",\"detail\":\"Token unknown\"}]}", true, "Token unknown", 0)]
	[InlineData(400, "{\"errors\":[{\"message\":\"Facebook id taken\"}],\"meta\":{\"user\":{\"id\":7,\"name\":\"Other\"}}}", true, "Facebook id taken", 7)]
	[InlineData(404, "{\"errors\":[{\"message\":\"Route not found\"}]}", true, "404 response.", 0)]
	[InlineData(500, "{\"errors\":[{\"message\":\"Server error\"}]}", true, "500 response.", 0)]
	[InlineData(200, "<html>busy</html>", true, "<html>busy</html>", 0)]
	[InlineData(200, "", true, "before", 0)]
	public void IsFailedRequestClassifiesAnswers(int status, string body, bool failed, string message, int otherUserId)
	{
		GameHost.NewLaunch();
		AppStateManager.Instance.Init();
		using var relay = new Relay { Answer = r => (status, body) };
		foreach (bool withUser in new[] { false, true })
		{
			var uwr = UnityEngine.Networking.UnityWebRequest.Get(relay.BaseUrl + "/api/v1/anything");
			uwr.SendWebRequest();
			Assert.True(GameHost.Run(() => uwr.isDone, 100));
			ZenririoNetwork.lastErrorMessage = "before";
			ZenririoNetwork.isOnline = true;
			var user = new StateUser();
			Assert.Equal(failed, withUser ? ZenririoNetwork.IsFailedRequestUser(uwr, user) : ZenririoNetwork.IsFailedRequest(uwr));
			Assert.Equal(message, ZenririoNetwork.lastErrorMessage);
			// An answer of any kind keeps the client online; a 400 with another user fills that user in (restore flow).
			Assert.True(ZenririoNetwork.isOnline);
			Assert.Equal(withUser ? otherUserId : 0, user.id);
			// None of them is the legacy host's {"success":true}, so its check reads each as offline.
			Assert.False(new TestApiRoute().HandleRequestResponse(uwr));
		}
	}

	[Fact]
	public void IsFailedRequestMarksAnUnreachableServerOffline()
	{
		GameHost.NewLaunch();
		var uwr = UnityEngine.Networking.UnityWebRequest.Get(DownUrl() + "/api/status");
		uwr.SendWebRequest();
		Assert.True(GameHost.Run(() => uwr.isDone, 100));
		ZenririoNetwork.isOnline = true;
		Assert.True(ZenririoNetwork.IsFailedRequest(uwr));
		Assert.False(ZenririoNetwork.isOnline);
		Assert.Equal("Cannot connect to destination host", ZenririoNetwork.lastErrorMessage);
	}

	[Theory]
	[InlineData("GET /api/v1/currencies", 1, true)]
	[InlineData("GET /api/v1/currencies", 2, false)]
	[InlineData("GET /api/v1/users/{id}", 2, false)]
	[InlineData("GET /api/v1/settings", 2, false)]
	[InlineData("GET /api/v1/arenas", 2, true)]
	[InlineData("GET /api/v1/user-challenges", 2, true)]
	[InlineData("GET /api/v1/notifications/", 2, true)]
	[InlineData("POST /api/v1/level-plays/regenerate", 1, true)]
	[InlineData("POST /api/v1/level-plays/regenerate", 2, false)]
	public void SyncRetriesEachStepOnce(string request, int failures, bool completes)
	{
		using var relay = new Relay();
		Register(GameHost.NewDir(), GameHost.NewName("retry"), relay.BaseUrl);
		request = request.Replace("{id}", AppStateManager.Instance.GetUser().id.ToString());
		relay.Clear();
		relay.Answer = FailTimes(request, failures);
		// Saved level plays that lack a level of the settings' list are regenerated.
		if (request.EndsWith("regenerate")) AppStateManager.Instance.GetLevelPlayList().levelPlays.RemoveAt(0);

		ZenririoNetworkManager.Instance.RetrySync();
		Assert.True(GameHost.Run(() => PreloaderManager.canContinue || PreloaderManager.hasFailed, 300));
		PlayerLoop.RunFrames(10);
		// Each step is asked again once after a failure, never more.
		Assert.Equal(2, relay.Bodies(request).Count);
		// Arenas, challenges and notifications may fail twice; the other steps may not.
		Assert.Equal(completes, PreloaderManager.canContinue);
		Assert.Equal(!completes, PreloaderManager.hasFailed);
	}

	// ---- Game files on the frame loop ----

	[Fact]
	public void SingletonMadeFromResourcesOutlivesSceneLoadsAndDestroysCopies()
	{
		GameHost.NewLaunch();
		Assert.Null(GameObject.Find("+TimeManager"));
		TimeManager first = TimeManager.Instance;
		Assert.Equal("+TimeManager", first.gameObject.name);
		SceneManager.LoadScene("MainMenu");
		PlayerLoop.RunFrames(2);
		Assert.True(first != null, "kept across the scene load");
		Assert.Same(first, TimeManager.Instance);

		var copy = new GameObject("+TimeManager").AddComponent<TimeManager>();
		Assert.True(copy == null, "the copy is destroyed in its Awake");
		Assert.Same(first, TimeManager.Instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<TimeManager>());
	}

	[Fact]
	public void PhysicsStepFollowsTheTimeScaleWhileTimeSpeedsUp()
	{
		GameHost.NewLaunch();
		TimeManager.Instance.SlowDownTime(0.01f, 0.1f);
		TimeManager.Instance.SpeedUpTime(1f);
		PlayerLoop.RunFrames(25);
		Assert.InRange(Time.timeScale, 0.1f, 0.9f);
		Assert.Equal(0.01f * Time.timeScale, Time.fixedDeltaTime, 5);
		PlayerLoop.RunFrames(30);
		Assert.Equal((1f, 0.01f), (Time.timeScale, Time.fixedDeltaTime));
	}

	[Fact]
	public void RealtimeWaitEndsAfterItsFramesWhileTheGameIsPaused()
	{
		GameHost.NewLaunch();
		var pause = new GameObject("pause");
		TimeManager.Instance.SetMyTimeScale(pause, 0f, 100);
		var realtime = new GameObject("realtime").AddComponent<TimedDestroy>();
		realtime.ignoreTimescale = true;
		realtime.timeToDestroy = 1f;
		var scaled = new GameObject("scaled").AddComponent<TimedDestroy>();
		PlayerLoop.RunFrame(); // Start starts the waits
		int frames = 0;
		while (realtime != null && frames < 100) { PlayerLoop.RunFrame(); frames++; }
		// One second of 0.02 s frames, although the game's time stands still.
		Assert.Equal(50, frames);
		Assert.True(scaled != null);
	}
}
