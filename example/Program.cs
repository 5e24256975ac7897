// The start: does what Unity's player would (the build's scenes and bundles from HostScenes, the frame loop) and nothing more.
// Usage: dotnet run --project example [playerName]
// Settings: GAME_SERVER_PORT (default 4000), GAME_DATA_DIR (default ./gamedata).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	const int MaxFrames = 3000;

	static int Main(string[] args)
	{
		string playerName = args.FirstOrDefault();
		string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "4000";
		string baseUrl = "http://127.0.0.1:" + port;
		string dataDir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "gamedata");
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		// Read by ZenririoNetwork's static constructor: set before any game type is touched.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", baseUrl);

		GameServerStandIn.GameServer server = null;
		if (!ServerAnswers(baseUrl))
		{
			server = GameServerStandIn.GameServer.Start(int.Parse(port));
			Console.WriteLine("[start] game server stand-in started at " + server.BaseUrl);
		}
		else Console.WriteLine("[start] using the game server already at " + baseUrl);
		Console.WriteLine("[start] data folder " + dataDir);
		try { return Run(baseUrl, playerName); }
		finally { server?.Stop(); }
	}

	static bool ServerAnswers(string baseUrl)
	{
		using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
		try { return http.GetAsync(baseUrl + "/api/status").Result.IsSuccessStatusCode; }
		catch (Exception) { return false; }
	}

	static int Run(string baseUrl, string playerName)
	{
		RabbitNetwork.hostName = baseUrl;

		HostScenes.RegisterAll();
		string firstRoute = null, lastRoute = null, levelLoaded = null;
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			if (mode == LoadSceneMode.Single && scene.name != "Preload" && scene.name != "MainMenu") levelLoaded = scene.name;
		};
		bool listening = false;
		Func<bool> started = () =>
		{
			if (!listening && GameObject.Find("+Router") != null)
			{
				listening = true;
				Router.AddRouterEventsListener((o, e) =>
				{
					if (e.type != RouterEvent.Type.RouteStarted) return;
					firstRoute ??= e.newRouteCall.routeId;
					lastRoute = e.newRouteCall.routeId;
				});
			}
			return firstRoute != null || levelLoaded != null;
		};
		// The game mutes its log in GlobalSettings.Start; the player's console keeps it on.
		PlayerLoop.Updating += () => Debug.unityLogger.logEnabled = true;

		SceneManager.LoadScene("Preload");
		bool done = PlayerLoop.RunUntil(started, MaxFrames);
		Console.WriteLine(done
			? "[start] frame " + Time.frameCount + ": " + (firstRoute != null ? "route " + firstRoute + " started" : "level " + levelLoaded + " loaded")
			: "[start] no route started and no level loaded within " + MaxFrames + " frames");
		if (playerName == null || !done) return done ? 0 : 1;
		if (levelLoaded == null)
		{
			Console.WriteLine("[start] a player is saved already; the name is not entered");
			return 0;
		}

		// The player plays the onboarding level (its intro, then two seconds); winning it leads to CHOOSE_MEH_PANEL.
		// There the player picks the first skin and confirms, then types the name into INPUT_PANEL and confirms it.
		PlayerLoop.RunUntil(() => lastRoute == "INTRO_PANEL", MaxFrames);
		PlayerLoop.RunFrames(100);
		SingletonBase<Router>.Instance.StartRoute("CHOOSE_MEH_PANEL");
		ChooseMehPanel choose = Shown<ChooseMehPanel>();
		if (choose == null) return 1;
		choose.SkinPressed(1);
		choose.SelectPressed();
		InputPanel panel = Shown<InputPanel>();
		if (panel == null) return 1;
		Console.WriteLine("[start] entering the name " + playerName + " in INPUT_PANEL");
		lastRoute = null;
		panel.inputText.text = playerName;
		panel.SetUsername();
		bool routed = PlayerLoop.RunUntil(() => lastRoute == "MAIN_MENU" || lastRoute == "FAILURE_PANEL", MaxFrames);
		Console.WriteLine("[start] " + (routed ? "route " + lastRoute + " started" : "no route started") + "; user registered: "
			+ SingletonBase<ZenririoNetworkManager>.Instance.IsUserAvailable());
		return routed ? 0 : 1;
	}

	/// <summary>Runs frames until the panel of that class is shown and ready for the player.</summary>
	static T Shown<T>() where T : UIPanelBase
	{
		T panel = null;
		if (PlayerLoop.RunUntil(() => (panel = UnityEngine.Object.FindObjectOfType<T>()) != null && panel.PanelShownAndReady(), MaxFrames)) return panel;
		Console.WriteLine("[start] " + typeof(T).Name + " was not shown");
		return null;
	}
}
