/*
 * Shows an alternate post-death screen for the current level, with a paid level skip, a replay
 * that may need an ad first, help, exit to level info and continuing the level. PreShow loads the
 * current level, runs Setup to choose which buttons appear, turns the RectMask2D off and starts
 * the PreShow element animations; PreHide turns the mask back on. The panel also acts as the buy
 * dialog's parent: SkipLevel opens that dialog with a purchase action, and OnNotEnoughHelium leads
 * to the shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DeathPanelAlternate : UIPanelBase, IBuyDialogParent
{
	public StoryDeathAlternateHeaderInstantiator header;
	public GameObject skipLevelButton;
	public GameObject watchReplayAd;
	public GameObject watchReplayNoAd;
	public BuyDialogWidget buyDialog;
	public PurchaseDialogWidget purchaseDialog;
	LevelDataEntry level;

	bool restartLevelAfter;

	public void OpenBuyDialog(Action<Action> onHardAction, int priceHard)
	{
		// Passes this panel as the dialog's parent, together with the action to run on
		// confirmation and the hard-currency price.
		buyDialog.OpenBuyDialog(this, onHardAction, priceHard);
	}

	public void OpenPurchaseDialog()
	{
		purchaseDialog.OpenDialog();
	}

	public void ClosePurchaseDialog()
	{
		purchaseDialog.CloseDialog();
	}


	public void OnNotEnoughHelium()
	{
		// Routes to the shop's helium tab only after the fade-in completes; returnToLevelInfo
		// carries the current level.
		UITransitionCanvas.WaitForFadeInAutonomous(() => {
			Router.Instance.StartRouteSync("SHOP_PANEL", PanelAnimationDirection.SlideUp, new ShopPanelParams { tab = ShopTabType.Helium, returnToLevelInfo = level });
		});

	}


	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (CanProcessEscape())
			{
				if (InputManager.uiInputDisabled)
				{
					return;
				}
				InputManager.uiInputDisabled = true;
				Router.Instance.StartRoute("LEVEL_INFO", GetComponent<RouteUIParamLevelInfo>());

			}
		}
	}

	public override IEnumerator PreShow(RouteParams returnValue, object param = null)
	{
		PreShowStaticStuff();
		// Cleared on each showing; only ContinueLevel sets it.
		restartLevelAfter = false;
		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));

		LevelDataEntry _level = Data.GetCurrentLevelData();
		if (_level != null)
		{
			level = _level;
		}
		else
		{
			Debug.LogError("There is no current level - something went terribly wrong!");
		}

		Setup();
		mask.enabled = false;
		DoAnimations(ElementAnimationParam.Trigger.PreShow);
		yield break;

	}

	public UnityEngine.UI.RectMask2D mask;

	void Setup()
	{
		// Header
		HeaderWidget headerWidget = header.myWidget.GetComponent<HeaderWidget>();
		headerWidget.SetLevel(level);

		StateLevelPlay myLevelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(level.levelName);
		// The skip button appears only while the level after this one is still locked.
		if (SingletonBase<AppStateManager>.Instance.GetLevelPlayList().IsNextLevelLocked(myLevelPlay))
		{
			skipLevelButton.SetActive(true);
		}
		else
		{
			skipLevelButton.SetActive(false);
		}

		// While replays are not enabled, the ad-gated button is shown instead, and an ad event is
		// recorded each time Setup runs.
		if (!RabbitUtils.ShouldEnableReplay(level))
		{
			watchReplayAd.SetActive(true);
			SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddAdEvent("replay_unlock");
			watchReplayNoAd.SetActive(false);
		}
		else
		{
			watchReplayAd.SetActive(false);
			watchReplayNoAd.SetActive(true);
		}
	}

	public void GoToLevelSelect()
	{
		DialogParams dialogParams = new DialogParams();
		dialogParams.onOk = () => {
			// Clears the interrupted-level marker before leaving for level info.
			SettingsPanelNEW.levelInterrupted = null;
			ParamUILevelInfo levelInfoParams = new ParamUILevelInfo(level, FromPanel.DeathPanel);
			Router.Instance.StartRouteSync("LEVEL_INFO", PanelAnimationDirection.SlideDown, levelInfoParams);
		};
		Router.Instance.StartRouteModal("EXIT_LEVEL_DIALOG", dialogParams);

	}

	public override IEnumerator PreHide(RouteParams returnValue, object param = null)
	{
		PreHideStaticStuff();
		mask.enabled = true;
		yield break;
	}

	public void SkipLevel()
	{

		StateLevelPlay levelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(level.levelName);

		List<StateProduct> levelSkips = SingletonBase<AppStateManager>.Instance.GetProductList().GetProductListByType(StateProductType.LevelSkip);
		// Only the first LevelSkip product is offered; if the list has none, the method does
		// nothing.
		StateProduct skip = levelSkips.FirstOrDefault();
		if (skip != null)
		{
			// The buy dialog calls this with its own onComplete, which both outcomes invoke; a
			// successful purchase also records an analytics event with the currency, price,
			// product and level, then routes to level info.
			OpenBuyDialog((Action onComplete) => {
				StateProduct myProduct = skip;
				Action onPurchased = () => {
					onComplete();
					SettingsPanelNEW.levelInterrupted = null;
					ParamUILevelInfo levelInfoParams = new ParamUILevelInfo(level, FromPanel.DeathPanel);

					ApiAnalytic.AnalyticEventBasic _eventData;
					{
						_eventData = new ApiAnalytic.AnalyticEventBasic();
						_eventData.parameters.currency_type = skip.price.currencyType.ToString();
						_eventData.parameters.level_id = levelPlay.level.id.ToString();
						_eventData.parameters.level_name = levelPlay.level.name;
						_eventData.parameters.amount = skip.GetPriceAmount().ToString();
						_eventData.parameters.product_id = skip.id.ToString();
						SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("level_skip_buy", _eventData);
					}


					Router.Instance.StartRouteSync("LEVEL_INFO", PanelAnimationDirection.SlideDown, levelInfoParams);
				};
				Action onFailed = () => {
					onComplete();
				};
				StateLevelPlay myLevelPlay = levelPlay;
				// Buys a quantity of 1, tied to this level's play record.
				myProduct.Purchase(onPurchased, onFailed, 1, myLevelPlay);
			}, skip.price.amount);
		}


	}

	public void WatchReplay()
	{
		if (!RabbitUtils.ShouldEnableReplay(level))
		{
			StateLevelPlay levelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(level.levelName);

			// The ad must play successfully; then a ReplayUnlock event is sent, and its callback
			// loads the level in BestWithoutPlayer mode behind a fade-in whatever its result. A
			// failed ad does nothing.
			SingletonBase<AdsManager>.Instance.ShowVideo((bool success) => {
				if (success)
				{
					SingletonBase<ZenririoNetworkManager>.Instance.apiEvent.SendEvent((bool s) => {
						SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn, new TransitionParam(-1.0f, () => {
							LoadManager.Instance.LoadSpecificLevel(level.worldNumber, level.worldIndex, PlayMode.BestWithoutPlayer, true, true, LevelPlayMode.Undefined, RankScope.Global, null);
						})));
					}, ApiEvent.EventType.ReplayUnlock, levelPlay);
				}
			}, "replay_unlock");
		}
		else
		{
			// When replays are already enabled, the level loads at once behind the fade-in.
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn, new TransitionParam(-1.0f, () => {
				LoadManager.Instance.LoadSpecificLevel(level.worldNumber, level.worldIndex, PlayMode.BestWithoutPlayer, true, true, LevelPlayMode.Undefined, RankScope.Global, null);
			})));
		}

	}

	public void RTFM()
	{
		SettingsPanelNEW.levelInterrupted = level;
		GotoSettingsTab(SettingsPanelNEW.SettingsTab.Help);
	}

	public void ContinueLevel()
	{
		SettingsPanelNEW.levelInterrupted = null;
		restartLevelAfter = true;
		// Opens the play panel with a countdown and an empty story text list, then steps back one
		// route.
		Router.Instance.StartRoute("PLAY_PANEL", new CountDownWidgetParams(StoryText.GetEmptyList(), true));
		GoBackOneRoute();
	}


}
