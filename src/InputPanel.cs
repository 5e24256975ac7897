/*
 * Collects a username, checks it locally, registers it over the network, and on success moves to
 * the main menu after applying the skin chosen earlier. PreShow stores the InputPanelParams whose
 * skin name is used for the preview and again in GoToMainMenu. SetUsername uses a half-second
 * StopWatch and the waitingForNetwork flag to ignore repeat calls, then hands off to Register.
 * Register's success callback starts GoToMainMenu and its failure callback shows the error.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class InputPanel : UIPanelBase {

	public TextMeshProUGUI errorText;
	public Color errorColor;
	public TextMeshProUGUI inputText;
	public SpineSkinController spineSkin;
	public RectMask2D mask;
	public GameObject processingDialog;
	InputPanelParams myParams = null;

	StopWatch lastSetCalled = null;

	bool waitingForNetwork = false;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null) {

		PreShowStaticStuff();

		processingDialog.SetActive(false);

		if ( param is InputPanelParams) {
			// Anything other than InputPanelParams leaves myParams as it was, so the skin from an
			// earlier showing is kept.
			myParams = ( InputPanelParams ) param;
		}

		if ( myParams != null ) {
			spineSkin.SetSkin(myParams.selectedSkinName);
		}

		yield break;
	}

	public override IEnumerator PreHide(RouteParams returnValue, object param = null) {

		PreHideStaticStuff();

		mask.enabled = true;
		yield break;
	}

	public override void PostShow(RouteParams returnValue, object param = null) {
		base.PostShow(returnValue, param);

		UIRoot.Instance.SendUIEvent( new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
	}

	public void SetUsername() {
		SetUsername(inputText.text);
	}

	public override void GoBackOneRoute() {
		Router.Instance.GoBack(GetComponent<Route>().id, true);
	}

	public void SetUsername(string inUsername) {

		if (waitingForNetwork) return;

		// A new StopWatch starts on every call that gets past here, including ones that then fail
		// validation, so a second tap before it has Passed is dropped.
		if (lastSetCalled != null) {
			if (!lastSetCalled.Passed()) return;
		}

		lastSetCalled = new StopWatch(0.5f);
		// Every character with code point 8203 is removed first, so it neither counts toward the
		// length limits nor fails the letters-and-digits test.
		inUsername = inUsername.Replace(char.ConvertFromUtf32(8203), string.Empty);
		errorText.gameObject.SetActive(false);
		
		// Accepted lengths are 3 to 16 inclusive: "ab" fails here, a 16-character name passes, and
		// 17 characters fails below.
		if (inUsername.Length < 3) {
			SetErrorText( "Username must be at least 3 characters long");
			return;
		}

		if (inUsername.Length > 16) {
			SetErrorText( "Username cannot be longer than 16 characters");
			return;
		}

		if ( ! inUsername.All( char.IsLetterOrDigit ) ) {
			SetErrorText( "Username may contain only letters and numbers");
			return; 
		}


		////////// SUCCESS
		
		waitingForNetwork = true;
		PreloaderManager.ResetCanContinue();
		processingDialog.SetActive(true);
		ZenririoNetworkManager.Instance.Register( inUsername, 
										() => {
											waitingForNetwork = false;
											StartCoroutine( GoToMainMenu());
										},
										() => {
											processingDialog.SetActive(false);
											waitingForNetwork = false;
											SetErrorText("An error occured, please try again.\n(" + ZenririoNetwork.lastErrorMessage + ")");
										});

	}

	IEnumerator GoToMainMenu() {
		UITransitionCanvas.panicButtonEnabled = false;

		UIRoot.Instance.SendUIEvent( new UIEvent(UIEvent.Type.TransitionFadeIn));
		yield return new WaitUntilWithTimeoutRealtime( () => PreloaderManager.canContinue, 10f);
		processingDialog.SetActive(false);
		if ( PreloaderManager.hasFailed ) {
			Router.Instance.StartRoute( "FAILURE_PANEL", new FailurePanelParams {
				fromRoute = "INPUT_PANEL"
			});
			yield break;
		}
		ZenririoNetworkManager.Instance.FirstTimeSelectSkin( myParams.selectedSkinName, 
													() => {
														Router.Instance.StartRoute("MAIN_MENU");
														Data.SetFirstTimeSkinSelection(string.Empty);
													});
	}

	void SetErrorText( string inErr) {
		errorText.text = inErr;
		errorText.color = errorColor;
		errorText.gameObject.SetActive(true);
		// Showing an error also turns UI input back on.
		InputManager.uiInputDisabled = false;
	}

}
