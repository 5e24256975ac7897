// Jobs 9, 10, 12, 13, 14 and 21 (daily challenge, daily reward, arena, shop, skins, rewarded videos) and the rules under them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class EconomyTests
{
	/// <summary>A fresh launch whose player registers as InputPanel does, then waits for the startup sync.</summary>
	static void Registered(string name = "Trader")
	{
		GameHost.NewLaunch();
		DropStaleBillingHandlers();
		Debug.Messages = new List<(LogType, string)>();
		// The game mutes its log in GlobalSettings.Start; the tests keep it on to see exceptions.
		PlayerLoop.Updating += () => Debug.unityLogger.logEnabled = true;
		new GameObject("+InitManager").AddComponent<InitManager>();
		PlayerLoop.RunFrames(2);
		PreloaderManager.ResetCanContinue();
		ZenririoNetworkManager.Instance.Register(name);
		Assert.True(GameHost.Run(() => PreloaderManager.canContinue, 600), "startup sync");
		Make<UIRoot>("+UIRoot").gameObject.SetActive(true);
	}

	static IEnumerable<string> Exceptions => Debug.Messages.Where(m => m.type == LogType.Exception).Select(m => m.message);

	static AppStateManager State => AppStateManager.Instance;
	static StateInventory Inventory => State.GetInventory();

	/// <summary>A component as a scene holds it: each unset object field refers to an object of its type, and
	/// serializable value classes exist, as the editor leaves them. The object stays inactive until the caller wakes it.</summary>
	static T Make<T>(string name, Transform parent = null) where T : Component => (T)Make(typeof(T), name, parent, 2);

	static Component Make(Type type, string name, Transform parent, int depth)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent == null) go.SetActive(false); else go.transform.SetParent(parent, false);
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector)) || f.GetValue(c) != null || ft.IsAbstract || ft.IsInterface) continue;
				if (ft == typeof(GameObject)) f.SetValue(c, new GameObject(f.Name, typeof(RectTransform)) { transform = { parent = go.transform } });
				else if (typeof(Component).IsAssignableFrom(ft)) { if (depth > 0) f.SetValue(c, Make(ft, f.Name, go.transform, depth - 1)); }
				else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && !typeof(UnityEngine.Object).IsAssignableFrom(ft))
					f.SetValue(c, Activator.CreateInstance(ft));
			}
		return c;
	}

	/// <summary>A routed panel as the panel holders carry it, shown and hidden at once.</summary>
	static T Panel<T>(string routeId) where T : UIPanelBase
	{
		T panel = Make<T>(routeId);
		panel.gameObject.AddComponent<CanvasGroup>();
		var anim = panel.gameObject.AddComponent<UIPanelAnimation>();
		anim.defaultShow = new PanelAnimationParam(PanelAnimationDirection.Instant);
		anim.defaultHide = new PanelAnimationParam(PanelAnimationDirection.Instant);
		var route = panel.gameObject.AddComponent<Route>();
		route.id = routeId;
		route.InitAndRegister();
		return panel;
	}

	static string CurrentRoute => Router.Instance.GetCurrentRouteCall()?.routeId;

	static bool Show(string routeId, object param = null)
	{
		Router.Instance.StartRoute(routeId, param);
		return GameHost.Run(() => CurrentRoute == routeId, 300);
	}

	/// <summary>A new player on the main menu opens the daily reward panel; its box opens and the gold is added.</summary>
	static DailyRewardPanel OpenDailyReward(out int gold)
	{
		Registered();
		Panel<UIPanelBase>("MAIN_MENU");
		DailyRewardPanel panel = Panel<DailyRewardPanel>("DAILY_REWARD_PANEL");
		Assert.True(Show("MAIN_MENU"));
		int soft = Inventory.cSoft.amount;
		StateUserBox daily = Inventory.GetDailyReward();
		Assert.NotNull(daily);
		Assert.True(Show("DAILY_REWARD_PANEL"));
		Assert.True(GameHost.Run(() => daily.opened && Inventory.cSoft.amount > soft, 300), "the daily box opens");
		gold = Inventory.cSoft.amount - soft;
		Assert.True(GameHost.Run(() => panel.adButton.gameObject.activeSelf, 100), "the video offer shows");
		return panel;
	}

	[Fact]
	public void DailyReward()
	{
		DailyRewardPanel panel = OpenDailyReward(out int gold);
		Assert.Contains(gold, new[] { 100, 150, 250 });
		Assert.False(Inventory.IsDailyRewardAvailable());
		DailyRewardWidget widget = Make<DailyRewardWidget>("DailyRewardWidget");
		widget.gameObject.SetActive(true);
		Assert.True(widget.unavailableGroup.activeSelf && !widget.availableGroup.activeSelf);

		panel.GoBack();
		Assert.True(GameHost.Run(() => CurrentRoute == "MAIN_MENU", 100));
		// The server keeps it opened: the next box list still has no daily reward.
		ZenririoNetworkManager.Instance.GetUserBoxes();
		PlayerLoop.RunFrames(20);
		Assert.False(Inventory.IsDailyRewardAvailable());
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void RewardedVideoAds()
	{
		// No video: the panel goes back with the box's gold alone.
		DailyRewardPanel panel = OpenDailyReward(out int gold);
		int soft = Inventory.cSoft.amount;
		panel.WatchAd();
		Assert.True(GameHost.Run(() => CurrentRoute == "MAIN_MENU", 300));
		ZenririoNetworkManager.Instance.GetCurrencies();
		PlayerLoop.RunFrames(20);
		Assert.Equal(soft, Inventory.cSoft.amount);

		// A watched video pays the gold twice more.
		Ads.RewardedVideo.SetVideoWatched(true);
		try
		{
			panel = OpenDailyReward(out gold);
			soft = Inventory.cSoft.amount;
			panel.WatchAd();
			Assert.True(GameHost.Run(() => CurrentRoute == "MAIN_MENU", 300));
			Assert.Equal(soft + 2 * gold, Inventory.cSoft.amount);
		}
		finally { Ads.RewardedVideo.SetVideoWatched(false); }
		Assert.Empty(Exceptions);
	}

	/// <summary>Runs purchase with success and failure callbacks until one of them answers.</summary>
	static bool Buy(StateProduct product)
	{
		bool? paid = null;
		product.Purchase(() => paid = true, () => paid = false);
		Assert.True(GameHost.Run(() => paid != null, 300), "purchase answered");
		PlayerLoop.RunFrames(3);
		return paid.Value;
	}

	static StateProduct Product(StateProductType type, Func<StateProduct, bool> which) => State.GetProductList().GetProductListByType(type).First(which);

	/// <summary>The billing stand-in's events are static: handlers of managers from earlier launches are dropped.</summary>
	static void DropStaleBillingHandlers()
	{
		foreach (FieldInfo f in typeof(Billing).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (f.GetValue(null) is Delegate d)
				f.SetValue(null, Delegate.Combine(d.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object o) || o != null).ToArray()));
	}

	[Fact]
	public void ShopAndPurchases()
	{
		NPSettings.Billing.Products = new[] { new BillingProduct { ProductIdentifier = "helium_100", Price = 0.99f, CurrencyCode = "EUR" }, new BillingProduct { ProductIdentifier = "helium_550", Price = 4.99f, CurrencyCode = "EUR" } };
		Registered();
		Assert.Equal((500, 50, 2), (Inventory.cSoft.amount, Inventory.cHard.amount, Inventory.cArenaTickets.amount));

		// A ticket pack is paid in helium on the server; the balances follow.
		Assert.True(Buy(Product(StateProductType.ArenaTicketPack, p => p.quantity == 1)));
		Assert.Equal((500, 30, 3), (Inventory.cSoft.amount, Inventory.cHard.amount, Inventory.cArenaTickets.amount));

		// A helium pack goes through the store: unpaid there, nothing changes; paid, the server adds it and the pending list empties.
		StateProduct helium = Product(StateProductType.CurrencyPack, p => p.GetStoreId() == "helium_100");
		Assert.True(BillingManager.Instance.PurchasesReady());
		Assert.False(Buy(helium));
		Assert.Equal(30, Inventory.cHard.amount);
		Billing.SetNextPurchasePaid();
		Assert.True(Buy(helium));
		Assert.True(GameHost.Run(() => Inventory.cHard.amount == 130, 100));
		var pending = AppStateSerializer.ReadFromBinaryFile<TransactionsRoot>(System.IO.Path.Combine(Application.persistentDataPath, "levels.dat"));
		Assert.Empty(pending.rootList);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void Skins()
	{
		Registered();
		StateUserSkinList skins = State.GetSkinList();
		StateUserSkin baron = skins.GetSkin("Blood Baron");
		Assert.False(baron.IsUnlocked());

		// A locked skin cannot be selected.
		bool? selected = null;
		skins.SelectSkin(baron, () => selected = true, () => selected = false);
		PlayerLoop.RunFrames(10);
		Assert.Null(selected);
		Assert.Null(skins.selectedSkin);

		// Unlocking buys the missing parts in gold; the skin list comes back from the server unlocked.
		Assert.True(Buy(Product(StateProductType.Skin, p => p.skin.name == "Blood Baron" && p.currency == StateCurrencyType.Soft)));
		Assert.True(GameHost.Run(() => Inventory.cSoft.amount == 300, 100));
		baron = skins.GetSkin("Blood Baron");
		Assert.True(baron.IsUnlocked());

		skins.SelectSkin(baron, () => selected = true, () => selected = false);
		Assert.True(GameHost.Run(() => selected != null, 100));
		Assert.True(selected);
		Assert.Same(baron, skins.selectedSkin);

		// The server keeps the choice: a fresh skin list selects it again.
		ZenririoNetworkManager.Instance.GetUserSkins();
		Assert.True(GameHost.Run(() => skins.userSkins.All(s => s != baron), 100));
		Assert.Equal("Blood Baron", skins.selectedSkin.skin.name);
		Assert.Empty(Exceptions);
	}

	[Theory]
	[InlineData("soft", StateCurrencyType.Soft)]
	[InlineData("hard", StateCurrencyType.Hard)]
	[InlineData("arena_ticket", StateCurrencyType.ArenaTicket)]
	[InlineData("gems", StateCurrencyType.Undefined)]
	public void CurrencyNamesMapToTheirWallets(string name, StateCurrencyType type)
	{
		GameHost.NewLaunch();
		State.Init();
		Assert.Equal(type, StateCurrency.GetTypeFromString(name));
		Assert.Equal(type == StateCurrencyType.Undefined ? "" : name, StateCurrency.GetStringFromType(type));
		Inventory.SetCurrency(new ApiStructures.Currency { id = 7, type = name, amount = 42 });
		foreach (StateCurrencyType wallet in new[] { StateCurrencyType.Soft, StateCurrencyType.Hard, StateCurrencyType.ArenaTicket })
			Assert.Equal(wallet == type ? 42 : 0, Inventory.GetCurrencyByType(wallet).amount);
	}

	[Fact]
	public void PurchasesChargeTheServerPriceAndAreRefusedWhenShort()
	{
		Registered();
		// Gold for helium: both wallets move.
		Assert.True(Buy(Product(StateProductType.CurrencyPack, p => p.currency == StateCurrencyType.Hard)));
		Assert.Equal((1000, 40), (Inventory.cSoft.amount, Inventory.cHard.amount));
		// Five tickets cost 80 helium: refused, nothing moves.
		Assert.False(Buy(Product(StateProductType.ArenaTicketPack, p => p.quantity == 5)));
		Assert.Equal((1000, 40, 2), (Inventory.cSoft.amount, Inventory.cHard.amount, Inventory.cArenaTickets.amount));

		// An arena entry in gold costs step^(plays + 1) times the base: 200, then 400, then 800 (more than is left).
		StateProduct entry = Product(StateProductType.ArenaRetries, p => p.currency == StateCurrencyType.Soft);
		StateArena arena = State.GetCurrentArena().arena;
		foreach (int price in new[] { 200, 400 })
		{
			int soft = Inventory.cSoft.amount;
			Assert.Equal(price, entry.GetPriceAmount());
			Assert.True(Buy(entry));
			Assert.Equal(soft - price, Inventory.cSoft.amount);
		}
		Assert.Equal((6, 2), (arena.retries, arena.playCount));
		Assert.Equal(800, entry.GetPriceAmount());
		Assert.False(Buy(entry));
		Assert.Equal((400, 6, 2), (Inventory.cSoft.amount, arena.retries, arena.playCount));
	}

	[Theory]
	[InlineData(1, "1/3")]
	[InlineData(2, "2/3")]
	[InlineData(3, "LAST ROUND!")]
	public void ArenaRetryCounterShowsTheTriesUsed(int rounds, string text)
	{
		Registered();
		Assert.True(Buy(Product(StateProductType.ArenaRetries, p => p.currency == StateCurrencyType.ArenaTicket)));
		ArenaRetryCounter counter = Make<ArenaRetryCounter>("RetryCounter");
		TextMeshProUGUI label = counter.gameObject.AddComponent<TextMeshProUGUI>();
		counter.gameObject.SetActive(true);
		PlayerLoop.RunFrames(1);
		Assert.Equal("0/3", label.text);

		// Each round takes a try; the counter reads the arena again when it is shown.
		counter.gameObject.SetActive(false);
		for (int i = 0; i < rounds; i++) Assert.True(State.GetCurrentArena().arena.StartArenaPlay(new StateArenaPlay()));
		counter.gameObject.SetActive(true);
		Assert.Equal(text, label.text);
	}

	[Fact]
	public void DailyBoxesAreAskedForAgainOnceARewardHourHasPassed()
	{
		Registered();
		PlayerLoop.RunFrames(100);
		int asked = 0;
		State.AddDailyListener(() => asked++);
		// The hourly check runs each second; no reward hour passes meanwhile.
		PlayerLoop.RunFrames(200);
		Assert.Equal(0, asked);

		// The next reward hour is now a day away, as it is right after a reward hour has passed.
		State.GetSettingsList().settings.First(x => x.key == "client_daily_reward_hours").value = "[" + DateTime.UtcNow.Hour + "]";
		Assert.True(GameHost.Run(() => asked == 1, 100));
		PlayerLoop.RunFrames(200);
		Assert.Equal(1, asked);
	}

	[Fact]
	public void ProbeHost()
	{
		Registered2();
		Router.Instance.StartRoute("MAIN_MENU");
		Console.WriteLine("main " + GameHost.Run(() => CurrentRoute == "MAIN_MENU", 600) + " " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Router.Instance.StartRoute("DAILY_REWARD_PANEL");
		Console.WriteLine("daily " + GameHost.Run(() => CurrentRoute == "DAILY_REWARD_PANEL", 600) + " soft " + Inventory.cSoft.amount);
		PlayerLoop.RunFrames(200);
		Console.WriteLine("soft " + Inventory.cSoft.amount);
		Router.Instance.StartRoute("ARENA_MAIN");
		Console.WriteLine("arena " + GameHost.Run(() => CurrentRoute == "ARENA_MAIN", 600));
		foreach (var e in Exceptions) Console.WriteLine("EXC " + e);
	}

	static void Registered2(string name = "Trader")
	{
		GameHost.NewLaunch();
		DropStaleBillingHandlers();
		Debug.Messages = new List<(LogType, string)>();
		PlayerLoop.Updating += () => Debug.unityLogger.logEnabled = true;
		new GameObject("+InitManager").AddComponent<InitManager>();
		PlayerLoop.RunFrames(2);
		PreloaderManager.ResetCanContinue();
		ZenririoNetworkManager.Instance.Register(name);
		Assert.True(GameHost.Run(() => PreloaderManager.canContinue, 600), "startup sync");
	}
}
