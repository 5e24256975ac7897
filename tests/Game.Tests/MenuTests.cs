// Menu jobs (profile, rankings, trophies, settings, Facebook, messages, help, legacy account, debug panel)
// and the Router and Language rules they rest on. The jobs and the Router rules go through the host's panels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Messaging;
using Xunit;

public class MenuTests
{
	static T Child<T>(Component parent, params Type[] with) where T : Component
	{
		var go = new GameObject(typeof(T).Name, typeof(RectTransform));
		go.transform.SetParent(parent.transform);
		foreach (Type t in with) go.AddComponent(t);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>A fresh launch whose new player registers, then the main menu from the host's panels; the log is kept.</summary>
	static StateUser Registered(string prefix)
	{
		GameHost.Launch(uiRoot: false, before: () => Debug.Messages = new List<(LogType, string)>());
		StateUser me = GameHost.Register(GameHost.NewName(prefix));
		GameHost.Open("MAIN_MENU");
		return me;
	}

	static T Host<T>(string route) where T : Component => RouterLists.staticRoutes[route].route.GetComponent<T>();

	/// <summary>A control of the host's panel, by its object's name.</summary>
	static T Control<T>(Component panel, string name) where T : Component => panel.GetComponentsInChildren<T>(true).First(c => c.name == name);

	static void Press(Component panel, string button) => Control<Button>(panel, button).onClick.Invoke();

	static string Text(Component c) => c.GetComponent<TMP_Text>().text;

	static bool Focused(UIPanelBase p) => (bool)typeof(UIPanelBase).GetField("hasFocus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p);
	static bool Shown(UIPanelBase p) => p.gameObject.activeSelf && p.PanelShownAndReady() && Focused(p);

	/// <summary>Route ids the Router was asked to start, in order.</summary>
	static List<RouteCall> Started()
	{
		var list = new List<RouteCall>();
		Router.AddRouterEventsListener((s, e) => { if (e.type == RouterEvent.Type.RouteStarted) list.Add(e.newRouteCall); });
		return list;
	}

	static readonly HttpClient http = new HttpClient();

	/// <summary>A call to the server as another client of it would make (another player's device, or a look at the server's record).</summary>
	static JsonNode Server(HttpMethod method, string path, string token = null, object body = null)
	{
		var req = new HttpRequestMessage(method, GameHost.Server.BaseUrl + "/api/v1/" + path);
		req.Headers.Add("X-Api-Token", token ?? AppStateManager.Instance.GetUser().device.apiToken);
		if (body != null) req.Content = new StringContent(JsonSerializer.Serialize(body), System.Text.Encoding.UTF8, "application/json");
		return JsonNode.Parse(http.Send(req).Content.ReadAsStringAsync().Result);
	}

	/// <summary>Another player, on another device: registered, optionally linked to Facebook, with the first levels finished with all stars.</summary>
	static int Rival(string name, string country, string fbId, int levels, double time = 30.5)
	{
		JsonNode reg = Server(HttpMethod.Post, "registrations", "", new { registration = new { user = new { name, country_code = country, country_name = country }, device = new { device_type = "android" } } });
		string token = (string)reg["device"]["api_token"];
		int id = (int)reg["user"]["id"];
		if (fbId != null) Server(HttpMethod.Put, "users/" + id, token, new { user = new { fb_id = fbId } });
		Finish(token, levels, time);
		return id;
	}

	static void Finish(string token, int levels, double time = 30.5)
	{
		foreach (JsonNode play in Server(HttpMethod.Get, "level-plays", token)["level_plays"].AsArray().Take(levels))
			Server(HttpMethod.Put, "level-plays/" + play["id"], token, new { level_play = new { time, stars = new[] { true, true, true } } });
	}

	/// <summary>Names on the rows a ranked list shows, in order.</summary>
	static string[] Rows(RankedListWidget list) =>
		list.content.GetComponentsInChildren<RankedListEntry>().Select(e => e.nameText.text).Where(n => !string.IsNullOrEmpty(n)).ToArray();

	/// <summary>The achievements the +AchievementsManager prefab holds: one met after two deaths, one for finishing the last level.</summary>
	static void Trophies()
	{
		var go = new GameObject("+AchievementsManager");
		go.AddComponent<AchievementsManager>();
		// The deaths trophy's class is internal to the game, as its prefab entry is.
		var deaths = (AchievementBase)Child<RectTransform>(go.transform).gameObject.AddComponent(typeof(AchievementBase).Assembly.GetType("PlayerDeathsAchievement"));
		deaths.GetType().GetField("inID").SetValue(deaths, "deaths2");
		deaths.GetType().GetField("playerDeathsMax").SetValue(deaths, 2);
		deaths.rarity = AchievementRarity.Rare;
		deaths.title = "Clumsy";
		var summit = Child<LevelFinishedAchievement>(go.transform);
		summit.inID = "summit";
		summit.targetLevelName = "7_summit";
		summit.category = AchievementCategory.group2;
		summit.title = "Summit";
	}

	// ---- Router rules ----

	[Fact]
	public void RouterShowsFocusesAndGoesBack()
	{
		GameHost.Launch(uiRoot: false);
		PanelAnimationParam fadeIn = new PanelAnimationParam(PanelAnimationDirection.FadeIn), fadeOut = new PanelAnimationParam(PanelAnimationDirection.FadeOut);
		// A route started over a modal with nothing beneath it takes the modal's place.
		Router.Instance.StartRouteModal("DEBUG_PANEL");
		Assert.True(GameHost.Run(() => GameHost.Current == "DEBUG_PANEL", 600));
		Router.Instance.StartRoute("NOT_TALL_ENOUGH_PANEL", fadeIn, fadeOut);
		Assert.True(GameHost.Run(() => GameHost.Current == "NOT_TALL_ENOUGH_PANEL", 600));
		var first = Host<NotTallEnoughPanel>("NOT_TALL_ENOUGH_PANEL");
		var second = Host<DebugPanel>("DEBUG_PANEL");
		Assert.True(Shown(first));
		Assert.Equal(1f, first.GetComponent<CanvasGroup>().alpha);

		Router.Instance.StartRoute("DEBUG_PANEL", fadeIn, fadeOut);
		Assert.True(GameHost.Run(() => Shown(second) && !first.gameObject.activeSelf, 100));
		Assert.False(Focused(first));
		Assert.Equal("NOT_TALL_ENOUGH_PANEL", Router.Instance.GetLastRouteCall().routeId);

		// Escape reaches only the focused panel on top, which goes back one route.
		Input.SetKeyDown(KeyCode.Escape);
		Assert.True(GameHost.Run(() => Shown(first) && !second.gameObject.activeSelf, 100));
		Assert.Equal("NOT_TALL_ENOUGH_PANEL", GameHost.Current);
		Assert.Null(Router.Instance.GetLastRouteCall());
	}

	[Fact]
	public void RouterQueueAndHistory()
	{
		Registered("Router");
		// Routes of the main menu's panel group but the menu (on top) and the username dialog (which keeps the player until a name is accepted).
		string[] ids = RouterLists.staticRoutes.Where(r => r.Value.tag == RouteTypeTag.MAIN_MENU && r.Key != "MAIN_MENU" && r.Key != "USERNAME_DIALOG").Select(r => r.Key).Take(13).ToArray();
		UIPanelBase[] panels = ids.Select(id => Host<UIPanelBase>(id)).ToArray();
		var started = Started();

		// Requests made in one frame are queued and shown one after another, in order.
		foreach (string id in ids.Take(12)) Router.Instance.StartRoute(id);
		Assert.True(GameHost.Run(() => GameHost.Current == ids[11], 600));
		Assert.Equal(ids.Take(12), started.Select(c => c.routeId));
		Assert.Single(panels, p => p.gameObject.activeSelf);

		// The route on top is not started again, and going back from a route not on top is ignored.
		Router.Instance.StartRoute(ids[11]);
		Router.Instance.GoBack(ids[5]);
		PlayerLoop.RunFrames(5);
		Assert.Equal(12, started.Count);
		Assert.Equal(ids[11], GameHost.Current);

		// The history keeps the last ten routes: going back nine times reaches the third, and no further.
		for (int i = 11; i > 2; i--)
		{
			Router.Instance.GoBack(ids[i]);
			Assert.True(GameHost.Run(() => Shown(panels[i - 1]), 100), "back to " + ids[i - 1]);
		}
		Assert.Null(Router.Instance.GetLastRouteCall());

		// A modal opens over the current route without hiding it; going back only refocuses it.
		Router.Instance.StartRouteModal(ids[12]);
		Assert.True(GameHost.Run(() => Shown(panels[12]), 100));
		Assert.True(panels[2].gameObject.activeSelf);
		Router.Instance.GoBack(ids[12]);
		Assert.True(GameHost.Run(() => Shown(panels[2]) && !panels[12].gameObject.activeSelf, 100));

		// Going back from the only route left keeps the router working, and a repeated request among queued ones holds up none after it.
		Router.Instance.GoBack(ids[2]);
		PlayerLoop.RunFrames(5);
		Router.Instance.StartRoute(ids[3]);
		Router.Instance.StartRoute(ids[3]);
		Router.Instance.StartRoute(ids[4]);
		Assert.True(GameHost.Run(() => Shown(panels[4]), 100));
	}

	[Theory]
	[InlineData("HR", "no_such_key")]
	[InlineData("DE", "settings")]
	[InlineData(null, "settings")]
	public void LanguageFallback(string language, string key)
	{
		GameHost.NewLaunch();
		if (language != null)
		{
			Language.Init();
			Language.SetLanguage(language);
		}
		// No other language or text is put in: the marker shows where the text is missing.
		Assert.Equal("TRANSLATION_KEY_NOT_DEFINED", Language.T(key));
		Language.SetLanguage("HR");
		Assert.Equal(language == null ? "TRANSLATION_KEY_NOT_DEFINED" : "Postavke", Language.T("settings"));
	}

	// ---- jobs ----

	[Fact]
	public void MainMenuHub()
	{
		Registered("Hub");
		Assert.Equal(AppStateManager.Instance.GetInventory().cSoft.amount.ToString(), Host<MainPanel>("MAIN_MENU").goldWidget.text.text);
		var buttons = new[] { ("StoryButton", "FIRST_TIME"), ("WholeStoryButton", "FIRST_TIME"), ("ArenaButton", "NOT_TALL_ENOUGH_PANEL"),
			("ProfileButton", "PROFILE_PANEL"), ("TrophyButton", "PROFILE_PANEL"), ("achievementsGroup", "PROFILE_PANEL"), ("DailyRewardWidget", "DAILY_REWARD_PANEL"),
			("DailyChallengeWidget", "DAILY_CHALLENGES_PANEL"), ("ShopButton", "SHOP_PANEL"), ("SettingsButton", "SETTINGS_PANEL_NEW"), ("MessagesButton", "MESSAGES_PANEL") };
		foreach ((string button, string route) in buttons)
		{
			GameHost.Open("MAIN_MENU");
			Press(Host<MainPanel>("MAIN_MENU"), button);
			Assert.True(GameHost.Run(() => GameHost.Current == route, 300), button);
		}
		// The daily box's gold reaches the widget.
		GameHost.Open("MAIN_MENU");
		Assert.Equal(AppStateManager.Instance.GetInventory().cSoft.amount.ToString(), Host<MainPanel>("MAIN_MENU").goldWidget.text.text);
		Assert.NotEqual("500", Host<MainPanel>("MAIN_MENU").goldWidget.text.text);
	}

	[Fact]
	public void Settings()
	{
		Registered("Set");
		Press(Host<MainPanel>("MAIN_MENU"), "SettingsButton");
		Assert.True(GameHost.Run(() => GameHost.Current == "SETTINGS_PANEL_NEW", 300));
		var panel = Host<SettingsPanelNEW>("SETTINGS_PANEL_NEW");
		Assert.Equal(("Nobody expects", "Spanish inquisition"), (Text(panel.title), Text(panel.footer)));
		Assert.True(panel.notificationsButtonImages.options[1].activeSelf);

		// The language tab; the switch reaches every shown text at once.
		Press(panel, "LanguageButton");
		Assert.Equal("Language", Text(panel.title));
		Press(panel, "CroatianButton");
		Assert.Equal("Jezik", Text(panel.title));
		Press(panel, "MainButton");
		Assert.Equal(("Nitko ne ocekuje", "Spanjolsku inkviziciju"), (Text(panel.title), Text(panel.footer)));
		Press(panel, "EnglishButton");
		Assert.Equal("Nobody expects", Text(panel.title));

		// Notifications: the device put is sent, and the local flag follows the server's answer.
		Press(panel, "NotificationsButton");
		Assert.True(panel.processingDialog.activeSelf);
		Assert.True(GameHost.Run(() => !panel.processingDialog.activeSelf, 100));
		Assert.False(AppStateManager.Instance.GetUser().device.notificationsEnabled);
		Assert.True(panel.notificationsButtonImages.options[0].activeSelf);
		Assert.False((bool)Server(HttpMethod.Get, "devices/" + AppStateManager.Instance.GetUser().device.id)["notifications_enabled"]);

		// Sound and music toggles and sliders: flags and volumes to PlayerPrefs, volumes to the mixer.
		Toggle fx = Control<Toggle>(panel, "SoundToggle"), music = Control<Toggle>(panel, "MusicToggle");
		Assert.True(fx.isOn && music.isOn);
		fx.isOn = false;
		music.isOn = false;
		Assert.Equal(0, PlayerPrefs.GetInt("Sounds"));
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Assert.False(DataStructures.settingsController.musicEnabled);

		Slider musicSlider = Control<Slider>(panel, "MusicSlider"), fxSlider = Control<Slider>(panel, "SoundSlider");
		Assert.Equal(5f, musicSlider.value);
		musicSlider.value = 7;
		fxSlider.value = 0;
		Assert.True(SoundManager.Instance.musicMixer.GetFloat("MusicGroupVolume", out float musicDb));
		Assert.Equal(20f * Mathf.Log10(0.7f), musicDb, 3);
		Assert.True(SoundManager.Instance.musicMixer.GetFloat("FxGroupVolume", out float fxDb));
		Assert.Equal(-144f, fxDb);
		Assert.Equal(0.7f, PlayerPrefs.GetFloat("MusicVolume"), 3);
		Assert.Equal(0f, PlayerPrefs.GetFloat("SoundsVolume"));
		Assert.Equal(1, PlayerPrefs.GetInt("Music"));
		Assert.True(music.isOn == false && DataStructures.settingsController.musicEnabled);
		Assert.Equal("7", Text(Control<MusicSliderWidget>(panel, "MusicSlider").numText));
	}

	[Fact]
	public void DebugPanelActions()
	{
		Registered("Dbg");
		var menu = Host<MainPanel>("MAIN_MENU");
		PlayerLoop.RunFrames(30);

		// One tap too many cancels the opening; exactly four quick taps after the first open the panel over the menu.
		for (int i = 0; i < 6; i++) { Press(menu, "DebugButton"); PlayerLoop.RunFrame(); }
		PlayerLoop.RunFrames(40);
		Assert.Equal("MAIN_MENU", GameHost.Current);
		for (int i = 0; i < 5; i++) { Press(menu, "DebugButton"); PlayerLoop.RunFrame(); }
		Assert.True(GameHost.Run(() => GameHost.Current == "DEBUG_PANEL", 60));
		Assert.True(menu.gameObject.activeSelf);

		var debug = Host<DebugPanel>("DEBUG_PANEL");
		debug.OnHRPressed();
		Assert.Equal("Zatvara se za", Text(menu.arenaStatusText));
		debug.OnENPressed();
		Assert.Equal("Closing in", Text(menu.arenaStatusText));

		// Every level unlocked; the progress deleted (the levels lock again) and brought back.
		LevelDataEntry summit = Data.GetLevelDataEntry("7_summit");
		Assert.True(Data.GetLevelDynamicData(summit).locked);
		debug.UnlockAllLevels();
		Assert.All(Data.GetLevelDataList(), l => Assert.False(Data.GetLevelDynamicData(l).locked));
		debug.DeleteProgressTest(true);
		Assert.True(Data.GetProgressDeleted() && Data.GetLevelDynamicData(summit).locked);
		debug.DeleteProgressTest(false);
		Assert.False(Data.GetProgressDeleted() || Data.GetLevelDynamicData(summit).locked);

		// Coins and helium go to the wallet, which the menu's gold shows; the gold trophy they complete is reset.
		StateInventory wallet = AppStateManager.Instance.GetInventory();
		(int soft, int hard) = (wallet.cSoft.amount, wallet.cHard.amount);
		debug.OnGetCoins();
		debug.OnGetHelium();
		PlayerLoop.RunFrames(2);
		Assert.Equal((soft + 1000, hard + 100), (wallet.cSoft.amount, wallet.cHard.amount));
		Assert.Equal((soft + 1000).ToString(), menu.goldWidget.text.text);
		Assert.True(AchievementsManager.Instance.GetAllCompleted() > 0);
		debug.ResetAchievementsPressed();
		Assert.Equal(0, AchievementsManager.Instance.GetAllCompleted());

		// Deleting the data forgets the saved player.
		debug.DeleteData();
		Assert.Equal((0, null), (AppStateManager.Instance.GetUser().id, AppStateManager.Instance.GetUser().name));

		Router.Instance.GoBack("DEBUG_PANEL");
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU" && !debug.gameObject.activeSelf, 60));
	}

	[Fact]
	public void HelpAndTutorial()
	{
		Registered("Help");
		var started = Started();

		// A help dialog shows the text its option names and closes back.
		GameHost.Open("FIRST_TIME");
		GameHost.Open("HELP_DIALOG", HelpDialogOptions.SpaceArena);
		var help = Host<HelpDialog>("HELP_DIALOG");
		Assert.StartsWith("Nam eget iaculis", Text(help.helpContent.transform));
		help.OnCloseClick();
		Assert.True(GameHost.Run(() => GameHost.Current == "FIRST_TIME" && !help.gameObject.activeSelf, 60));

		// Declining the tutorial marks it done and leads to the first level's card.
		Assert.False(Data.GetFirstTutorialFinished());
		Host<FirstTimeTutorialPanel>("FIRST_TIME").NoPressed();
		Assert.True(GameHost.Run(() => GameHost.Current == "FIRST_TIME_AFTER", 60));
		Assert.True(Data.GetFirstTutorialFinished());
		Host<FirstTimeAfterPanel>("FIRST_TIME_AFTER").OKPressed();
		Assert.True(GameHost.Run(() => GameHost.Current == "LEVEL_INFO", 300));
		Assert.Equal("0_tutorial", ((ParamUILevelInfo)started.Last().param).level.levelName);

		// Accepting it plays the tutorial level.
		GameHost.Open("FIRST_TIME");
		Host<FirstTimeTutorialPanel>("FIRST_TIME").YesPressed();
		Assert.True(GameHost.Run(() => LoadManager.Instance.currentSceneData.levelSettings?.levelName == "0_tutorial", 300));
		Assert.True(LoadManager.Instance.currentSceneData.levelData.isTutorial);
	}

	[Fact]
	public void AchievementsAndTrophies()
	{
		string dir = GameHost.NewDir();
		GameHost.Launch(dir, before: Trophies);
		var shown = new List<AchievementBase>();
		UIRoot.AddUIListener((s, e) => { if (e.eventType == UIEvent.Type.ShowAchievementCompleted) shown.Add(((AchievementOverlayParam)e.param).achievement); });
		PlayerLoop.RunFrame();
		AchievementsManager trophies = AchievementsManager.Instance;
		Assert.Equal(2, trophies.GetAllCount());

		// Met during a level, the trophy is buffered; it completes, with its overlay, when the level ends.
		for (int i = 0; i < 2; i++) EventManager.Instance.SendPlayerEvent(new PlayerEvent(PlayerEvent.Type.PlayerDied, i));
		Assert.Equal(1, PlayerPrefs.GetInt("AchievementBuffer.deaths2"));
		Assert.Equal(0, trophies.GetAllCompleted());
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelLost));
		Assert.Equal("Clumsy", shown.Single().title);
		Assert.Equal(1, trophies.GetAllCompleted());
		Assert.Equal(1, trophies.GetRareCompleted());

		// Kept on the device: the next start counts it as done and shows no overlay again.
		GameHost.Launch(dir, before: Trophies);
		PlayerLoop.RunFrame();
		Assert.Equal(1, AchievementsManager.Instance.GetAllCompleted());
		Assert.True(AchievementsManager.Instance.GetAchievementList().Single(a => a.title == "Clumsy").Completed());
		Assert.False(AchievementsManager.Instance.GetAchievementList().Single(a => a.title == "Summit").Completed());

		// Met in a level that the app left before the level ended: the next start finishes it and counts it as done.
		PlayerPrefs.SetInt("AchievementBuffer.summit", 1);
		PlayerPrefs.Save();
		GameHost.Launch(dir, before: Trophies);
		PlayerLoop.RunFrame();
		Assert.Equal(2, PlayerPrefs.GetInt("AchievementBuffer.summit"));
		Assert.Equal(2, AchievementsManager.Instance.GetAllCompleted());
	}

