// Menu jobs (profile, rankings, trophies, settings, Facebook, messages, help, legacy account, debug panel)
// and the Router and Language rules they rest on. Panels are made as a scene would hold them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Firebase.Messaging;
using Xunit;

public class MenuTests
{
	static int made;
	static string NewName(string prefix) => prefix + (DateTime.UtcNow.Ticks / 10000 % 10000000) + made++;

	/// <summary>What the Preload scene and the prefabs hold: camera, LevelSettings, UI root, InitManager, and the singletons' sibling parts.</summary>
	static SoundManager Preload(Action before = null, string dataDir = null)
	{
		GameHost.NewLaunch(dataDir);
		// Plug-in events outlive the objects of earlier launches; a new process starts without them.
		foreach (Type t in new[] { typeof(SPFacebook), typeof(FirebaseMessaging), typeof(GameCenterManager) })
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
				f.SetValue(null, null);
		SPFacebook.SetSignedInUser(null);
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("LevelSettings") { tag = TAGS.LEVEL_SETTINGS }.AddComponent<LevelSettings>();
		var root = new GameObject("+UIRoot");
		root.SetActive(false);
		root.AddComponent<UIRoot>().myCanvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
		root.SetActive(true);
		before?.Invoke();
		new GameObject("+InitManager").AddComponent<InitManager>();
		// What the prefabs hold beside their singletons: the mixer and the music manager, the lifecycle managers.
		SoundManager sm = SoundManager.Instance;
		sm.musicMixer = new AudioMixer();
		sm.gameObject.AddComponent<MusicManager>();
		foreach (Type t in new[] { typeof(LevelLifecycleManager), typeof(MenuLifecycleManager), typeof(AppLifecycleManager) }) EventManager.Instance.gameObject.AddComponent(t);
		PlayerLoop.RunFrames(2);
		return sm;
	}

	/// <summary>A new player registered through the network manager, with the start sync done.</summary>
	static StateUser Player(string name)
	{
		ZenririoNetworkManager.Instance.Register(name);
		// The sync ends by sending the push token, which turns the device's notifications on.
		Assert.True(GameHost.Run(() => AppStateManager.Instance.GetUser().device.notificationsEnabled, 300));
		PlayerLoop.RunFrames(3);
		return AppStateManager.Instance.GetUser();
	}

	/// <summary>A routed panel on its own object: the panel, a CanvasGroup, UIPanelAnimation and Route, registered.</summary>
	static T Panel<T>(string id, PanelAnimationDirection show = PanelAnimationDirection.Instant) where T : UIPanelBase
	{
		var go = new GameObject(id, typeof(RectTransform), typeof(CanvasGroup));
		go.SetActive(false);
		T panel = go.AddComponent<T>();
		var anim = go.AddComponent<UIPanelAnimation>();
		anim.defaultShow = new PanelAnimationParam(show);
		anim.defaultHide = new PanelAnimationParam(PanelAnimationParam.InverseDirection(show));
		var route = go.AddComponent<Route>();
		route.id = id;
		route.InitAndRegister();
		return panel;
	}

