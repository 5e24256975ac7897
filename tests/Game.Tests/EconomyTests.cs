// Jobs 9, 10, 11, 12, 13, 14 and 21 (daily challenge, daily reward, XP and boxes, arena, shop, skins, rewarded videos) and the rules under them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class EconomyTests
{
	/// <summary>A fresh launch without the loader (the test plays the new player) whose player registers as InputPanel does,
	/// then the startup sync; the game loads its own UI root. The level managers come without the camera manager.</summary>
	static void Registered(string name = "Trader")
	{
		GameHost.Launch(uiRoot: false, before: () =>
		{
			Debug.Messages = new List<(LogType, string)>();
			// The game mutes its log in GlobalSettings.Start; the tests keep it on to see exceptions.
			PlayerLoop.Updating += () => Debug.unityLogger.logEnabled = true;
		});
		GameHost.Register(name);
	}

	static IEnumerable<string> Exceptions => Debug.Messages.Where(m => m.type == LogType.Exception).Select(m => m.message);

	static AppStateManager State => AppStateManager.Instance;
	static StateInventory Inventory => State.GetInventory();

	/// <summary>A component as a scene holds it, with its references (inactive until the caller wakes it).</summary>
	static T Make<T>(string name) where T : Component
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.SetActive(false);
		return HostScenes.Wire(go.AddComponent<T>(), 2);
	}

	/// <summary>Starts a route (its panel group loads as the router does it) and returns its panel once it is on top.</summary>
	static T Show<T>(string routeId, object param = null) where T : UIPanelBase
	{
		GameHost.Open(routeId, param);
		return RouterLists.staticRoutes[routeId].route.GetComponent<T>();
	}

	/// <summary>A new player on the main menu opens the daily reward panel; its box opens and the gold is added.</summary>
	static DailyRewardPanel OpenDailyReward(out int gold)
	{
		Registered();
		DailyRewardWidget widget = Show<MainPanel>("MAIN_MENU").GetComponentInChildren<DailyRewardWidget>();
		Assert.True(widget.availableGroup.activeSelf && !widget.unavailableGroup.activeSelf);
		int soft = Inventory.cSoft.amount;
		StateUserBox daily = Inventory.GetDailyReward();
		Assert.NotNull(daily);
		widget.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(GameHost.Run(() => GameHost.Current == "DAILY_REWARD_PANEL", 100));
		DailyRewardPanel panel = RouterLists.staticRoutes["DAILY_REWARD_PANEL"].route.GetComponent<DailyRewardPanel>();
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
		panel.GoBack();
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU", 100));
		DailyRewardWidget widget = RouterLists.staticRoutes["MAIN_MENU"].route.GetComponentInChildren<DailyRewardWidget>();
		Assert.True(widget.unavailableGroup.activeSelf && !widget.availableGroup.activeSelf);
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
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU", 300));
		ZenririoNetworkManager.Instance.GetCurrencies();
		PlayerLoop.RunFrames(20);
		Assert.Equal(soft, Inventory.cSoft.amount);

		// A watched video pays the gold twice more.
		panel = OpenDailyReward(out gold);
		soft = Inventory.cSoft.amount;
		Ads.RewardedVideo.SetVideoWatched(true);
		panel.WatchAd();
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU", 300));
		Assert.Equal(soft + 2 * gold, Inventory.cSoft.amount);

		// A level won without a coin: the gold screen's video offers the multiplier in gold, and watching it pays that.
		LevelTests.Restarted(() => { LevelTests.Layout(); PlayerLoop.Updating += () => Debug.unityLogger.logEnabled = true; });
		LevelTests.PlayFromCard("1_meadow");
		LevelTests.Touch(Player.GetPlayer().gameObject, GameObject.Find("Carrot"));
		LevelTests.ShownPanel<WinPanel>().ProceedToLevelInfo();
		GoldRecieved screen = LevelTests.ShownPanel<GoldRecieved>();
		int times = State.GetRewardList().GetRewardByRewardType(StateRewardType.LevelFinishVideoWatch).quantity + State.GetSkinList().GetUnlockedSkinCount();
		Assert.Equal("gimme " + times + " gold!", screen.adText.GetComponent<UnityEngine.UI.Text>().text);
		soft = Inventory.cSoft.amount;
		Ads.RewardedVideo.SetVideoWatched(true);
		screen.WatchAd();
		LevelTests.ShownPanel<LevelInfoPanelNew>();
		Assert.True(GameHost.Run(() => Inventory.cSoft.amount == soft + times, 300), "the video's gold paid");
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

	/// <summary>The shop lists every skin group and the helium packs with their store prices; a skin bought in gold from its entry's dialog
	/// is charged on the server, a ticket pack is bought in helium from its widget's dialog (a dearer one shows the missing helium), a
	/// helium pack fails unpaid in the store and is added once paid.</summary>
	[Fact]
	public void ShopAndPurchases()
	{
		Registered();
		bool chosen = false;
		ZenririoNetworkManager.Instance.FirstTimeSelectSkin("Kill Bill", () => chosen = true); // the first run's choice
		Assert.True(GameHost.Run(() => chosen, 300), "first skin");
		ShopPanel shop = Show<ShopPanel>("SHOP_PANEL");
		SkinGroupWidget[] groups = shop.skinGroupContent.GetComponentsInChildren<SkinGroupWidget>();
		Assert.Equal(new[] { "Starters", "Legends" }, groups.Select(g => g.groupTitle.text));
		Assert.Equal(new[] { 4, 3 }, groups.Select(g => g.content.GetComponentsInChildren<ShopSkinEntry>().Length));
		Assert.Equal("Big Squatronic", ((SkinEpicGroupWidget)groups[1]).bigHolder.GetComponentInChildren<ShopSkinEntryBig>().skinNameBox.text);

		groups[0].content.GetComponentsInChildren<ShopSkinEntry>().Single(e => e.skinNameBox.text == "Blood Baron").OnUnlockButton();
		Assert.Equal(("200", "20"), (shop.buyDialog.softPrices.Single().text, shop.buyDialog.hardPrices.Single().text));
		shop.buyDialog.OnBuyDialogSoft();
		Assert.True(GameHost.Run(() => State.GetSkinList().GetSkin("Blood Baron").IsUnlocked(), 300), "skin bought");
		ZenririoNetworkManager.Instance.GetCurrencies();
		PlayerLoop.RunFrames(20);
		Assert.Equal((300, 50), (Inventory.cSoft.amount, Inventory.cHard.amount));

		// A ticket pack is bought in helium from its widget's dialog; five tickets cost more than is left.
		shop.ChangeTab(ShopTabType.Tickets);
		PlayerLoop.RunFrames(1);
		Assert.Equal(new[] { ("1 tickets", "20"), ("5 tickets", "80") }, shop.tickets.Select(t => (t.amount.GetComponent<UnityEngine.UI.Text>().text, t.price.text)));
		BuyDialogWidget dialog = shop.buyDialogTickets;
		shop.tickets[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(dialog.gameObject.activeSelf && dialog.buyDialogEnough.activeSelf);
		Assert.Equal("20", dialog.hardPrices.Single().text);
		dialog.OnBuyDialogHard();
		Assert.True(GameHost.Run(() => Inventory.cArenaTickets.amount == 3, 300), "tickets bought");
		ZenririoNetworkManager.Instance.GetCurrencies();
		PlayerLoop.RunFrames(20);
		Assert.Equal((30, 3), (Inventory.cHard.amount, Inventory.cArenaTickets.amount));
		shop.tickets[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(dialog.buyDialogNotEnough.activeSelf && !dialog.buyDialogEnough.activeSelf);
		Assert.Equal("50", dialog.missingHelium.text);
		dialog.OnBuyHelium();
		PlayerLoop.RunFrames(20);
		Assert.Equal((30, 3), (Inventory.cHard.amount, Inventory.cArenaTickets.amount));
		Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Error);

		ShopHeliumEntry[] packs = null;
		Assert.True(GameHost.Run(() => (packs = shop.GetComponentInChildren<HeliumTabWidget>().content.GetComponentsInChildren<ShopHeliumEntry>()).Length == 2, 300), "helium packs");
		Assert.Equal(new[] { "100", "550" }, packs.Select(p => p.ammount.text));
		Assert.Equal(new[] { "0.99 EUR", "4.99 EUR" }, packs.Select(p => p.price.text));
		PremiumPurchaseWidget result = shop.premiumPurchaseWidget;
		packs[0].BuyButtonPressed();
		Assert.True(GameHost.Run(() => result.amountText.text == "0" && result.bad.activeSelf, 300), "unpaid");
		Assert.Equal(30, Inventory.cHard.amount);
		Billing.SetNextPurchasePaid();
		packs[0].BuyButtonPressed();
		Assert.True(GameHost.Run(() => result.amountText.text == "100" && result.good.activeSelf && Inventory.cHard.amount == 130, 300), "paid");
		var pending = AppStateSerializer.ReadFromBinaryFile<TransactionsRoot>(System.IO.Path.Combine(Application.persistentDataPath, "levels.dat"));
		Assert.Empty(pending.rootList);

		// An epic group with fewer than three skins draws the entries it has.
		var epic = UnityEngine.Object.Instantiate(shop.epicSkinGroupMaster, shop.skinGroupContent.transform).GetComponent<SkinEpicGroupWidget>();
		epic.SetProductList(State.GetProductList().GetProductSkinGroup().Where(p => p.hard.skin.metadata.group.name == "Legends").Take(2).ToList());
		Assert.Equal(2, epic.content.GetComponentsInChildren<ShopSkinEntry>().Length);
		Assert.Empty(Exceptions);
	}

	/// <summary>A first win on the meadow with all coins raises a new player a level: the XP overlay fills into level 2 and
	/// the level-up box arrives. Back through the level list on the main menu, where the level's stop still holds the time scale
	/// at 0, the box opens on the lootbox panel (picked, punched, pulled down), its gold and helium paid, the panel goes back with
	/// the gold, and the gold trophy it completes shows its overlay.</summary>
	[Fact]
	public void XpLevelUpsAndLootBoxes()
	{
		Registered();
		LevelTests.Restarted(() => { LevelTests.Layout(); PlayerLoop.Updating += () => Debug.unityLogger.logEnabled = true; });
		var xpOverlay = UnityEngine.Object.FindObjectOfType<ExperienceOverlay>();
		StateUser user = State.GetUser();
		LevelTests.PlayFromCard("1_meadow");
		GameObject player = Player.GetPlayer().gameObject;
		foreach (Coin coin in UnityEngine.Object.FindObjectsOfType<Coin>()) LevelTests.Touch(player, coin.gameObject);
		LevelTests.Touch(player, GameObject.Find("Carrot"));
		LevelTests.ShownPanel<WinPanel>().ProceedToLevelInfo();
		GoldRecieved gold = LevelTests.ShownPanel<GoldRecieved>();
		Assert.True(GameHost.Run(() => xpOverlay.levelText.text == "2" && xpOverlay.myPanel.anchoredPosition.y == 0f, 600), "XP overlay");
		Assert.True(GameHost.Run(() => xpOverlay.xpText.text.StartsWith(user.xpPoints + "/"), 200));
		Assert.True(GameHost.Run(() => !ExperienceOverlay.showingOverlay && xpOverlay.myPanel.anchoredPosition.y == 300f, 600), "XP overlay away");
		Assert.Equal(2, user.xpLevel);
		Assert.True(GameHost.Run(() => Inventory.GetUnopenedBoxes().Any(b => b.type == StateBoxType.Level2Box), 600), "the level-up box arrived");

		gold.ProceedToLevelInfo();
		LevelTests.ShownPanel<LevelInfoPanelNew>().GoToLevelSelect();
		LevelTests.ShownPanel<LevelSelectPanelNew>();
		Input.SetKeyDown(KeyCode.Escape);
		Assert.True(GameHost.Run(() => GameHost.Current == "MAIN_MENU", 600));
		Assert.Equal(0f, Time.timeScale);
		(int soft, int hard) = (Inventory.cSoft.amount, Inventory.cHard.amount);
		LootboxPanel panel = Show<LootboxPanel>("LOOTBOX_PANEL");
		object back = null;
		Router.AddRouterEventsListener((o, e) => { if (e.type == RouterEvent.Type.BackOneRoute) back = e.newRouteCall.param; });
		LootboxEntry entry = panel.lootboxGroupHolder.GetComponentsInChildren<LootboxEntry>().Single();
		panel.OpenTheBoxButton();
		var tap = new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(0, 500) };
		Assert.True(GameHost.Run(() => { entry.OnPointerClick(tap); return panel.footer.text == "PULL DOWN"; }, 600));
		PlayerLoop.RunFrames(120);
		entry.OnBeginDrag(tap);
		entry.OnEndDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(0, 100) });
		Assert.True(GameHost.Run(() => panel.openButtonText.text == "OK", 600), "the box opened");
		Assert.Equal((soft + 200, hard + 10), (Inventory.cSoft.amount, Inventory.cHard.amount));
		panel.OpenTheBoxButton();
		Assert.True(GameHost.Run(() => back is GoldRecievedParams, 600));
		Assert.Equal(200, ((GoldRecievedParams)back).ammountRecieved);
		Assert.Empty(Inventory.GetUnopenedBoxes());

		// Over 666 gold completes the gold trophy: its overlay slides in.
		var trophyOverlay = UnityEngine.Object.FindObjectOfType<AchievementOverlay>();
		Assert.True(GameHost.Run(() => trophyOverlay.myPanel.anchoredPosition.y == 0f, 600), "trophy overlay");
		Assert.True(AchievementsManager.Instance.GetAchievementList().OfType<GoldCollectedAchievement>().Single().Completed());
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
	public void ArenaEvent()
	{
		Registered();
		StateArenaDescriptor current = State.GetCurrentArena();
		StateArena arena = current.arena;
		Assert.Equal(("3_caves", StateArenaState.Open), (current.level.name, arena.GetArenaState()));
		ArenaMainPanel main = Show<ArenaMainPanel>("ARENA_MAIN");
		Assert.True(main.buyButtons.activeSelf && main.ticketButtonEnabled.activeSelf);
		// The panel's first showing sets up its header and the time left, in days.
		Assert.NotNull(main.headerInstantiator.myWidget);
		Assert.StartsWith((arena.TimeUntillEnd() + TimeSpan.FromSeconds(1)).Days.ToString("00") + "d ", main.timeLeftText.GetComponent<UnityEngine.UI.Text>().text);
		Assert.NotEqual(0, arena.TimeUntillEnd().Days);

		// A ticket buys three tries and the arena level loads; its manager takes the first try.
		main.StartArenaOnSelectedLevelTicket();
		Assert.True(GameHost.Run(() => GameHost.Current == "ARENA_PAY_DIALOG", 300));
		RouterLists.staticRoutes["ARENA_PAY_DIALOG"].route.GetComponent<ArenaPayDialog>().OnAnyClick();
		Assert.True(GameHost.Run(() => LoadManager.Instance.currentSceneData.playMode == PlayMode.Arena && arena.lastStartedArenaPlay != null, 600), "arena level");
		Assert.Equal("3_caves", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal((1, 3, 2, 1, StateCurrencyType.ArenaTicket), (Inventory.cArenaTickets.amount, arena.maxRetries, arena.retries, arena.playCount, arena.currencyType));

		// The run ends in 31.5 s, as the level's win stores it: the best run goes to the server and leads the board.
		StateArenaPlay run = arena.lastStartedArenaPlay;
		(run.time, run.replay) = (31.5f, "");
		arena.EndArenaPlay(run);
		Assert.True(GameHost.Run(() => arena.serverPlay != null, 300), "run uploaded");
		Assert.Equal(31.5f, arena.serverPlay.time);
		StateArenaPlayRankLists board = null;
		ZenririoNetworkManager.Instance.GetArenaLeaderboard(l => board = l);
		Assert.True(GameHost.Run(() => board != null, 300), "leaderboard");
		StateArenaPlay mine = arena.GetArenaRankForScope(RankScope.Global);
		Assert.Equal((1, 31.5f), (mine.rank, mine.time));

		// The summary offers the ticket back for a video; with none watched, nothing comes back.
		ArenaSummaryPanel summary = Show<ArenaSummaryPanel>("ARENA_SUMMARY");
		Assert.True(summary.refundButton.activeSelf && summary.refundTicketImage.activeSelf);
		summary.OnRefund();
		Assert.True(GameHost.Run(() => GameHost.Current == "ARENA_MAIN", 600));
		ZenririoNetworkManager.Instance.GetCurrencies();
		PlayerLoop.RunFrames(20);
		Assert.Equal(1, Inventory.cArenaTickets.amount);
	}

	/// <summary>The challenge panel of a new player, whose challenges are on the level after the tutorial.</summary>
	static DailyChallengesPanel ChallengePanel()
	{
		Registered();
		return Show<DailyChallengesPanel>("DAILY_CHALLENGES_PANEL");
	}

	/// <summary>The player's part of a run: the first touch starts it, reaching the carrot after time seconds ends it.
	/// Returns the route the level ends on.</summary>
	static string PlayRun(float time)
	{
		SceneData scene = null;
		Assert.True(GameHost.Run(() => (scene = LoadManager.Instance.currentSceneData).levelState == LevelState.ReadyToStart, 600), "level ready");
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StartTheGameRequest, null));
		Assert.True(GameHost.Run(() => scene.levelState == LevelState.Playing, 100), "playing");
		EventManager.Instance.SendPlayerEvent(new PlayerEvent(PlayerEvent.Type.PlayerWon, time));
		Assert.True(GameHost.Run(() => GameHost.Current.StartsWith("DAILY_CHALLENGE"), 600), "challenge outcome");
		return GameHost.Current;
	}

	[Fact]
	public void DailyChallenge()
	{
		DailyChallengesPanel panel = ChallengePanel();
		StateUserChallenge challenge = State.GetChallengeList().GetActiveChallenge();
		Assert.Equal((StateChallengeType.AllCoins, "1_meadow"), (challenge.type, challenge.level.name));
		PlayerLoop.RunFrames(2);
		Assert.Equal(string.Format(DailyChallengesPanel.allCoinsText, "Meadow", 32), panel.questDescription.text);
		Assert.True(panel.playButton.activeSelf && !panel.completedText.activeSelf);

		// The level loads in challenge mode; a run in time that misses the coins fails the challenge.
		panel.PlayTheLevel();
		Assert.Equal("DAILY_CHALLENGE_FAIL_PANEL", PlayRun(20f));
		SceneData scene = LoadManager.Instance.currentSceneData;
		Assert.Equal(("1_meadow", LevelPlayMode.DailyChallenge, PlayMode.Solo), (scene.levelData.levelName, scene.levelPlayMode, scene.playMode));
		Assert.Same(challenge, scene.levelChallenge);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void SpeedRunChallengeIsWonOnlyUnderTheScaledParTime()
	{
		DailyChallengesPanel panel = ChallengePanel();
		// With the coin challenge done, the speed run is the active one: par 25 s times 0.8.
		State.GetChallengeList().challenges[0].status = false;
		// The same on a device whose language writes 0,8.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { panel.Init(); } finally { CultureInfo.CurrentCulture = culture; }
		Assert.Equal(string.Format(DailyChallengesPanel.superParTimeText, "Meadow", 20), panel.questDescription.text);
		panel.PlayTheLevel();
		Assert.Equal("DAILY_CHALLENGE_FAIL_PANEL", PlayRun(20.5f));
		RouterLists.staticRoutes["DAILY_CHALLENGE_FAIL_PANEL"].route.GetComponent<DailyChallengeFailPanel>().RestartLevel();
		Assert.Equal("DAILY_CHALLENGES_PANEL", PlayRun(19.5f));
		// A challenge win is not a level result: the level's own best stays unset.
		PlayerLoop.RunFrames(50);
		Assert.Equal(0f, State.GetLevelPlayList().GetLevelPlayByName("1_meadow").time);
		Assert.Empty(Exceptions);
	}
}