	[Fact]
	public void Profile()
	{
		StateUser me = Registered("Prof");
		Finish(null, 1);
		for (int i = 0; i < 3; i++) Data.IncrementCarrots();
		Data.IncrementRespawn();
		Press(Host<MainPanel>("MAIN_MENU"), "ProfileButton");
		Assert.True(GameHost.Run(() => GameHost.Current == "PROFILE_PANEL", 300));
		var profile = Host<ProfilePanel>("PROFILE_PANEL");
		StateUser now = AppStateManager.Instance.GetUser();
		Assert.Equal((me.name, "01", now.xpPoints + " XP"), (profile.GetComponentInChildren<PlayerNameWidget>().text.text,
			profile.GetComponentInChildren<PlayerLevelWidget>().text.text, profile.GetComponentInChildren<PlayerXPWidget>().text.text));
		Assert.True(profile.bioTabActivate[0].activeSelf && !profile.operaTabActivate[0].activeSelf);
		Assert.Equal(new[] { "3", "1", "0" }, new[] { profile.carrotsCollected.text, profile.respawns.text, profile.deaths.text });
		Assert.Equal("0 friends in game. :(", profile.friendsText.text);

		// Trophies: the totals, then one group for each category, holding a card for each trophy.
		Press(profile, "TrophiesButton");
		Assert.True(profile.trophiesTabActivate[0].activeSelf && !profile.bioTabActivate[0].activeSelf);
		int count = AchievementsManager.Instance.GetAllCount();
		Assert.Equal(count.ToString(), profile.groupsContent.GetComponentInChildren<TrophiesTitleGroup>().total.text);
		Assert.Equal(Enum.GetValues(typeof(AchievementCategory)).Length, profile.groupsContent.GetComponentsInChildren<TrophiesGroup>().Length);
		Assert.Equal(count, profile.groupsContent.GetComponentsInChildren<TrophiesGroupHorizontalEntry>().Sum(r => (r.first != null ? 1 : 0) + (r.second != null ? 1 : 0)));

		// The level points tab fetches the level-total ranking: the player's row carries the finished level's 25 points.
		Press(profile, "OperaButton");
		RankedListWidget levels = profile.operaTabActivate[0].GetComponent<LeaderboardPointsGroup>().rankedListWidget;
		Assert.True(GameHost.Run(() => Rows(levels).Contains(me.name), 100));
		Assert.Equal("25", levels.playerEntry.pointsText.text);

		// The arena tab: the history (the player has finished no arena) and the arena points ranking.
		Press(profile, "ArenaButton");
		Press(profile, "HistoryButton");
		Transform history = profile.arenaHistoryActivate[0].transform;
		Assert.True(GameHost.Run(() => history.Find("NoArenas").gameObject.activeSelf, 100));
		Assert.False(history.Find("Loading").gameObject.activeSelf);
		Press(profile, "PointsButton");
		RankedListWidget arena = profile.arenaPointsActivate[0].GetComponent<LeaderboardPointsGroup>().rankedListWidget;
		Assert.True(GameHost.Run(() => Rows(arena).Contains(me.name), 100));
		Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
	}

