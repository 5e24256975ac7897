/*
 * Shows the arena screen: the player's best and last run times, comparisons with country and
 * friend rankings, a sorted run graph, the reward box, player counts and the retry buy/continue
 * buttons. PreShow loads the current arena from AppStateManager and fills every section, then asks
 * the network manager for rankings; OnArenaRankings redraws the times and reward when they arrive.
 * PreShow registers arena start/end listeners and a handler on the static tab event, and PreHide
 * removes them, so the two must stay paired. Arena start/end callbacks and PreShow all write
 * arenaClosed, whose setter refreshes the countdown text. Tab buttons toggle the graph-only
 * objects and broadcast the new and previous tab through the static event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using TMPro;

public enum ArenaMainPanelTabType {
	Summary,
	RunDetails,
	Friends,
	Country
}

public enum ArenaMainPanelType {
	NormalPanel,
	GraphPanel
}

public class ArenaMainPanel : UIPanelBase {
	public ArenaMainPanelType type = ArenaMainPanelType.NormalPanel;
	public int worldIndex = 2;
	public int worldNumber;
	public TimeText bestRunText;
	public TimeText bestRunDiffText;
	public TimeText lastRunText;
	public TimeText lastRunDiffText;
	public TextMeshProUGUI countryBestRunNameText;
	public TimeText countryBestRunDiffText;
	public TextMeshProUGUI countryNextRunNameText;
	public TimeText countryNextRunDiffText;
	public TextMeshProUGUI friendBestRunNameText;
	public TimeText friendBestRunDiffText;
	public TextMeshProUGUI friendNextRunNameText;
	public TimeText friendNextRunDiffText;
	public TimeText timeLeftText;

	public GameObject raceButton;
	public GameObject rewardsButton;
	/// <summary>
	/// Optional; when unassigned, ranking results are ignored in OnArenaRankings and the
	/// Summary/Friends/Country tabs only toggle objects.
	/// </summary>
	public RankedListWidget rankedListWidget;
	public List<GameObject> hideOnGraphList;
	public List<GameObject> showOnGraphList;
	/// <summary>
	/// Graph rows, filled in ascending time order by SetTimeTexts; rows beyond the number of
	/// available runs are hidden.
	/// </summary>
	public List<ArenaTimeEntry> arenaGraphRuns;
	public InfoImagesWidget infoImagesWidget;
	public InfoImageInstantiator infoImagesInstantiator;
	public ArenaHeaderInstantiator headerInstantiator;
    public TextMeshProUGUI coinButton;
    public TextMeshProUGUI ticketButton;
    public TextMeshProUGUI coinButtonDisabledText;
    public TextMeshProUGUI ticketButtonDisabledText;

    public GameObject buyButtons;
    public GameObject continueButtons;
    public GameObject coinButtonEnabled;
    public GameObject coinButtonDisabled;
    public GameObject ticketButtonEnabled;
    public GameObject ticketButtonDisabled;

    public string coinAmountFormat = "{0}";
    public string ticketAmountFormat = "{0}x";

    /// <summary>
    /// Gates every write to the three count texts, so panels without counts can leave them
    /// unassigned.
    /// </summary>
    public bool hasCounts;
    public TextMeshProUGUI globalCount;
    public TextMeshProUGUI countryCount;
    public TextMeshProUGUI friendsCount;

    public SpineSkinController rewardedBox;
    public TextMeshProUGUI boxTier;

    private ArenaMainPanelTabType tabType;
    private HeaderWidget header;
    private StateArenaDescriptor currentArena;
    /// <summary>
    /// Static, so it is shared by every panel instance; SendEvent reaches every handler added
    /// through AddArenaMainistener.
    /// </summary>
    private static event EventHandler<ArenaMainEvent> arenaMainEvents;

    private bool _arenaClosed;
    /// <summary>
    /// Each assignment, even of the same value, recomputes the countdown once from the current
    /// arena; nothing shown here re-runs it over time.
    /// </summary>
    public bool arenaClosed {
        get {
            return _arenaClosed;
        }
        set {
            _arenaClosed = value;
            if (_arenaClosed) {
                SetArenaClosed();
            } else {
                SetArenaOpen();
            }
        }
    }

    private StateProduct coinProduct;
    private StateProduct ticketProduct;

    /// <summary>
    /// Only the normal panel shows a reward. A missing best play first sets the red skin and a
    /// prompt, but when ranking lists exist they then overwrite both with the box tier name and
    /// skin, so the ranking lists take priority.
    /// </summary>
    private void SetReward() {
        if(this.type == ArenaMainPanelType.NormalPanel) {
            if(currentArena.arena.bestArenaPlay == null) {
                rewardedBox.SetSkin("red");
                boxTier.text = "Play to earn a reward!";
            }

            if(currentArena.arena.rankingLists != null) {
                StateBoxType boxType = currentArena.arena.rankingLists.boxType;
                boxTier.text = GetLootboxName(boxType);
                rewardedBox.SetSkin(GetLootboxSkinId(boxType));
            }
        }
    }

    /// <summary>
    /// Positive infinity is the value passed to a TimeText when there is no run to show. Both diff
    /// texts compare the player's run against the arena's bestRankPlay and fall back to infinity
    /// without it.
    /// </summary>
    private void SetTimeTexts() {
        if(this.type == ArenaMainPanelType.NormalPanel) {
            if(currentArena.arena.bestArenaPlay != null) {
                bestRunText.SetTime(currentArena.arena.bestArenaPlay.time);
                if(currentArena.arena.bestRankPlay != null) {
                    StateArenaPlay compareTime = currentArena.arena.bestRankPlay;
                    bestRunDiffText.SetTimes(currentArena.arena.bestArenaPlay.time, compareTime.time);
                } else {
                    bestRunDiffText.SetTime(float.PositiveInfinity);
                }
            } else {
                bestRunText.SetTime(float.PositiveInfinity);
                bestRunDiffText.SetTime(float.PositiveInfinity);
            }

            if(currentArena.arena.lastArenaPlay != null) {
                lastRunText.SetTime(currentArena.arena.lastArenaPlay.time);
                if(currentArena.arena.bestRankPlay != null) {
                    StateArenaPlay compareTime = currentArena.arena.bestRankPlay;
                    lastRunDiffText.SetTimes(currentArena.arena.lastArenaPlay.time, compareTime.time);
                } else {
                    lastRunDiffText.SetTime(float.PositiveInfinity);
                }
            } else {
                lastRunText.SetTime(float.PositiveInfinity);
                lastRunDiffText.SetTime(float.PositiveInfinity);
            }

            // The local named bestRankPlay holds the arena's bestArenaPlay, and bestPlay holds
            // bestRankPlay; the country and friend diffs and the graph's player entry all use the
            // player's own best run.
            StateArenaPlay lastPlay = currentArena.arena.lastArenaPlay;
            StateArenaPlay bestRankPlay = currentArena.arena.bestArenaPlay;
            StateArenaPlay bestPlay = currentArena.arena.bestRankPlay;
            StateArenaPlay bestCountryPlay = currentArena.arena.bestCountryRankPlay;
            StateArenaPlay bestFriendPlay = currentArena.arena.bestFriendRankPlay;

            ArenaPlayerNameAndTime bestRankPlayerNameAndTime = ArenaPlayerNameAndTime.SetNameAndTime(bestRankPlay);
            ArenaPlayerNameAndTime nextCountryRankPlayerNameAndTime = ArenaPlayerNameAndTime.SetNameAndTime(currentArena.arena.GetRankingClosestToPlayer(RankScope.Country));
            ArenaPlayerNameAndTime nextFriendRankPlayerNameAndTime = ArenaPlayerNameAndTime.SetNameAndTime(currentArena.arena.GetRankingClosestToPlayer(RankScope.Friends));

            ArenaPlayerNameAndTime bestCountryPlayerNameAndTime = ArenaPlayerNameAndTime.SetNameAndTime(bestCountryPlay);
            ArenaPlayerNameAndTime bestFriendPlayerNameAndTime = ArenaPlayerNameAndTime.SetNameAndTime(bestFriendPlay);

            countryBestRunNameText.text = bestCountryPlayerNameAndTime.name;
            countryBestRunDiffText.SetTimes(bestCountryPlayerNameAndTime.time, bestRankPlayerNameAndTime.time);
            countryNextRunNameText.text = nextCountryRankPlayerNameAndTime.name;
            countryNextRunDiffText.SetTimes(nextCountryRankPlayerNameAndTime.time, bestRankPlayerNameAndTime.time);

            friendBestRunNameText.text = bestFriendPlayerNameAndTime.name;
            friendBestRunDiffText.SetTimes(bestFriendPlayerNameAndTime.time, bestRankPlayerNameAndTime.time);
            friendNextRunNameText.text = nextFriendRankPlayerNameAndTime.name;
            friendNextRunDiffText.SetTimes(nextFriendRankPlayerNameAndTime.time, bestRankPlayerNameAndTime.time);

            List<StateArenaPlay> rankPlayList = currentArena.arena.GetRankingsForGraphWithoutPlayer();

            List<ArenaTimingHolder> holderList = new List<ArenaTimingHolder>();

            // The player's run joins the graph only when it exists and has a finite time.
            if(bestRankPlay != null && !float.IsInfinity(bestRankPlay.time)) {
                holderList.Add(new ArenaTimingHolder(bestRankPlay, ArenaTimeType.Player));
            }

            if(rankPlayList != null) {
                // The i-th ranking returned for the graph is tagged with the i-th of these types,
                // which decides its colour below.
                List<ArenaTimeType> types = new List<ArenaTimeType> { ArenaTimeType.Best, ArenaTimeType.Country, ArenaTimeType.Friend };

                for(int i = 0; i < rankPlayList.Count; i++) {
                    holderList.Add(new ArenaTimingHolder(rankPlayList[i], types[i]));
                }
            }

            // Sorted fastest first, and every row is measured against holderList[0]. Example: best
            // 58.5, country 60.1, player 62.0 gives rows 58.5, 60.1, 62.0, each compared with
            // 58.5; a fourth row would be hidden.
            holderList = holderList.OrderBy(p => p.arenaPlay.time).ToList();

            for(int i = 0; i < arenaGraphRuns.Count; i++) {
                if(i < holderList.Count) {
                    // The player's row is labelled "YOU" instead of a user name.
                    if(holderList[i].type == ArenaTimeType.Player)
                        arenaGraphRuns[i].SetTimesWithPlayer(holderList[i].arenaPlay.time, holderList[0].arenaPlay.time, "YOU");
                    else
                        arenaGraphRuns[i].SetTimesWithPlayer(holderList[i].arenaPlay.time, holderList[0].arenaPlay.time, holderList[i].arenaPlay.user.name);

                    switch(holderList[i].type) {
                        case ArenaTimeType.Best:
                            arenaGraphRuns[i].SetColor(RabbitColors.White);
                            break;
                        case ArenaTimeType.Player:
                            arenaGraphRuns[i].SetColor(RabbitColors.Yellow);
                            break;
                        case ArenaTimeType.Country:
                            arenaGraphRuns[i].SetColor(RabbitColors.Orange);
                            break;
                        case ArenaTimeType.Friend:
                            arenaGraphRuns[i].SetColor(RabbitColors.Blue);
                            break;
                        default:
                            arenaGraphRuns[i].SetColor(RabbitColors.White);
                            break;
                    }

                    arenaGraphRuns[i].Show();
                } else {
                    arenaGraphRuns[i].Hide();
                }
            }
        }
    }

    private void ArenaMainEventRecieved(object sender, ArenaMainEvent e) {

    }

    /// <summary>
    /// Callback passed to UpdateCounts in PreShow; it copies the arena's current counts into the
    /// texts.
    /// </summary>
    private void UpdateArenaCounts() {
        if (hasCounts) {
            this.globalCount.text = currentArena.arena.currentGlobalCount.ToString();
            this.countryCount.text = currentArena.arena.currentCountryCount.ToString();
            this.friendsCount.text = currentArena.arena.currentFriendsCount.ToString();
        }
    }


    /// <summary>
    /// Runs to completion in one step (it ends with yield break). The arena plays are checked and
    /// pruned before any text is filled, so the time texts and graph reflect the cleaned state.
    /// </summary>
    public override IEnumerator PreShow(RouteParams returnValue, object param = null) {
		PreShowStaticStuff ();
		// Paired with RemoveArenaMainListener in PreHide; a show without a hide would leave this
		// panel's handler on the static event.
		AddArenaMainistener (ArenaMainEventRecieved);
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));

        SingletonBase<AppStateManager>.Instance.AddArenaStartListener(OnArenaStart);
		SingletonBase<AppStateManager>.Instance.AddArenaEndListener(OnArenaEnd);

		currentArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena();
		currentArena.arena.CheckStartedArenaPlays();
		currentArena.arena.ClearUselessArenaPlays();

		// The instantiator is used only when the widget is assigned, and it is started with the
		// arena level's name.
		if (infoImagesWidget != null) {
			infoImagesWidget.Init ();
			infoImagesInstantiator.StartInstantiation (currentArena.level.name);
		}

		SetTimeTexts ();
        SetReward();

        if(hasCounts) {
            // The cached counts are written right away. UpdateArenaCounts writes them again
            // whenever UpdateCounts invokes it.
            currentArena.arena.UpdateCounts(UpdateArenaCounts);
            friendsCount.text = currentArena.arena.currentFriendsCount.ToString();
            countryCount.text = currentArena.arena.currentCountryCount.ToString();
            globalCount.text = currentArena.arena.currentGlobalCount.ToString();
        }

        SetBottomButtons();

        // With no plays yet the leaderboard is requested, otherwise the player's ranking; both
        // results go to OnArenaRankings.
        if(currentArena.arena.playCount == 0) {
            SingletonBase<ZenririoNetworkManager>.Instance.GetArenaLeaderboard(OnArenaRankings);
        } else {
            SingletonBase<ZenririoNetworkManager>.Instance.GetArenaRanking(OnArenaRankings);
        }


        header = headerInstantiator.myWidget.GetComponent<HeaderWidget>();
		header.SetLevel(currentArena.levelData);
		header.SetHeaderTitle("arena_header_title");

		// NotStarted and Closed both count as closed, so the countdown shows time until start for
		// both; Open shows time until end.
		switch(currentArena.arena.GetArenaState()) {
			case StateArenaState.NotStarted:
				arenaClosed = true;
				break;
			case StateArenaState.Open:
				arenaClosed = false;
				break;
			case StateArenaState.Closed:
				arenaClosed = true;
				break;
		}

		Data.SetOverrideLastPlayedToNullOnce();

		// At this point tabType still holds its previous value (Summary, the enum default, on
		// first show), which is sent as the old tab in the event.
		ChangeTabToSummary();
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StopLevel, false));
        yield break;
	}

	/// <summary>
	/// Everything here, including the serverPlay update and the redraw, happens only when
	/// rankedListWidget is assigned.
	/// </summary>
	private void OnArenaRankings(StateArenaPlayRankLists l) {
		if (rankedListWidget != null) {
			rankedListWidget.SetRanksByArenaRankLists (l);

			// Copies the server's rank for this user into the locally stored best play and saves
			// app state, so the local record follows the server ranking.
			StateArenaPlay realResult = l.global.FirstOrDefault(p => p.user.id == SingletonBase<AppStateManager>.Instance.GetUser().id);
            if(realResult != null) {
                StateArenaPlay localState = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestArenaPlay;
                if(localState != null) {
                    localState.rank = realResult.rank;
                    SingletonBase<AppStateManager>.Instance.SaveAppState();
                }
            }

            // List.Find yields null when the user is absent, so serverPlay is cleared in that
            // case.
            currentArena.arena.serverPlay = l.global.Find(p => p.user.id == SingletonBase<AppStateManager>.Instance.GetUser().id);
            SetTimeTexts ();
            SetReward();
        }
	}

	/// <summary>
	/// If both button groups exist and retries remain, only the continue buttons are shown and the
	/// method returns before touching products. Otherwise, including when either group is
	/// unassigned, it picks the first ArenaRetries product priced in soft currency and the first
	/// priced in arena tickets, and compares them with the inventory.
	/// </summary>
	public void SetBottomButtons() {
        if ((buyButtons != null) && (continueButtons != null)) {
            if (currentArena.arena.retries > 0) {
                buyButtons.SetActive(false);
                continueButtons.SetActive(true);
                return;
            } else {
                buyButtons.SetActive(true);
                continueButtons.SetActive(false);
            }
        }

        List<StateProduct> arenaProducts = SingletonBase<AppStateManager>.Instance.GetProductList().GetProductListByType(StateProductType.ArenaRetries);
        coinProduct = arenaProducts.FirstOrDefault(p => p.currency == StateCurrencyType.Soft);
        ticketProduct = arenaProducts.FirstOrDefault(p => p.currency == StateCurrencyType.ArenaTicket);

        StateCurrency coin = SingletonBase<AppStateManager>.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.Soft);
        StateCurrency ticket = SingletonBase<AppStateManager>.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.ArenaTicket);

        // A button is disabled only when the balance is below the price. Example: 80 coins against
        // a price of 100 shows the disabled coin button; exactly 100 enables it.
        if(coin.amount < coinProduct.GetPriceAmount()) {
            coinButtonDisabled.SetActive(true);
            coinButtonEnabled.SetActive(false);
        } else {
            coinButtonDisabled.SetActive(false);
            coinButtonEnabled.SetActive(true);
        }

        if(ticket.amount < ticketProduct.GetPriceAmount()) {
            ticketButtonDisabled.SetActive(true);
            ticketButtonEnabled.SetActive(false);
        } else {
            ticketButtonDisabled.SetActive(false);
            ticketButtonEnabled.SetActive(true);
        }

        // The price is inserted into the configured formats, e.g. a ticket price of 2 with "{0}x"
        // becomes "2x".
        coinButton.text = string.Format(coinAmountFormat, coinProduct.GetPriceAmount());
        coinButtonDisabledText.text = string.Format(coinAmountFormat, coinProduct.GetPriceAmount());
        ticketButton.text = string.Format(ticketAmountFormat, ticketProduct.GetPriceAmount());
    }

	public override void PostShow(RouteParams returnValue, object param = null) {
		base.PostShow (returnValue, param);
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
    }

    /// <summary>
    /// Unregisters exactly the listeners added in PreShow.
    /// </summary>
    public override IEnumerator PreHide(RouteParams returnValue, object param = null) {
		PreHideStaticStuff ();
				
		SingletonBase<AppStateManager>.Instance.RemoveArenaStartListener(OnArenaStart);
		SingletonBase<AppStateManager>.Instance.RemoveArenaEndListener(OnArenaEnd);

		RemoveArenaMainListener (ArenaMainEventRecieved);

		yield break;
	}

	// States, Events and Updates

	private void OnArenaStart(StateArena arena) {
		// The arena is re-read from AppStateManager rather than taken from the argument before the
		// countdown is recomputed.
		currentArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena();
		arenaClosed = false;
	}

	private void OnArenaEnd(StateArena arena) {
		currentArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena();
		arenaClosed = true;
	}


    /// <summary>
    /// Opens the payment dialog with the product chosen in SetBottomButtons, so that method must
    /// have reached the product lookup first.
    /// </summary>
    public void StartArenaOnSelectedLevelCoins() {
        Debug.Log(coinProduct);
        StartRouteModal("ARENA_PAY_DIALOG", coinProduct);
    }

    public void StartArenaOnSelectedLevelTicket() {
        Debug.Log(ticketProduct);
        StartRouteModal("ARENA_PAY_DIALOG", ticketProduct);
    }

    public void ContinueArena() {
        SingletonBase<LoadManager>.Instance.LoadSpecificLevel(currentArena.levelData.worldNumber, currentArena.levelData.worldIndex, PlayMode.Arena, true, true);
    }

    /// <summary>
    /// The normal panel always replays the global best. The graph panel uses the current tab, and
    /// RunDetails falls to the default and also replays global.
    /// </summary>
    public void WatchBest() {
        MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.SendArenaAnalytic(ArenaAnalyticType.Replay);
        RankScope replayScope;
        if(this.type == ArenaMainPanelType.NormalPanel) {
            replayScope = RankScope.Global;
        } else {
            switch(this.tabType) {
                case ArenaMainPanelTabType.Summary:
                    replayScope = RankScope.Global;
                    break;
                case ArenaMainPanelTabType.Friends:
                    replayScope = RankScope.Friends;
                    break;
                case ArenaMainPanelTabType.Country:
                    replayScope = RankScope.Country;
                    break;
                default:
                    replayScope = RankScope.Global;
                    break;
            }
        }
        SingletonBase<LoadManager>.Instance.LoadSpecificLevel(currentArena.levelData.worldNumber, currentArena.levelData.worldIndex, PlayMode.ArenaReplay, true, true, LevelPlayMode.Undefined, replayScope);

    }

    // UI Actions


    private void Update() {
        // Escape returns to the main menu only while CanProcessEscape allows it.
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            this.GoToMainMenu();
        }
    }

    public void GoToMainMenu() {
		StartCoroutine (SwitchToNextPanel (() => {
            SingletonBase<Router>.Instance.StartRouteSync("MAIN_MENU", PanelAnimationDirection.SlideDown);
        }));
	}

	//Animations and stuff

	private IEnumerator SwitchToNextPanel(Action onDone) {
		if(rankedListWidget != null) {
			yield return rankedListWidget.ClearAll(false);
		}

		onDone.Invoke();
	}

	private void SetArenaClosed() {
		// One second is added to the remaining seconds, e.g. 59.4 seconds until start is shown as
		// 60.4.
		timeLeftText.SetTime(((float)currentArena.arena.TimeUntillStart ().TotalSeconds) + 1f);
	}

	private void SetArenaOpen() {
		timeLeftText.SetTime(((float)currentArena.arena.TimeUntillEnd ().TotalSeconds) + 1f);
	}

	// Buttons

	public void ChangeTabToSummary() {
		MultipleObjectsOnSingleton<EventManager, MenuLifecycleManager>.Instance.SendAnalyticMenuEvent(this.myRoute.id, null, "summary");
		SetHideOnGraph (true);
		// The event carries the new tab and the previous one, so tabType must be updated only
		// after SendEvent; the same order holds in every tab method.
		SendEvent (new ArenaMainEvent (ArenaMainPanelTabType.Summary, tabType));
		tabType = ArenaMainPanelTabType.Summary;
		if (rankedListWidget != null)
			rankedListWidget.SetScope (RankScope.Global);
	}

	public void ChangeTabToFriends() {
		MultipleObjectsOnSingleton<EventManager, MenuLifecycleManager>.Instance.SendAnalyticMenuEvent(this.myRoute.id, null, "friends");
		SetHideOnGraph (true);
		SendEvent (new ArenaMainEvent (ArenaMainPanelTabType.Friends, tabType));
		tabType = ArenaMainPanelTabType.Friends;

		if(rankedListWidget != null) {
            rankedListWidget.SetScope(RankScope.Friends);
			// The first callback re-requests rankings with the same playCount rule as PreShow,
			// feeding OnArenaRankings; the second resets the ranked list.
			rankedListWidget.SetFacebookCallback(() => {
                if(currentArena.arena.playCount == 0) {
                    SingletonBase<ZenririoNetworkManager>.Instance.GetArenaLeaderboard(OnArenaRankings);
                } else {
                    SingletonBase<ZenririoNetworkManager>.Instance.GetArenaRanking(OnArenaRankings);
                }
            }, () => {
				rankedListWidget.ResetList ();
			});
		}
	}

	public void ChangeTabToRunDetails() {
		MultipleObjectsOnSingleton<EventManager, MenuLifecycleManager>.Instance.SendAnalyticMenuEvent(this.myRoute.id, null, "graph");
		// The only tab that passes false, hiding the hideOnGraph objects and showing the graph
		// objects.
		SetHideOnGraph (false);

		SendEvent (new ArenaMainEvent (ArenaMainPanelTabType.RunDetails, tabType));
		tabType = ArenaMainPanelTabType.RunDetails;
	}

	public void ChangeTabToCountry() {
		MultipleObjectsOnSingleton<EventManager, MenuLifecycleManager>.Instance.SendAnalyticMenuEvent(this.myRoute.id, null, "country");
		SetHideOnGraph (true);
		SendEvent (new ArenaMainEvent (ArenaMainPanelTabType.Country, tabType) );
		tabType = ArenaMainPanelTabType.Country;

		if (rankedListWidget != null) {
			rankedListWidget.SetScope (RankScope.Country);
		}
	}

	/// <summary>
	/// Toggles between Country and Friends. On Summary with ranking lists it opens the lootbox
	/// modal for the current box type. RunDetails does nothing.
	/// </summary>
	public void SwitchButtonPressed() {
		if (tabType == ArenaMainPanelTabType.Country) {
			ChangeTabToFriends ();
		} else if (tabType == ArenaMainPanelTabType.Friends) {
			ChangeTabToCountry ();
		} else if (tabType == ArenaMainPanelTabType.Summary && currentArena.arena.rankingLists != null) {
            StateBoxType box = currentArena.arena.rankingLists.boxType;
            SingletonBase<Router>.Instance.StartRouteModal("ARENA_LOOTBOX_PANEL", new ArenaLootboxParams { boxType = box });
        }
	}

    /// <summary>
    /// True activates hideOnGraphList and deactivates showOnGraphList, false does the reverse; null
    /// lists and null entries are skipped.
    /// </summary>
    private void SetHideOnGraph(bool value) {
		if (hideOnGraphList != null) {
			foreach (GameObject o in hideOnGraphList) {
				if (o == null)
					continue;

				o.SetActive (value);
			}
		}

		if (showOnGraphList != null) {
			foreach (GameObject o in showOnGraphList) {
				if (o == null)
					continue;
				
				o.SetActive (!value);
			}
		}
    }

    /// <summary>
    /// Maps the five arena tiers to display names; any other box type gets the generic name.
    /// </summary>
    public static string GetLootboxName(StateBoxType boxType) {
        switch(boxType) {
            case StateBoxType.ArenaTier1:
                return "GALAXY BOX!";
            case StateBoxType.ArenaTier2:
                return "STAR BOX!";
            case StateBoxType.ArenaTier3:
                return "PLANET BOX!";
            case StateBoxType.ArenaTier4:
                return "MOON BOX!";
            case StateBoxType.ArenaTier5:
                return "ASTEROID BOX!";
            default:
                return "LOOTBOX!";
        }
    }

    /// <summary>
    /// Tiers 1–2 use the "arena" skin, tier 3 "epic", and tiers 4–5 and any other type "red".
    /// </summary>
    public static string GetLootboxSkinId(StateBoxType boxType) {
        switch(boxType) {
            case StateBoxType.ArenaTier1:
                return "arena";
            case StateBoxType.ArenaTier2:
                return "arena";
            case StateBoxType.ArenaTier3:
                return "epic";
            case StateBoxType.ArenaTier4:
                return "red";
            case StateBoxType.ArenaTier5:
                return "red";
            default:
                return "red";
        }
    }

    // static stuff

    public static void SendEvent(ArenaMainEvent e, object sender = null) {
        // An event with no subscribers is null, so raising it is skipped then; with handlers,
        // every registered panel receives the event.
        if(arenaMainEvents != null) {
			arenaMainEvents(sender, e);
		}
	}

	public static void AddArenaMainistener(EventHandler<ArenaMainEvent> listener) {
		arenaMainEvents += listener;
	}

	public static void RemoveArenaMainListener(EventHandler<ArenaMainEvent> listener) {
		arenaMainEvents -= listener;
	}
}