	static T Child<T>(Component parent, params Type[] with) where T : Component
	{
		var go = new GameObject(typeof(T).Name, typeof(RectTransform));
		go.transform.SetParent(parent.transform);
		foreach (Type t in with) go.AddComponent(t);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>Wires a component as its prefab would: each empty reference gets an object of its type on a child
	/// (game widgets wired the same way, a few levels deep), each empty serialisable setting its defaults.</summary>
	static T Wire<T>(T c, int depth = 4) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type t = f.FieldType;
			object v = f.GetValue(c);
			if (v is UnityEngine.Object o ? o != null : v != null) continue;
			if (t == typeof(GameObject)) v = Child<RectTransform>(c).gameObject;
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !typeof(UIPanelBase).IsAssignableFrom(t) && (depth > 0 || Engine(t)))
			{
				var go = new GameObject(f.Name, typeof(RectTransform));
				go.transform.SetParent(c.transform);
				go.SetActive(false);
				Component added = go.GetComponent(t) ?? go.AddComponent(t);
				if (!Engine(t)) Wire(added, depth - 1);
				go.SetActive(true);
				v = added;
			}
			else if (t.IsClass && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
			else continue;
			f.SetValue(c, v);
		}
		return c;
	}

	static bool Engine(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");

	static TranslationText Translated(Component parent, string key = "key")
	{
		var t = Child<TranslationText>(parent, typeof(TextMeshProUGUI));
		t.translationKey = key;
		return t;
	}

	static string Text(Component c) => c.GetComponent<TMP_Text>().text;

	static bool Focused(UIPanelBase p) => (bool)typeof(UIPanelBase).GetField("hasFocus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p);
	static bool Shown(UIPanelBase p) => p.gameObject.activeSelf && p.PanelShownAndReady() && Focused(p);
	static string Current => Router.Instance.GetCurrentRouteCall()?.routeId;

	static void Start(string route, object param = null)
	{
		Router.Instance.StartRoute(route, param);
		Assert.True(GameHost.Run(() => Current == route, 200), "route " + route + " not shown");
	}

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

	// ---- issue 8, Router rules ----

	[Fact]
	public void RouterShowsFocusesAndGoesBack()
	{
		GameHost.NewLaunch();
		var first = Panel<NotTallEnoughPanel>("NOT_TALL_ENOUGH_PANEL", PanelAnimationDirection.FadeIn);
		var second = Panel<DebugPanel>("DEBUG_PANEL", PanelAnimationDirection.FadeIn);

		Router.Instance.StartRoute("NOT_TALL_ENOUGH_PANEL");
		Assert.True(GameHost.Run(() => Shown(first), 100));
		Assert.Equal(1f, first.GetComponent<CanvasGroup>().alpha);

		Router.Instance.StartRoute("DEBUG_PANEL");
		Assert.True(GameHost.Run(() => Shown(second) && !first.gameObject.activeSelf, 100));
		Assert.False(Focused(first));
		Assert.Equal("NOT_TALL_ENOUGH_PANEL", Router.Instance.GetLastRouteCall().routeId);

		// Escape reaches only the focused panel on top, which goes back one route.
		Input.SetKeyDown(KeyCode.Escape);
		Assert.True(GameHost.Run(() => Shown(first) && !second.gameObject.activeSelf, 100));
		Assert.Equal("NOT_TALL_ENOUGH_PANEL", Current);
		Assert.Null(Router.Instance.GetLastRouteCall());
	}

	[Fact]
	public void RouterQueueAndHistory()
	{
		GameHost.NewLaunch();
		string[] ids = RouterLists.staticRoutes.Keys.Take(13).ToArray();
		var panels = ids.Select(id => Panel<UIPanelBase>(id)).ToArray();
		var started = Started();

		// Requests made in one frame are queued and shown one after another, in order.
		foreach (string id in ids.Take(12)) Router.Instance.StartRoute(id);
		Assert.True(GameHost.Run(() => Current == ids[11], 100));
		Assert.Equal(ids.Take(12), started.Select(c => c.routeId));
		Assert.Single(panels, p => p.gameObject.activeSelf);

		// The route on top is not started again, and going back from a route not on top is ignored.
		Router.Instance.StartRoute(ids[11]);
		Router.Instance.GoBack(ids[5]);
		PlayerLoop.RunFrames(5);
		Assert.Equal(12, started.Count);
		Assert.Equal(ids[11], Current);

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
	public void Settings()
	{
		SoundManager sound = Preload();
		Player(NewName("Set"));
		var panel = Panel<SettingsPanelNEW>("SETTINGS_PANEL_NEW");
		panel.title = Translated(panel);
		panel.footer = Translated(panel);
		panel.processingDialog = Child<RectTransform>(panel).gameObject;
		SingleObjectActivateWidget Options()
		{
			var w = Child<SingleObjectActivateWidget>(panel);
			w.options = new List<GameObject> { Child<RectTransform>(w).gameObject, Child<RectTransform>(w).gameObject };
			return w;
		}
		panel.notificationsButtonImages = Options();
		panel.notificationsButtonTexts = Options();
		panel.tabGroups.Add(new SettingsPanelNEW.TabHolder { tab = SettingsPanelNEW.SettingsTab.Main, titleKey = "settings_main_title", footerKey = "settings_main_footer", tabHolder = Child<RectTransform>(panel).gameObject });

		Start("SETTINGS_PANEL_NEW", new SettingsPanelParam { tab = SettingsPanelNEW.SettingsTab.Main });
		PlayerLoop.RunFrames(2);
		Assert.Equal("Nobody expects", Text(panel.title));
		Assert.True(panel.notificationsButtonImages.options[1].activeSelf);

		// The language switch reaches every shown TranslationText at once.
		panel.OnHRPressed();
		Assert.Equal("Nitko ne ocekuje", Text(panel.title));
		Assert.Equal("Spanjolsku inkviziciju", Text(panel.footer));
		panel.OnENPressed();
		Assert.Equal("Nobody expects", Text(panel.title));

		// Notifications: the device put is sent, and the local flag follows the server's answer.
		panel.EnableNotificationsPressed();
		Assert.True(panel.processingDialog.activeSelf);
		Assert.True(GameHost.Run(() => !panel.processingDialog.activeSelf, 100));
		Assert.False(AppStateManager.Instance.GetUser().device.notificationsEnabled);
		Assert.True(panel.notificationsButtonImages.options[0].activeSelf);
		Assert.False((bool)Server(HttpMethod.Get, "devices/" + AppStateManager.Instance.GetUser().device.id)["notifications_enabled"]);

		// Sound and music toggles and sliders, wired as in the panel: flags and volumes to PlayerPrefs, volumes to the mixer.
		C Control<C, W>(Action<C, W> wire) where C : Component where W : Component
		{
			var go = new GameObject(typeof(W).Name, typeof(RectTransform));
			go.SetActive(false);
			C control = go.AddComponent<C>();
			wire(control, go.AddComponent<W>());
			go.SetActive(true);
			return control;
		}
		Toggle fx = Control<Toggle, SoundToggleWidget>((t, w) => t.onValueChanged.AddListener(w.SetSound));
		Toggle music = Control<Toggle, MusicToggleWidget>((t, w) => t.onValueChanged.AddListener(w.SetMusic));
		Assert.True(fx.isOn && music.isOn);
		fx.isOn = false;
		music.isOn = false;
		Assert.Equal(0, PlayerPrefs.GetInt("Sounds"));
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Assert.False(DataStructures.settingsController.musicEnabled);

		Slider Volume(bool sounds) => Control<Slider, MusicSliderWidget>((slider, w) =>
		{
			slider.maxValue = 10;
			w.soundsInsteadOfMusic = sounds;
			w.numText = Child<TextMeshProUGUI>(w);
			slider.onValueChanged.AddListener(w.ValueChanged);
		});
		Slider musicSlider = Volume(false), fxSlider = Volume(true);
		PlayerLoop.RunFrame();
		Assert.Equal(5f, musicSlider.value);
		musicSlider.value = 7;
		fxSlider.value = 0;
		Assert.True(sound.musicMixer.GetFloat("MusicGroupVolume", out float musicDb));
		Assert.Equal(20f * Mathf.Log10(0.7f), musicDb, 3);
		Assert.True(sound.musicMixer.GetFloat("FxGroupVolume", out float fxDb));
		Assert.Equal(-144f, fxDb);
		Assert.Equal(0.7f, PlayerPrefs.GetFloat("MusicVolume"), 3);
		Assert.Equal(0f, PlayerPrefs.GetFloat("SoundsVolume"));
		Assert.Equal(1, PlayerPrefs.GetInt("Music"));
		Assert.True(music.isOn == false && DataStructures.settingsController.musicEnabled);
	}

	[Fact]
	public void DebugPanelActions()
	{
		Preload();
		Player(NewName("Dbg"));
		var menu = Panel<MainMenuPanel>("MAIN_MENU");
		var debug = Panel<DebugPanel>("DEBUG_PANEL");
		var label = Translated(menu, "main_menu_title");
		Start("MAIN_MENU");
		PlayerLoop.RunFrames(30);

		// One tap too many cancels the opening; exactly four quick taps after the first open the panel over the menu.
		for (int i = 0; i < 6; i++) { menu.DebugButtonPressed(); PlayerLoop.RunFrame(); }
		PlayerLoop.RunFrames(40);
		Assert.False(debug.gameObject.activeSelf);
		for (int i = 0; i < 5; i++) { menu.DebugButtonPressed(); PlayerLoop.RunFrame(); }
		Assert.True(GameHost.Run(() => Shown(debug), 60));
		Assert.True(menu.gameObject.activeSelf);

		debug.OnHRPressed();
		Assert.Equal("Glavni Izbornik", Text(label));
		debug.OnENPressed();
		Assert.Equal("Main menu", Text(label));

		Router.Instance.GoBack("DEBUG_PANEL");
		Assert.True(GameHost.Run(() => Shown(menu) && !debug.gameObject.activeSelf, 60));
	}

	[Fact]
	public void HelpAndTutorial()
	{
		Preload();
		Player(NewName("Help"));
		var started = Started();
		var firstTime = Panel<FirstTimeTutorialPanel>("FIRST_TIME");
		var after = Panel<FirstTimeAfterPanel>("FIRST_TIME_AFTER");
		var help = Panel<HelpDialog>("HELP_DIALOG");
		help.helpContent = Translated(help).gameObject;

		// A help dialog shows the text its option names and closes back.
		Start("FIRST_TIME");
		Start("HELP_DIALOG", HelpDialogOptions.SpaceArena);
		PlayerLoop.RunFrame();
		Assert.StartsWith("Nam eget iaculis", Text(help.helpContent.transform));
		help.OnCloseClick();
		Assert.True(GameHost.Run(() => Shown(firstTime) && !help.gameObject.activeSelf, 60));

		// Declining the tutorial marks it done and leads to the first level's card.
		Assert.False(Data.GetFirstTutorialFinished());
		firstTime.NoPressed();
		Assert.True(GameHost.Run(() => Shown(after), 60));
		Assert.True(Data.GetFirstTutorialFinished());
		after.OKPressed();
		PlayerLoop.RunFrame();
		RouteCall card = started.Last();
		Assert.Equal("LEVEL_INFO", card.routeId);
		Assert.Equal("0_tutorial", ((ParamUILevelInfo)card.param).level.levelName);

		// Accepting it plays the tutorial level.
		firstTime.YesPressed();
		Assert.True(GameHost.Run(() => LoadManager.Instance.currentSceneData.levelSettings?.levelName == "0_tutorial", 300));
		Assert.True(LoadManager.Instance.currentSceneData.levelData.isTutorial);
	}

	[Fact]
	public void AchievementsAndTrophies()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", NewName("ach"));
		Preload(Trophies, dir);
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
		Preload(Trophies, dir);
		PlayerLoop.RunFrame();
		Assert.Equal(1, AchievementsManager.Instance.GetAllCompleted());
		Assert.True(AchievementsManager.Instance.GetAchievementList().Single(a => a.title == "Clumsy").Completed());
		Assert.False(AchievementsManager.Instance.GetAchievementList().Single(a => a.title == "Summit").Completed());
	}

	[Fact]
	public void Profile()
	{
		Preload(() => { Trophies(); PlayerPrefs.SetInt("AchievementBuffer.deaths2", 2); });
		Player(NewName("Prof"));
		Finish(null, 1);
		for (int i = 0; i < 3; i++) Data.IncrementCarrots();
		Data.IncrementRespawn();
		var profile = Wire(Panel<ProfilePanel>("PROFILE_PANEL"));
		GameObject Tab(List<GameObject> tab)
		{
			var g = Child<ScrollRect>(profile).gameObject;
			g.SetActive(false);
			tab.Add(g);
			return g;
		}
		Tab(profile.bioTabActivate);
		Tab(profile.trophiesTabActivate);
		var points = Wire(Tab(profile.operaTabActivate).AddComponent<LeaderboardPointsGroup>());
		points.pointGroupType = ApiLeaderboardScoreType.Level;

		Start("PROFILE_PANEL", new ProfilePanelParams { tab = ProfilePanelTabType.Bio });
		Assert.True(profile.bioTabActivate[0].activeSelf && !profile.operaTabActivate[0].activeSelf);
		Assert.Equal(new[] { "3", "1", "0" }, new[] { profile.carrotsCollected.text, profile.respawns.text, profile.deaths.text });
		Assert.Equal("0 friends in game. :(", profile.friendsText.text);
		Assert.True(profile.facebookButton.activeSelf);

		// Trophies: the totals, then one group for each category holding its trophies.
		var groups = profile.groupsContent.GetComponentsInChildren<TrophiesGroup>();
		Assert.Equal(Enum.GetValues(typeof(AchievementCategory)).Length, groups.Length);
		Assert.Equal("2", profile.groupsContent.GetComponentInChildren<TrophiesTitleGroup>().total.text);
		Assert.Equal("1", profile.groupsContent.GetComponentInChildren<TrophiesTitleGroup>().totalFinished.text);
		Assert.Equal("Clumsy", groups[0].content.GetComponentInChildren<TrophiesGroupHorizontalEntry>().first.title.text);

		// The level points tab fetches the level-total ranking: the player's row carries the finished level's 25 points.
		profile.ChangeTab((int)ProfilePanelTabType.Opera);
		Assert.True(profile.operaTabActivate[0].activeSelf && !profile.bioTabActivate[0].activeSelf);
		string me = AppStateManager.Instance.GetUser().name;
		Assert.True(GameHost.Run(() => Rows(points.rankedListWidget).Contains(me), 100));
		Assert.Equal("25", points.rankedListWidget.playerEntry.pointsText.text);
	}

	[Fact]
	public void LeaderboardsAndRankings()
	{
		string far = NewName("Far"), pal = NewName("Pal");
		Rival(far, "DE", null, 8);
		Rival(pal, "US", "fb" + pal, 4);
		Preload();
		StateUser me = Player(NewName("Lead"));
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

		// The lists, scope by scope: the world, the player's country, the player's Facebook friends.
		var group = new GameObject("points", typeof(RectTransform), typeof(ScrollRect));
		group.SetActive(false);
		var points = Wire(group.AddComponent<LeaderboardPointsGroup>());
		points.pointGroupType = ApiLeaderboardScoreType.Level;
		group.SetActive(true);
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
		Preload();
		StateUser me = Player(NewName("Push"));
		Finish(null, 1);
		var started = Started();
		var menu = Panel<MainMenuPanel>("MAIN_MENU");
		var inbox = Wire(Panel<MessagesPanel>("MESSAGES_PANEL"));
		inbox.computerGroup.messagesPanel = inbox;
		inbox.computerGroup.notificationEntry.AddComponent<MessagesEntry>();
		Wire(inbox.computerGroup.notificationEntry.GetComponent<MessagesEntry>());
		MessagesEntry[] Entries() => inbox.computerGroup.content.GetComponentsInChildren<MessagesEntry>();
		Start("MAIN_MENU");

		// The inbox shows the synced messages (the daily reward's) and marks them read on the server.
		Start("MESSAGES_PANEL");
		Assert.Equal("Daily reward", Entries().Single().titleText.text);
		PlayerLoop.RunFrames(2);
		Assert.All(Server(HttpMethod.Get, "notifications/?page_size=20&page=1")["notifications"].AsArray(), n => Assert.True((bool)n["read"]));

		// Someone beats the player's time: the server tells the player, and a push arrives while the inbox is open.
		Rival(NewName("Fast"), "US", null, 1, 20.0);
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
		Assert.True(GameHost.Run(() => (bool)Server(HttpMethod.Get, "notifications/?page_size=20&page=1")["notifications"][0]["read"], 100));
		var card = (ParamUILevelInfo)started.Last(c => c.routeId == "LEVEL_INFO").param;
		Assert.True(card.fromNotification);
		Assert.Equal("0_tutorial", card.level.levelName);
	}

	[Fact]
	public void UsernameChangeAndLegacyHighscores()
	{
		Preload();
		var home = Panel<NotTallEnoughPanel>("NOT_TALL_ENOUGH_PANEL");
		var next = Wire(Panel<ArenaUnlocked>("ARENA_UNLOCKED"));
		var dialog = Wire(Panel<UsernameDialog>("USERNAME_DIALOG"));
		RabbitNetworkManager legacy = RabbitNetworkManager.Instance;
		Start("NOT_TALL_ENOUGH_PANEL");
		Router.Instance.StartRouteModal("USERNAME_DIALOG");
		Assert.True(GameHost.Run(() => Shown(dialog), 60));

		// Until a name is accepted the dialog cannot be left; the route asked for is kept for later.
		Router.Instance.StartRoute("ARENA_UNLOCKED");
		PlayerLoop.RunFrames(5);
		Assert.Equal("USERNAME_DIALOG", Current);
		dialog.SetUsername("ab");
		Assert.Equal("Username must be at least 3 characters long", dialog.errorText.text);

		// A new guest account on the legacy host, which registers the live account of the same name too.
		string name = NewName("Old");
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
		string renamed = NewName("New");
		PlayerLoop.RunFrames(30);
		dialog.SetUsername(renamed);
		Assert.True(GameHost.Run(() => Shown(next) && !dialog.gameObject.activeSelf, 100));
		Assert.Equal(renamed, legacy.player.name);
		NetworkCanChangeUsername wait = CanChange();
		Assert.False(wait.canChange);
		Assert.InRange(wait.time, 86000, 86400);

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
		string mate = NewName("Mate");
		Rival(mate, "US", "fb" + mate, 0);
		Preload();
		StateUser first = Player(NewName("Fb"));
		Finish(null, 2);
		string fb = "fb" + first.name;
		var connect = Wire(Panel<ConnectFacebookPanel>("CONNECT_FACEBOOK_PANEL"));
		var menu = Panel<MainMenuPanel>("MAIN_MENU");
		Start("CONNECT_FACEBOOK_PANEL");

		// Connecting stores the Facebook id on the player and turns the Facebook friends into game friends.
		SPFacebook.SetSignedInUser(new FB_UserInfo(fb, "Fb", "Player"), new FB_UserInfo("fb" + mate, "Mate", "Friend"), new FB_UserInfo("fbNobody", "No", "Player"));
		connect.FacebookPressed();
		Assert.True(GameHost.Run(() => Shown(menu), 100));
		Assert.True(FacebookManager.Instance.IsFacebookLoggedIn());
		Assert.Equal(fb, (string)Server(HttpMethod.Get, "users/" + first.id)["fb_id"]);
		Assert.Equal(mate, AppStateManager.Instance.GetUser().friends.Single().name);

		// On a new device, a new player signs in with that Facebook account: asked, the player restores the old account.
		Preload();
		StateUser second = Player(NewName("Fresh"));
		menu = Panel<MainMenuPanel>("MAIN_MENU");
		Panel<EmptyRoute>("EMPTY_ROUTE");
		var detected = Wire(Panel<UserDetectedPanel>("USER_DETECTED_PANEL"));
		Start("MAIN_MENU");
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
		Assert.True(GameHost.Run(() => Shown(menu), 100));
		StateUser now = AppStateManager.Instance.GetUser();
		Assert.Equal(first.id, now.id);
		Assert.Equal(first.name, now.name);
		Assert.Equal(2, AppStateManager.Instance.GetLevelPlayList().levelPlays.Count(p => p.time > 0));
		Assert.Equal(first.id, (int)Server(HttpMethod.Get, "users/" + first.id)["id"]);
	}
}