	[Fact]
	public void LeaderboardsAndRankings()
	{
		string far = GameHost.NewName("Far"), pal = GameHost.NewName("Pal");
		Rival(far, "DE", null, 8);
		Rival(pal, "US", "fb" + pal, 4);
		StateUser me = Registered("Lead");
		SPFacebook.SetSignedInUser(new FB_UserInfo("fb" + me.name, "Lead", "Tester"), new FB_UserInfo("fb" + pal, "Pal", "Friend"));
		bool? connected = null;
		FacebookManager.Instance.LoginFacebook(ok => connected = ok);
		Assert.True(GameHost.Run(() => connected != null, 100) && connected.Value);

		// The player's own standing in each scope, as the menu asks for it.
		StateTemporary temp = AppStateManager.Instance.GetStateTemporary();
		bool updated = false;
		temp.AddUserRankingsUpdateListener((a, l, b) => updated = true);
		temp.UpdateUserRanks();
		Assert.True(GameHost.Run(() => updated, 100));
		foreach (var scope in new[] { temp.levelRanks.global, temp.levelRanks.country, temp.levelRanks.friends })
			Assert.Equal(me.id, scope.Single().id);
		Assert.Equal(2, temp.levelRanks.friends[0].rank);
		Assert.True(temp.levelRanks.country[0].rank < temp.levelRanks.global[0].rank);

		// The profile's level points lists, scope by scope: the world, the player's country, the player's Facebook friends.
		GameHost.Open("PROFILE_PANEL", new ProfilePanelParams { tab = ProfilePanelTabType.Opera });
		var points = Host<ProfilePanel>("PROFILE_PANEL").operaTabActivate[0].GetComponent<LeaderboardPointsGroup>();
		RankedListWidget list = points.rankedListWidget;
		Assert.True(GameHost.Run(() => Rows(list).Contains(me.name), 100));
		Assert.Contains(far, Rows(list));
		Assert.True(points.globalButton.activeSelf);

		points.GoToRankScope((int)RankScope.Country);
		Assert.True(GameHost.Run(() => !Rows(list).Contains(far), 100));
		Assert.Contains(me.name, Rows(list));
		Assert.Contains(pal, Rows(list));
		Assert.True(points.countryButton.activeSelf && !points.globalButton.activeSelf);

		points.GoToRankScope((int)RankScope.Friends);
		Assert.True(GameHost.Run(() => Rows(list).SequenceEqual(new[] { pal, me.name }), 100));
		Assert.Equal(pal, points.bestPlayerName.text);
		Assert.False(list.facebookButton.activeSelf);
	}

