// What Unity's scenes, asset bundles and Resources hold, made by the host: the scenes of the build (Preload, MainMenu, the
// level list's scenes and the bundle scenes UIRootScene, UITransitionCanvasScene, GhostScene, OpponentScene), the panel
// holder prefabs of panelholders.unity3d, the singleton prefabs of Resources whose objects carry more than the singleton,
// and the skins of the skeleton data. No art: each script gets the objects its references point to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AssetBundles;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public static partial class HostScenes
{
	const string HolderBundle = "panelholders.unity3d";

	/// <summary>The panel class behind each route of RouterLists.staticRoutes.</summary>
	static readonly Dictionary<string, Type> panelOf = new Dictionary<string, Type>
	{
		["INPUT_PANEL"] = typeof(InputPanel), ["MAIN_MENU"] = typeof(MainPanel), ["LEVEL_SELECT"] = typeof(LevelSelectPanelNew),
		["HELP"] = typeof(HelpPanel), ["USERNAME_DIALOG"] = typeof(UsernameDialog), ["DEBUG_PANEL"] = typeof(DebugPanel),
		["SHOP_PANEL"] = typeof(ShopPanel), ["WIN_PANEL"] = typeof(WinPanel), ["REPLAY_PANEL"] = typeof(ReplayPanel),
		["PAUSE_PANEL"] = typeof(PausePanel), ["DEATH_PANEL"] = typeof(DeathPanel), ["DEATH_PANEL_ALTERNATE"] = typeof(DeathPanelAlternate),
		["LEVEL_INFO"] = typeof(LevelInfoPanelNew), ["LEVEL_INFO_D"] = typeof(LevelInfoPanelNew), ["PLAY_PANEL"] = typeof(PlayPanel),
		["INTRO_PANEL"] = typeof(IntroPanel), ["NOTIFICATIONS_DIALOG"] = typeof(NotificationsDialog), ["ARENA_FIRST"] = typeof(ArenaMainPanel),
		["ARENA_MAIN"] = typeof(ArenaMainPanel), ["ARENA_SUMMARY"] = typeof(ArenaSummaryPanel), ["HELP_DIALOG"] = typeof(HelpDialog),
		["EMPTY_ROUTE"] = typeof(EmptyRoute), ["ARENA_DEATH_PANEL"] = typeof(ArenaDeathPanel), ["ARENA_INTRO_PANEL"] = typeof(ArenaIntroPanel),
		["ARENA_PAUSE_PANEL"] = typeof(ArenaPausePanel), ["ARENA_PLAY_PANEL"] = typeof(ArenaPlayPanel), ["ARENA_REPLAY_PANEL"] = typeof(ArenaReplayPanel),
		["ARENA_BETWEEN_PANEL"] = typeof(ArenaBetweenPanel), ["ARENA_PAY_DIALOG"] = typeof(ArenaPayDialog), ["GOLD_RECIEVED"] = typeof(GoldRecieved),
		["LOOTBOX_RECIEVED"] = typeof(LootboxRecieved), ["PROFILE_PANEL"] = typeof(ProfilePanel), ["LOOTBOX_PANEL"] = typeof(LootboxPanel),
		["DAILY_CHALLENGES_PANEL"] = typeof(DailyChallengesPanel), ["DAILY_REWARD_PANEL"] = typeof(DailyRewardPanel),
		["SETTINGS_PANEL_NEW"] = typeof(SettingsPanelNEW), ["MESSAGES_PANEL"] = typeof(MessagesPanel),
		["DAILY_CHALLENGE_PAUSE_PANEL"] = typeof(DailyChallengePausePanel), ["DAILY_CHALLENGE_FAIL_PANEL"] = typeof(DailyChallengeFailPanel),
		["NOT_TALL_ENOUGH_PANEL"] = typeof(NotTallEnoughPanel), ["ARENA_UNLOCKED"] = typeof(ArenaUnlocked), ["CHOOSE_MEH_PANEL"] = typeof(ChooseMehPanel),
		["ARENA_COMPLETED_PANEL"] = typeof(ArenaCompletedPanel), ["ARENA_HELP_PANEL"] = typeof(ArenaHelpPanel), ["EXIT_LEVEL_DIALOG"] = typeof(ExitLevelDialog),
		["FIRST_TIME"] = typeof(FirstTimeTutorialPanel), ["FIRST_TIME_AFTER"] = typeof(FirstTimeAfterPanel), ["RABBIT_RUSH_LOCKED"] = typeof(RabbitRushLockedPanel),
		["REPLAY_AFTER"] = typeof(ReplayAfterDialog), ["LOADING_PANEL"] = typeof(LoadingPanel), ["FAILURE_PANEL"] = typeof(FailurePanel),
		["CONNECT_FACEBOOK_PANEL"] = typeof(ConnectFacebookPanel), ["ARENA_LOOTBOX_PANEL"] = typeof(ArenaLootboxPanel),
		["USER_DETECTED_PANEL"] = typeof(UserDetectedPanel), ["EXIT_GAME"] = typeof(ExitGameDialog),
	};

	/// <summary>The panel group of a route: the main menu's, the menus' between (loaded without a scene change), the level's.</summary>
	static UIPanelTags TagOf(RouteTypeTag tag) =>
		tag == RouteTypeTag.MAIN_MENU ? UIPanelTags.MainMenu : tag == RouteTypeTag.LEVEL || tag == RouteTypeTag.ARENA ? UIPanelTags.PlayMode : UIPanelTags.Middle;

	static string HolderPath(UIPanelTags tag) => "Assets/PanelHolders/" + tag + "Panels.prefab";

	static readonly UIPanelTags[] holderTags = { UIPanelTags.MainMenu, UIPanelTags.Middle, UIPanelTags.PlayMode };

	/// <summary>The characters' skins, in the server's order, and the loot boxes' skins (named in the code).</summary>
	static readonly string[] skins = { "Kill Bill", "Blood Baron", "Green Menace", "Blue Thunder", "Erik", "Godfather", "Squatronic", "Big Squatronic" };
	static readonly string[] boxSkins = { "red", "epic", "arena" };

	/// <summary>The sound groups that loop: music played by the music manager, and those started and stopped by the game.</summary>
	static readonly SoundEventType[] musicGroups = { SoundEventType.Music, SoundEventType.SoundOnApplicationStart, SoundEventType.ArenaMusicInfo,
		SoundEventType.ArenaMusic1, SoundEventType.ArenaMusic2, SoundEventType.ArenaMusic3 };
	static readonly SoundEventType[] loopGroups = { SoundEventType.WallSlide, SoundEventType.SingleMusicNormal, SoundEventType.SingleMusicHappy,
		SoundEventType.SingleMusicCunning, SoundEventType.SingleMusicIntense };

	/// <summary>Tells the scene manager and the asset bundle manager what the build holds.</summary>
	public static void RegisterAll()
	{
		SceneManager.RegisterScene("Preload", () =>
		{
			MenuScene();
			new GameObject("+InitManager").AddComponent<InitManager>();
			new GameObject("MainMenuLoader").AddComponent<MainMenuLoader>();
		});
		SceneManager.RegisterScene("MainMenu", MenuScene);
		string list = Resources.Load<TextAsset>("LevelDataList").text;
		List<LevelDataEntry> levels = JsonUtility.FromJson<Data.LevelDataListSerialWrapper>(list).GetList();
		foreach (LevelDataEntry level in levels.Where(l => !l.IsMainMenu()))
			SceneManager.RegisterScene(level.scenePath, () => Settings(level));
		SceneManager.RegisterScene("UIRootScene", UIRootScene);
		SceneManager.RegisterScene("UITransitionCanvasScene", TransitionCanvasScene);
		SceneManager.RegisterScene("GhostScene", () => Character("+Ghost", TAGS.OPPONENT, typeof(Ghost)).SetActive(true));
		SceneManager.RegisterScene("OpponentScene", () => Character("+Opponent", TAGS.OPPONENT, typeof(Opponent)).SetActive(true));
		Layout = null;
		foreach (UIPanelTags tag in holderTags) AssetBundleManager.RegisterAsset(HolderBundle, HolderPath(tag), () => Holder(tag));
		Resources.Register("+EventManager", () => SingletonPrefab(typeof(EventManager), typeof(LevelLifecycleManager), typeof(MenuLifecycleManager), typeof(AppLifecycleManager)));
		Resources.Register("+LevelManager", () => SingletonPrefab(typeof(LevelManager), typeof(GhostLevelManager), typeof(ArenaLevelManager),
			typeof(ReplayManager), typeof(ArenaReplayManager), typeof(CameraManager)));
		Resources.Register("+SoundManager", Sounds);
		string[] story = levels.Where(l => l.worldNumber >= 0).Select(l => l.levelName).ToArray();
		Resources.Register("+AchievementsManager", () => Achievements(story));
		Resources.Register("+GlobalSettings", Skins);
		SkeletonDataAsset.RegisterSkins(skins.Concat(boxSkins).ToArray());
		BillingSettings();
	}

	/// <summary>A singleton prefab: the singleton (first) and the scripts that live on its object.</summary>
	static GameObject SingletonPrefab(params Type[] scripts)
	{
		GameObject g = Inactive("+" + scripts[0].Name);
		foreach (Type t in scripts) Add(g, t, 1);
		return g;
	}

	/// <summary>"+SoundManager": the sound and music managers, the mixer with its exposed volumes, and a sound group with one clip per
	/// sound event (looping groups as above, the rest played once).</summary>
	static GameObject Sounds()
	{
		GameObject g = SingletonPrefab(typeof(SoundManager), typeof(MusicManager));
		var sounds = g.GetComponent<SoundManager>();
		sounds.musicMixer = new AudioMixer { name = "Mixer" };
		sounds.musicMixer.SetFloat(sounds.musicVolumeName, 0f);
		sounds.musicMixer.SetFloat(sounds.soundsVolumeName, 0f);
		foreach (SoundEventType e in Enum.GetValues(typeof(SoundEventType)).Cast<SoundEventType>().Where(e => e != SoundEventType.None))
		{
			var group = (SoundGroupComponent)Add(Child(g.transform, e.ToString()), typeof(SoundGroupComponent));
			group.eventType = e;
			group.groupType = musicGroups.Contains(e) ? SoundGroupType.Continuous : loopGroups.Contains(e) ? SoundGroupType.StartStopLooping : SoundGroupType.PlayOnce;
			group.soundType = musicGroups.Contains(e) || e.ToString().StartsWith("SingleMusic") ? SoundType.Music : SoundType.Sfx;
			group.sounds = new[] { new AudioClip { name = e.ToString() } };
		}
		return g;
	}

	/// <summary>"+AchievementsManager": one child per achievement class, its id the class name; the level ones count the story levels
	/// (finishing the last one for the single-level achievement).</summary>
	static GameObject Achievements(string[] story)
	{
		GameObject g = SingletonPrefab(typeof(AchievementsManager));
		foreach (Type t in typeof(AchievementBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(AchievementBase)) && !t.IsAbstract).OrderBy(t => t.Name))
		{
			Component a = Add(Child(g.transform, t.Name), t);
			t.GetField("inID")?.SetValue(a, t.Name);
			if (a is LevelsCompletedAchievement levels) levels.levelNames.AddRange(story);
			if (a is LevelFinishedAchievement level) level.targetLevelName = story.Last();
		}
		return g;
	}

	/// <summary>"+GlobalSettings": the skins' data, each with its trail (an inactive particle system that the characters copy).</summary>
	static GameObject Skins()
	{
		GameObject g = SingletonPrefab(typeof(GlobalSettings));
		var settings = g.GetComponent<GlobalSettings>();
		foreach (string skin in skins)
		{
			GameObject trail = Child(g.transform, skin + " Trail");
			trail.AddComponent<ParticleSystem>();
			trail.AddComponent<Renderer>();
			trail.SetActive(false);
			settings.skinsArray.Add(new SkinData { spineID = skin, skinName = skin, trail = trail, description1 = "", description2 = "" });
		}
		return g;
	}

	/// <summary>A camera and the LevelSettings object.</summary>
	static void MenuScene()
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		Settings(null);
	}

	/// <summary>"+UIRoot": the canvas the panels go under, a panel entry per route and a holder entry per panel group.</summary>
	static void UIRootScene()
	{
		GameObject g = Inactive("+UIRoot");
		var ui = (UIRoot)Add(g, typeof(UIRoot), 1);
		ui.panels = RouterLists.staticRoutes.Select((r, i) => new UIPanelEntry { routeID = r.Key, objectName = r.Key, tag = TagOf(r.Value.tag), index = i }).ToList();
		ui.tagPanelHolders = holderTags.Select(t => new UIPanelTagEntry { tag = t, objectName = t + "Panels", fullPath = HolderPath(t) }).ToList();
		Overlays(ui);
		g.SetActive(true);
	}

	/// <summary>"+UITransitionCanvas": canvas, curtains (open and close lists without animation names), the texts and one fluff line.</summary>
	static void TransitionCanvasScene()
	{
		GameObject g = Inactive("+UITransitionCanvas");
		var tc = g.AddComponent<UITransitionCanvas>();
		tc.myCanvas = g.AddComponent<Canvas>();
		g.AddComponent<UnityEngine.UI.CanvasScaler>();
		tc.transitionCanvasGroup = g.AddComponent<CanvasGroup>();
		Wire(tc, 2);
		tc.fluffList.Add("Loading");
		tc.fluffListSuffix.Add("...");
		g.SetActive(true);
	}

	/// <summary>A panel holder prefab: its group's panels, each with RectTransform, CanvasGroup, Canvas, UIPanelAnimation, Route
	/// and the panel class: the animation puts a panel woken with its group away before the panel and its children start.</summary>
	static GameObject Holder(UIPanelTags tag)
	{
		GameObject g = Inactive(tag + "Panels");
		var holder = g.AddComponent<UIHolder>();
		holder.uiTag = tag;
		holder.panels = new List<UIholderEntry>();
		foreach (KeyValuePair<string, RouteData> r in RouterLists.staticRoutes.Where(r => TagOf(r.Value.tag) == tag))
		{
			GameObject panel = Child(g.transform, r.Key);
			panel.AddComponent<RectTransform>();
			panel.AddComponent<CanvasGroup>();
			panel.AddComponent<Canvas>();
			panel.AddComponent<UIPanelAnimation>();
			panel.AddComponent<Route>().id = r.Key;
			Add(panel, panelOf[r.Key], 3);
			holder.panels.Add(new UIholderEntry { panel = panel, routeId = r.Key, panelName = r.Key });
		}
		return g;
	}

	static GameObject Inactive(string name)
	{
		var g = new GameObject(name);
		g.SetActive(false);
		return g;
	}

	/// <summary>A blank child; under a RectTransform it is an interface object, with a RectTransform of its own. A list's content
	/// sits in a scroll view, as Unity's Scroll View makes it: ScrollRect, then Viewport, then the content.</summary>
	static GameObject Child(Transform parent, string name)
	{
		if (name.EndsWith("content", StringComparison.OrdinalIgnoreCase) && parent.GetComponent<UnityEngine.UI.ScrollRect>() == null)
		{
			GameObject scroll = Child(parent, "Scroll View");
			scroll.AddComponent<UnityEngine.UI.ScrollRect>();
			parent = Child(scroll.transform, "Viewport").transform;
		}
		var g = new GameObject(name);
		g.transform.SetParent(parent, false);
		if (parent is RectTransform) g.AddComponent<RectTransform>();
		return g;
	}

	static readonly Dictionary<Type, ILookup<string, Type>> lookups = new Dictionary<Type, ILookup<string, Type>>();

	/// <summary>The components a script (or serializable class) looks up, read off its code: GetComponent&lt;T&gt;(),
	/// GetComponent(typeof(T)) or GetComponentInChildren&lt;T&gt;() called on itself (key "", also from its coroutines and lambdas) or on the object of one
	/// of its fields (key: the field's name), for concrete T that is not a singleton.</summary>
	static ILookup<string, Type> Lookups(Type script)
	{
		if (lookups.TryGetValue(script, out ILookup<string, Type> found)) return found;
		var pairs = new List<(string on, Type type)>();
		for (Type b = script; b.Assembly == typeof(InitManager).Assembly; b = b.BaseType)
			foreach (Type t in b.GetNestedTypes(BindingFlags.NonPublic).Prepend(b))
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					byte[] il = m.GetMethodBody()?.GetILAsByteArray() ?? new byte[0];
					for (int i = 0; i + 5 < il.Length; i++)
					{
						if (il[i + 1] != 0x28 && il[i + 1] != 0x6F) continue;
						MethodBase called;
						try { called = t.Module.ResolveMethod(BitConverter.ToInt32(il, i + 2)); } catch (Exception) { continue; }
						if (!(called is MethodInfo mi && (mi.Name == "GetComponent" || mi.Name == "GetComponentInChildren")
							&& (mi.DeclaringType == typeof(Component) || mi.DeclaringType == typeof(GameObject)))) continue;
						// GetComponent(typeof(T)): ldtoken T and Type.GetTypeFromHandle stand between the object and the call.
						int p = i;
						Type x = null;
						if (mi.IsGenericMethod) x = mi.GetGenericArguments()[0];
						else if (i >= 10 && il[i - 9] == 0xD0 && il[i - 4] == 0x28)
							try { (x, p) = (t.Module.ResolveType(BitConverter.ToInt32(il, i - 8)), i - 10); } catch (Exception) { continue; }
						string on = il[p] == 0x02 ? "" : p >= 5 && il[p - 4] == 0x7B ? Field(t, il, p - 3) : null;
						if (on == "<>4__this") on = "";
						else if (on != "" && on != null && il[p - 5] != 0x02 && !(p >= 10 && il[p - 9] == 0x7B && Field(t, il, p - 8) == "<>4__this")) continue;
						if (on != null && x != null && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract && !Singleton(x)) pairs.Add((on, x));
					}
				}
		return lookups[script] = pairs.Distinct().ToLookup(p => p.on, p => p.type);
	}

	static string Field(Type t, byte[] il, int at)
	{
		try { return t.Module.ResolveField(BitConverter.ToInt32(il, at)).Name; } catch (Exception) { return null; }
	}

	/// <summary>The widget prefab an instantiator spawns, by the end of its class's or its object's name, and the scripts it carries.</summary>
	static readonly (string name, Type[] scripts)[] widgets =
	{
		("ReplayButton", new[] { typeof(RestartButtonInstantiable) }), ("PlayButton", new[] { typeof(PlayButtonInstantiable) }),
		("Header", new[] { typeof(HeaderWidget) }), ("GloveTextButton", new[] { typeof(GloveTextButtonInstantiable) }),
		("Discount", new[] { typeof(DiscountInstantiable) }), ("InfoImage", new[] { typeof(InfoImageInstantiable) }),
		("LevelSelectImage", new[] { typeof(LevelSelectImageInstantiable) }), ("MainImage", new[] { typeof(MainImageInstantiable) }),
		("Notifications", new[] { typeof(NotificationsInstantiable) }), ("Quests", new[] { typeof(QuestsWidgetExtended), typeof(InstantiableUIWidget) }),
	};

	/// <summary>The list entry prefabs that GameObject references point to, by "Class.field", and the scripts each carries
	/// (an interface: the object above that carries it).</summary>
	static readonly Dictionary<string, Type[]> entries = new Dictionary<string, Type[]>
	{
		["ComputerGroupMessages.notificationEntry"] = new[] { typeof(MessagesEntry) }, ["LootboxPanel.lootboxEntryMaster"] = new[] { typeof(LootboxEntry) },
		["ShopPanel.skinGroupMaster"] = new[] { typeof(SkinGroupWidget) }, ["ShopPanel.epicSkinGroupMaster"] = new[] { typeof(SkinEpicGroupWidget) },
		["SkinGroupWidget.entryMaster"] = new[] { typeof(ShopSkinEntry) }, ["SkinEpicGroupWidget.bigMaster"] = new[] { typeof(ShopSkinEntryBig) },
		["MainImagesWidget.defaultMainImageObject"] = new[] { typeof(MainImageInstantiable) }, ["InfoImagesWidget.defaultInfoImageObject"] = new[] { typeof(InfoImageInstantiable) },
		["LevelSelectImagesWidget.defaultLevelSelectImageObject"] = new[] { typeof(LevelSelectImageInstantiable) },
		["NotificationsInstantiator.listenerObject"] = new[] { typeof(INotificationWidgetListener) }, ["Player.toucherMaster"] = new[] { typeof(SpriteRenderer) },
	};

	/// <summary>The prefab of the panel holders' bundle (carrying its scripts) that a GameObject reference points to, if it is one.</summary>
	static GameObject Reference(Component owner, Type declaring, FieldInfo f)
	{
		(string name, Type[] scripts) = owner is InstantiableUIWidgetInstantiator && f.Name == "UIWidget"
			? widgets.First(w => new[] { owner.GetType().Name, owner.name }.Any(n => n.Replace("Instantiator", "").EndsWith(w.name, StringComparison.OrdinalIgnoreCase)))
			: entries.TryGetValue(declaring.Name + "." + f.Name, out Type[] e) ? (declaring.Name + "." + f.Name, e) : (null, null);
		if (name == null) return null;
		if (scripts[0].IsInterface)
		{
			Transform p = owner.transform;
			while (p != null && p.GetComponent(scripts[0]) == null) p = p.parent;
			return p?.gameObject;
		}
		string path = "Assets/Prefabs/" + name + ".prefab";
		AssetBundleManager.RegisterAsset(HolderBundle, path, () =>
		{
			GameObject g = Inactive(name);
			g.AddComponent<RectTransform>();
			foreach (Type t in scripts) Add(g, t, 2);
			return g;
		});
		return (GameObject)AssetBundleManager.LoadAssetWithName(HolderBundle, path, typeof(GameObject));
	}

	/// <summary>Adds a script and what it looks up on its own object, and wires it.</summary>
	static Component Add(GameObject g, Type t, int depth = 0)
	{
		Component c = g.AddComponent(t);
		Carry(g, Lookups(t)[""]);
		Wire(c, depth);
		Content(c);
		return c;
	}

	/// <summary>What the editor put in the lists and names a script picks from: an option switcher's three options, the skins of
	/// the first-run choice (those FirstTimeSelectSkin knows), the shop's helium and ticket tabs, the buy dialogs' price labels,
	/// the gold screen's texts, what the menu panels hold.</summary>
	static void Content(Component c)
	{
		if (c is SingleObjectActivateWidget objects && objects.options.Count == 0)
			objects.options.AddRange(Enumerable.Range(0, 3).Select(i => Child(c.transform, "option" + i)));
		if (c is SingleImageActivateWidget images && images.options.Count == 0)
			images.options.AddRange(Enumerable.Range(0, 3).Select(i => new Sprite { name = "option" + i }));
		if (c is ChooseMehPanel choose)
			(choose.skin1Name, choose.skin2Name, choose.skin3Name, choose.skin4Name) = ("Kill Bill", "Blood Baron", "Green Menace", "Blue Thunder");
		if (c is ShopPanel shop) Shop(shop);
		if (c is BuyDialogWidget dialog) BuyDialog(dialog);
		if (c is GoldRecieved gold) GoldTexts(gold);
		Menu(c);
	}

	/// <summary>Adds the components an object is looked up for, unless a kin of one is there already (a Ghost is no Player).</summary>
	static GameObject Carry(GameObject g, IEnumerable<Type> types)
	{
		foreach (Type x in types)
			if (!g.GetComponents<Component>().Any(k => Kin(k.GetType(), x))) Add(g, x);
		return g;
	}

	/// <summary>Of one family: one is the other, or both come from the same class of the game.</summary>
	static bool Kin(Type a, Type b)
	{
		for (Type x = b; x != null && (x == b || x.Assembly == typeof(InitManager).Assembly); x = x.BaseType)
			if (x.IsAssignableFrom(a)) return true;
		return false;
	}

	/// <summary>As the editor's wiring and Unity's loading leave a script: strings, lists, arrays and serializable classes are
	/// never null (the classes' fields filled in turn), and a status list gets one entry per status; an empty reference to one of
	/// the game's scripts points to that script on the object or above it, if there is one. While depth lasts, other empty
	/// references to components get a blank child carrying the component (wired with one level less), GameObject references a
	/// blank child or the prefab they stand for, other assets a blank asset.</summary>
	public static T Wire<T>(T c, int depth) where T : Component
	{
		Fill(c, c.GetType(), c, depth, 0);
		return c;
	}

	/// <summary>Fills the fields of a script (or of a serializable class it holds), making children under the script c.</summary>
	static void Fill(object o, Type type, Component c, int depth, int nesting)
	{
		for (Type t = type; t.Assembly == typeof(InitManager).Assembly && nesting < 3; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.Attributes.HasFlag(FieldAttributes.NotSerialized) || f.IsInitOnly) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(o);
				bool hidden = f.IsDefined(typeof(HideInInspector));
				bool data = Data(ft);
				if (v is Array a && a.Length > 0 && a.GetValue(0) == null && Data(ft.GetElementType()))
				{
					FieldInfo status = ft.GetElementType().GetField("status");
					for (int i = 0; i < a.Length; i++)
					{
						object e = Activator.CreateInstance(ft.GetElementType());
						status?.SetValue(e, Enum.GetValues(status.FieldType).GetValue(i));
						a.SetValue(e, i);
					}
				}
				if (v == null && data && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(o, v = Activator.CreateInstance(ft));
				if (v != null)
				{
					if (data) Fill(v, ft, c, depth, nesting + 1);
					continue;
				}
				if (ft == typeof(GameObject) && !hidden && depth > 0) f.SetValue(o, Reference(c, t, f) ?? Carry(Child(c.transform, f.Name), Lookups(o.GetType())[f.Name]));
				else if (typeof(Component).IsAssignableFrom(ft) && !hidden && !ft.IsAbstract && ft != typeof(Route) && !Singleton(ft))
				{
					Component above = null;
					for (Transform p = c.transform; above == null && p != null && ft.Assembly == t.Assembly; p = p.parent) above = p.GetComponent(ft);
					if (above != null || depth > 0)
						f.SetValue(o, above ?? (ft == typeof(Transform) ? Child(c.transform, f.Name).transform
							: Add(Carry(Child(c.transform, f.Name), Lookups(o.GetType())[f.Name].Where(x => x != ft)), ft, depth - 1)));
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft) && ft != typeof(GameObject)
					&& !hidden && depth > 0 && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(o, Activator.CreateInstance(ft));
				else if (ft == typeof(string)) f.SetValue(o, "");
				else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
			}
	}

	/// <summary>A serializable class of the game, which Unity's loading makes.</summary>
	static bool Data(Type t) =>
		t.IsClass && t.Attributes.HasFlag(TypeAttributes.Serializable) && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Assembly == typeof(InitManager).Assembly;

	static bool Singleton(Type t)
	{
		for (; t != null; t = t.BaseType)
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(SingletonBase<>) || t.GetGenericTypeDefinition() == typeof(SceneSingletonBase<>))) return true;
		return false;
	}
}
