/*
 * Shows a failure screen with a retry button. PreShow fades the transition out and keeps the
 * FailurePanelParams naming the route the player came from. TryAgainPressed resets the failure
 * state and, for INPUT_PANEL or MAIN_MENU_LOADER only, starts a coroutine that fades in, retries
 * the sync and waits for the preloader before choosing the next route. Other routes get the reset
 * and nothing more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FailurePanelParams
{
	public string fromRoute;
}

public class FailurePanel : UIPanelBase
{
	FailurePanelParams myParams;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null)
	{
		PreShowStaticStuff();

		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));

		if (param != null && param is FailurePanelParams)
		{
			myParams = (FailurePanelParams)param;
		}
		yield break;
	}

	public void TryAgainPressed()
	{
		ApiBase.FailureReset();

		if (myParams.fromRoute == "INPUT_PANEL")
		{
			// Turns the panic button off for the duration of the retry.
			UITransitionCanvas.panicButtonEnabled = false;
			StartCoroutine(WaitFromInputPanel());
		}
		else if (myParams.fromRoute == "MAIN_MENU_LOADER")
		{
			UITransitionCanvas.panicButtonEnabled = false;
			StartCoroutine(WaitFromMainMenuLoader());
		}
	}


	IEnumerator WaitFromInputPanel()
	{
		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn));

		ZenririoNetworkManager.Instance.RetrySync();
		// Continues when the preloader can continue or when the timeout of 10 runs out, whichever
		// comes first, measured in real time.
		yield return new WaitUntilWithTimeoutRealtime(() => PreloaderManager.canContinue, 10);
		
		// On failure, input is re-enabled and the transition fades back out, leaving this panel up
		// for another try.
		if (PreloaderManager.hasFailed)
		{
			InputManager.uiInputDisabled = false;
			UITransitionCanvas.WaitForFadeInAutonomous(delegate ()
			{
				UITransitionCanvas.panicButtonEnabled = false;
			}, -1, UITransitionCanvas.FadeType.FadeOut);
			yield break;
		}

		// A pending first-time skin choice is sent first; its completion opens the main menu and
		// clears the pending value.
		if (Data.GetFirstTimeSkinSelection() != string.Empty)
		{
			SingletonBase<ZenririoNetworkManager>.Instance.FirstTimeSelectSkin(Data.GetFirstTimeSkinSelection(), delegate ()
			{
				Router.Instance.StartRoute("MAIN_MENU");
				Data.SetFirstTimeSkinSelection(string.Empty);
			});

		}

		yield break;

	}

	IEnumerator WaitFromMainMenuLoader()
	{
		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn));

		ZenririoNetworkManager.Instance.RetrySync();
		yield return new WaitUntilWithTimeoutRealtime(() => PreloaderManager.canContinue, 10);

		if (PreloaderManager.hasFailed)
		{
			InputManager.uiInputDisabled = false;
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
			yield break;
		}

		if (Data.GetFirstTimeSkinSelection() != string.Empty)
		{
			SingletonBase<ZenririoNetworkManager>.Instance.FirstTimeSelectSkin(Data.GetFirstTimeSkinSelection(), delegate ()
			{
				Router.Instance.StartRoute("MAIN_MENU");
				Data.SetFirstTimeSkinSelection(string.Empty);
			});
		}
		else
		{
			// Without a pending skin choice, routing waits until the fade-in has finished.
			yield return UITransitionCanvas.WaitForFadeIn(null, -1, UITransitionCanvas.FadeType.FadeIn);

			if (SingletonBase<AppStateManager>.Instance.GetArenaList().IsNewAfterPlayedArena())
			{
				Router.Instance.StartRoute("ARENA_COMPLETED_PANEL");
				SingletonBase<AppStateManager>.Instance.GetArenaList().RemoveLastPlayedArena();
			}
			else
			{
				// Asks to connect Facebook on the 2nd app start and on every 12th (12, 24, ...),
				// only while not connected; otherwise the main menu opens.
				if (Data.GetNumberOfAppStarts() == 2 || Data.GetNumberOfAppStarts() % 12 == 0)
				{
					if (Data.GetFacebookState() == false)
					{
						Router.Instance.StartRoute("CONNECT_FACEBOOK_PANEL");
						yield break;
					}
				}
				Router.Instance.StartRoute("MAIN_MENU");
			}


		}
	}
}