	[Fact]
	public void PushNotificationsAndMessages()
	{
		StateUser me = Registered("Push");
		Finish(null, 1);
		var started = Started();

		// The inbox shows the synced messages (the daily reward's) and marks them read on the server.
		GameHost.Open("MESSAGES_PANEL");
		var inbox = Host<MessagesPanel>("MESSAGES_PANEL");
		MessagesEntry[] Entries() => inbox.computerGroup.content.GetComponentsInChildren<MessagesEntry>();
		Assert.Equal("Daily reward", Entries().Single().titleText.text);
		PlayerLoop.RunFrames(2);
		Assert.All(Server(HttpMethod.Get, "notifications/?page_size=20&page=1")["notifications"].AsArray(), n => Assert.True((bool)n["read"]));

		// Someone beats the player's time: the server tells the player, and a push arrives while the inbox is open.
		Rival(GameHost.NewName("Fast"), "US", null, 1, 20.0);
		JsonNode news = Server(HttpMethod.Get, "notifications/?page_size=20&page=1")["notifications"][0];
		Assert.Equal("level_rank_change", (string)news["type"]);
		var push = new FirebaseMessage { Data = { ["id"] = news["id"].ToString(), ["type"] = "level_rank_change", ["level_id"] = news["metadata"]["level"]["id"].ToString() } };
		FirebaseMessaging.RaiseMessageReceived(push);
		PlayerLoop.RunFrames(5);
		Assert.Single(Entries());

		// The list is refreshed once the inbox is left.
		inbox.GoBack();
		Assert.True(GameHost.Run(() => AppStateManager.Instance.GetNotificationList().GetNotificationById((int)news["id"]) != null, 100));
		Assert.False(AppStateManager.Instance.GetNotificationList().GetNotificationById((int)news["id"]).read);

		// Opening the push leads to the level's card, from the notification, and marks it read.
		push.NotificationOpened = true;
		FirebaseMessaging.RaiseMessageReceived(push);
		Assert.True(GameHost.Run(() => GameHost.Current == "LEVEL_INFO", 300));
		Assert.True(GameHost.Run(() => (bool)Server(HttpMethod.Get, "notifications/?page_size=20&page=1")["notifications"][0]["read"], 100));
		var card = (ParamUILevelInfo)started.Last(c => c.routeId == "LEVEL_INFO").param;
		Assert.True(card.fromNotification);
		Assert.Equal("0_tutorial", card.level.levelName);

		// A start opened from a push whose message the synced page does not hold leads to the level's card, from the push.
		push.Data["id"] = ((int)news["id"] + 1000).ToString();
		GameHost.NewLaunch(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
		bool opened = false;
		Assert.True(GameHost.Boot(() =>
		{
			if (!opened && UnityEngine.Object.FindObjectOfType<AppStateManager>()?.GetUser().id == me.id) { FirebaseMessaging.RaiseMessageReceived(push); opened = true; }
			return GameHost.Current != null;
		}, 600));
		Assert.Equal("LEVEL_INFO", GameHost.Current);
		Assert.True(((ParamUILevelInfo)Router.Instance.GetCurrentRouteCall().param).fromNotification);
	}

	[Fact]
	public void UsernameChangeAndLegacyHighscores()
	{
		GameHost.Launch(uiRoot: false);
		RabbitNetworkManager legacy = RabbitNetworkManager.Instance;
		GameHost.Open("NOT_TALL_ENOUGH_PANEL");
		var next = Host<ArenaUnlocked>("ARENA_UNLOCKED");
		var dialog = Host<UsernameDialog>("USERNAME_DIALOG");
		Router.Instance.StartRouteModal("USERNAME_DIALOG");
		Assert.True(GameHost.Run(() => Shown(dialog), 60));

		// Until a name is accepted the dialog cannot be left; the route asked for is kept for later.
		Router.Instance.StartRoute("ARENA_UNLOCKED");
		PlayerLoop.RunFrames(5);
		Assert.Equal("USERNAME_DIALOG", GameHost.Current);
		dialog.SetUsername("ab");
		Assert.Equal("Username must be at least 3 characters long", dialog.errorText.text);

		// A new guest account on the legacy host, which registers the live account of the same name too.
		string name = GameHost.NewName("Old");
		PlayerLoop.RunFrames(30);
		dialog.SetUsername(name);
		Assert.True(GameHost.Run(() => Shown(next), 100));
		Assert.Equal(name, legacy.player.name);
		Assert.True(GameHost.Run(() => AppStateManager.Instance.GetUser().name == name, 100));

		// A rename is allowed once a day.
		NetworkCanChangeUsername CanChange()
		{
			NetworkCanChangeUsername answer = null;
			legacy.CanChangeName((err, r) => answer = (NetworkCanChangeUsername)r);
			Assert.True(GameHost.Run(() => answer != null, 60));
			return answer;
		}
		Assert.True(CanChange().canChange);
		Router.Instance.StartRouteModal("USERNAME_DIALOG", new GoBackTo("ARENA_UNLOCKED"));
		Assert.True(GameHost.Run(() => Shown(dialog), 60));
		Assert.Equal("Enter new nick:", dialog.upperText.text);
		PlayerLoop.RunFrames(30);
		dialog.SetUsername(name);
		Assert.Equal("You must change your name", dialog.errorText.text);
		string renamed = GameHost.NewName("New");
		// A rename that the host does not take keeps the dialog open with an error.
		string token = legacy.player.authToken;
		legacy.player.authToken = "unknown";
		PlayerLoop.RunFrames(30);
		dialog.SetUsername(renamed);
		Assert.True(GameHost.Run(() => dialog.errorText.text == "An error occured, please try again.", 100));
		PlayerLoop.RunFrames(10);
		Assert.True(Shown(dialog));
		legacy.player.authToken = token;
		PlayerLoop.RunFrames(30);
		dialog.SetUsername(renamed);
		Assert.True(GameHost.Run(() => Shown(next) && !dialog.gameObject.activeSelf, 100));
		Assert.Equal(renamed, legacy.player.name);
		NetworkCanChangeUsername wait = CanChange();
		Assert.False(wait.canChange);
		Assert.InRange(wait.time, 86000, 86400);
		// A rename opened elsewhere and left by tapping outside goes back there, not to the route kept at sign-in.
		GameHost.Open("NOT_TALL_ENOUGH_PANEL");
		Router.Instance.StartRouteModal("USERNAME_DIALOG", true);
		Assert.True(GameHost.Run(() => Shown(dialog), 60));
		dialog.OnBackgroundClick();
		Assert.True(GameHost.Run(() => !dialog.gameObject.activeSelf, 100));
		PlayerLoop.RunFrames(30);
		Assert.Equal("NOT_TALL_ENOUGH_PANEL", GameHost.Current);

		// Legacy highscores: a finished run counts 100 and 50 a star for the renamed player.
		string err = "";
		legacy.CreateGame(new NetworkLevelBase { name = "1_meadow", winTime = 31.5f, star1 = true }, (e, r) => err = e);
		Assert.True(GameHost.Run(() => err == null, 60));
		NetworkHighscoreList scores = null;
		legacy.GetHighscores(10, 5, (e, r) => scores = (NetworkHighscoreList)r);
		Assert.True(GameHost.Run(() => scores != null, 60));
		Assert.Equal(150f, scores.list.Single(row => row.name == renamed).points);
		Assert.Equal(150f, legacy.player.Levels.Sum(l => 100 + (l.star1 ? 50 : 0)));
	}

	[Fact]
	public void FacebookConnectFriendsAndRestore()
	{
		string mate = GameHost.NewName("Mate");
		Rival(mate, "US", "fb" + mate, 0);
		StateUser first = Registered("Fb");
		Finish(null, 2);
		string fb = "fb" + first.name;
		GameHost.Open("CONNECT_FACEBOOK_PANEL");
		var connect = Host<ConnectFacebookPanel>("CONNECT_FACEBOOK_PANEL");
		var menu = Host<MainPanel>("MAIN_MENU");

		// Connecting stores the Facebook id on the player and turns the Facebook friends into game friends.
		SPFacebook.SetSignedInUser(new FB_UserInfo(fb, "Fb", "Player"), new FB_UserInfo("fb" + mate, "Mate", "Friend"), new FB_UserInfo("fbNobody", "No", "Player"));
		connect.FacebookPressed();
		Assert.True(GameHost.Run(() => Shown(menu), 100));
		Assert.True(FacebookManager.Instance.IsFacebookLoggedIn());
		Assert.Equal(fb, (string)Server(HttpMethod.Get, "users/" + first.id)["fb_id"]);
		Assert.Equal(mate, AppStateManager.Instance.GetUser().friends.Single().name);

		// On a new device, a new player signs in with that Facebook account: asked, the player restores the old account.
		StateUser second = Registered("Fresh");
		var detected = Host<UserDetectedPanel>("USER_DETECTED_PANEL");
		SPFacebook.SetSignedInUser(new FB_UserInfo(fb, "Fb", "Player"));
		bool? restored = null;
		FacebookManager.Instance.LoginFacebook(ok => restored = ok);
		Assert.True(GameHost.Run(() => Shown(detected), 100));
		Assert.Equal(first.name, detected.oldName.text);
		Assert.Equal(second.name, detected.currentName.text);
		Assert.Equal("", (string)Server(HttpMethod.Get, "users/" + second.id)["fb_id"]);

		detected.UseOldPressed();
		Assert.True(GameHost.Run(() => !InputManager.uiInputDisabled, 100));
		detected.ProceedPressed();
		Assert.True(GameHost.Run(() => restored != null, 1000));
		Assert.True(restored.Value);
		// The empty route put the menu's panels away; the main menu is shown anew.
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU" && Shown(Host<MainPanel>("MAIN_MENU")), 300));
		StateUser now = AppStateManager.Instance.GetUser();
		Assert.Equal(first.id, now.id);
		Assert.Equal(first.name, now.name);
		Assert.Equal(2, AppStateManager.Instance.GetLevelPlayList().levelPlays.Count(p => p.time > 0));
		Assert.Equal(first.id, (int)Server(HttpMethod.Get, "users/" + first.id)["id"]);
	}
}
