// What the main menu's holder holds beyond its scripts' references: the hub's buttons and widgets with their routes, the profile's
// tabs and trophy card, the settings' tabs and audio controls, the help dialog's text. Buttons carry the onClick calls the editor wires.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class HostScenes
{
	static void Menu(Component c)
	{
		if (c is MainPanel main) Hub(main);
		if (c is ProfilePanel profile) Profile(profile);
		if (c is SettingsPanelNEW settings) SettingsTabs(settings);
		if (c is HelpDialog help) Add(help.helpContent, typeof(TranslationText));
	}

	/// <summary>A button on the object, its click calling the given method.</summary>
	static GameObject Click(GameObject g, UnityAction call)
	{
		g.AddComponent<Button>().onClick.AddListener(call);
		return g;
	}

	static GameObject NewButton(Transform parent, string name, UnityAction call) => Click(Child(parent, name), call);

	/// <summary>The route id a widget's StartRoute(MonoBehaviour) reads, on the button's object.</summary>
	static RouteUIParamBase RouteId(GameObject g, string id)
	{
		var r = g.AddComponent<RouteUIParamBase>();
		r.id = id;
		return r;
	}

	/// <summary>MAIN_MENU: the gold in soft currency; the story, arena, profile, trophy and hidden debug buttons; the daily reward and
	/// daily challenge widgets, which start their own routes and those of the shop (with its new-skins badge), settings and messages.</summary>
	static void Hub(MainPanel main)
	{
		Transform t = main.transform;
		main.goldWidget.currencyType = StateCurrencyType.Soft;
		NewButton(t, "StoryButton", main.StoryButtonPresed);
		NewButton(t, "WholeStoryButton", main.WholeStoryPresed);
		NewButton(t, "ArenaButton", main.ArenaButtonPressed);
		NewButton(t, "ProfileButton", main.ProfileButtonPressed);
		NewButton(t, "TrophyButton", main.TrophyButtonPressed);
		NewButton(t, "DebugButton", main.DebugButtonPressed);
		var reward = (DailyRewardWidget)Add(Child(t, "DailyRewardWidget"), typeof(DailyRewardWidget), 2);
		var challenge = (DailyChallengeWidget)Add(Child(t, "DailyChallengeWidget"), typeof(DailyChallengeWidget), 2);
		RouteUIParamBase daily = RouteId(reward.gameObject, "DAILY_REWARD_PANEL");
		Click(reward.gameObject, () => reward.StartRoute(daily));
		Click(challenge.gameObject, () => challenge.StartRoute("DAILY_CHALLENGES_PANEL"));
		Click(challenge.achievementsGroup, () => challenge.GotoProfileTab((int)ProfilePanelTabType.Trophies));
		GameObject shop = Child(t, "ShopButton"), settings = Child(t, "SettingsButton"), messages = Child(t, "MessagesButton");
		RouteUIParamBase shopId = RouteId(shop, "SHOP_PANEL"), settingsId = RouteId(settings, "SETTINGS_PANEL_NEW"), messagesId = RouteId(messages, "MESSAGES_PANEL");
		Add(shop, typeof(SkinNotificationWidget), 2);
		Add(messages, typeof(PlayerInfoWidget));
		Add(Child(messages.transform, "Notifications"), typeof(NotificationsInstantiator), 2);
		Click(shop, () => reward.StartRoute(shopId));
		Click(settings, () => challenge.StartRoute(settingsId));
		Click(messages, () => reward.StartRoute(messagesId));
	}

	/// <summary>PROFILE_PANEL: the player's name, level and XP; the trophy row with its card wired to its texts (the row's cards are
	/// set as it fills); a tab object per tab (hidden until chosen) and a button choosing it: the stats, the trophy groups, the level
	/// and best points lists, and the arena's history (loading, loaded and no-arena groups) and points.</summary>
	static void Profile(ProfilePanel p)
	{
		TrophiesGroupHorizontalEntry row = p.trophiesGroup.entry;
		UnityEngine.Object.DestroyImmediate(row.first.gameObject);
		UnityEngine.Object.DestroyImmediate(row.second.gameObject);
		Wire(row.entry, 1);
		foreach (Type w in new[] { typeof(PlayerNameWidget), typeof(PlayerLevelWidget), typeof(PlayerXPWidget) }) Add(Child(p.transform, w.Name), w, 1);
		GameObject Tab(string name)
		{
			GameObject g = Child(p.transform, name);
			g.SetActive(false);
			return g;
		}
		GameObject Points(GameObject tab, ApiLeaderboardScoreType type)
		{
			((LeaderboardPointsGroup)Add(tab, typeof(LeaderboardPointsGroup), 4)).pointGroupType = type;
			((UserRanksRankAndPoints)Add(Child(tab.transform, "UserRanks"), typeof(UserRanksRankAndPoints), 1)).type = type;
			return tab;
		}
		GameObject bio = Tab("Bio"), trophies = Tab("Trophies"), arena = Tab("Arena");
		foreach (Component stat in new Component[] { p.carrotsCollected, p.respawns, p.deaths }) stat.transform.SetParent(bio.transform, false);
		p.groupsContent.SetParent(trophies.transform, false);
		p.bioTabActivate.Add(bio);
		p.trophiesTabActivate.Add(trophies);
		p.operaTabActivate.Add(Points(Tab("Opera"), ApiLeaderboardScoreType.Level));
		p.bestestTabActivate.Add(Points(Tab("Bestest"), ApiLeaderboardScoreType.Best));
		p.arenaTabActivate.Add(arena);
		GameObject history = Child(arena.transform, "History");
		var group = arena.AddComponent<ProfileArenaGroupWidget>();
		group.historyRankedListWidget = (RankedListWidget)Add(history, typeof(RankedListWidget), 3);
		Wire(group, 2);
		group.historyLoadingGroup.Add(Child(history.transform, "Loading"));
		group.historyLoadedGroup.Add(Child(history.transform, "Loaded"));
		group.historyNoArenasGroup.Add(Child(history.transform, "NoArenas"));
		p.arenaHistoryActivate.Add(history);
		p.arenaPointsActivate.Add(Points(Child(arena.transform, "Points"), ApiLeaderboardScoreType.Arena));
		foreach (ProfilePanelTabType tab in Enum.GetValues(typeof(ProfilePanelTabType))) NewButton(p.transform, tab + "Button", () => p.ChangeTab((int)tab));
		NewButton(arena.transform, "HistoryButton", () => p.ChangeArenaTab((int)ProfilePanelArenaTabType.History));
		NewButton(arena.transform, "PointsButton", () => p.ChangeArenaTab((int)ProfilePanelArenaTabType.Points));
		NewButton(p.transform, "BackButton", p.GoBackPressed);
	}

	/// <summary>SETTINGS_PANEL_NEW: a tab object per tab with its title and footer keys and a button choosing it; on the main tab the
	/// sound and music toggles and volume sliders (0 to 10) and the notifications button; on the language tab English and Croatian.</summary>
	static void SettingsTabs(SettingsPanelNEW s)
	{
		string[] titles = { "settings_main_title", "settings_credits", "settings_tldr_title", "settings_tos", "settings_privacy_policy", "settings_language", "settings_help" };
		foreach (SettingsPanelNEW.SettingsTab tab in Enum.GetValues(typeof(SettingsPanelNEW.SettingsTab)))
		{
			string footer = tab == SettingsPanelNEW.SettingsTab.Main ? "settings_main_footer" : "settings_tldr_footer";
			s.tabGroups.Add(new SettingsPanelNEW.TabHolder { tab = tab, titleKey = titles[(int)tab], footerKey = footer, tabHolder = Child(s.transform, tab + "Tab") });
			NewButton(s.transform, tab + "Button", () => s.ChangeTab((int)tab));
		}
		NewButton(s.transform, "ExitButton", s.ExitButtonPressed);
		Transform main = s.tabGroups[0].tabHolder.transform, language = s.tabGroups[(int)SettingsPanelNEW.SettingsTab.Language].tabHolder.transform;
		NewButton(main, "NotificationsButton", s.EnableNotificationsPressed);
		Toggle Switch(string name) => Child(main, name).AddComponent<Toggle>();
		Toggle sound = Switch("SoundToggle"), music = Switch("MusicToggle");
		sound.onValueChanged.AddListener(((SoundToggleWidget)Add(sound.gameObject, typeof(SoundToggleWidget))).SetSound);
		music.onValueChanged.AddListener(((MusicToggleWidget)Add(music.gameObject, typeof(MusicToggleWidget))).SetMusic);
		foreach (bool sounds in new[] { false, true })
		{
			var slider = Child(main, sounds ? "SoundSlider" : "MusicSlider").AddComponent<Slider>();
			slider.maxValue = 10;
			var volume = (MusicSliderWidget)Add(slider.gameObject, typeof(MusicSliderWidget), 1);
			volume.soundsInsteadOfMusic = sounds;
			slider.onValueChanged.AddListener(volume.ValueChanged);
		}
		NewButton(language, "EnglishButton", s.OnENPressed);
		NewButton(language, "CroatianButton", s.OnHRPressed);
	}
}
