/*
 * Carries options for the level introduction screen and applies them when the panel is shown,
 * while SkipIntro turns a tap into a level event. IntroPanelParams holds four flags: three choose
 * which buttons PreShow reveals, and disableSkip makes SkipIntro do nothing.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// UI Panel for showing the introduction to the level after the player starts the level

public class IntroPanelParams {
	public bool showLevelOverwievButton = true;
	public bool showSmallSkipButton;
	public bool disableSkip;
	public bool wholeScreenButton;

	public IntroPanelParams( bool inShowSmallSkipButton = false, bool inDisableSkip = false, bool inWholeScreenButton = false, bool inShowLevelOverviewButton = true) {
		showSmallSkipButton = inShowSmallSkipButton;
		disableSkip = inDisableSkip;
		wholeScreenButton = inWholeScreenButton;
		showLevelOverwievButton = inShowLevelOverviewButton;
	}
}

public class IntroPanel : UIPanelBase {
	
	public TextMeshProUGUI screenText;
	public GameObject smallSkipButton;
	public GameObject wholeScreenButton;
	public GameObject tapToStartButton;
	protected IntroPanelParams introPanelParams = null;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null) {

		PreShowStaticStuff();
		
		// Any coroutines still running from an earlier showing are stopped before the buttons are
		// reset.
		StopAllCoroutines();

		smallSkipButton.SetActive(false);
		tapToStartButton.SetActive(false);


		// A non-null param must be an IntroPanelParams or the cast throws; with null, the two
		// buttons above stay hidden while wholeScreenButton keeps whatever state it had.
		if (param != null) {
			introPanelParams = (IntroPanelParams) param;
			smallSkipButton.SetActive(introPanelParams.showSmallSkipButton);
			tapToStartButton.SetActive(introPanelParams.showLevelOverwievButton);
			wholeScreenButton.SetActive(introPanelParams.wholeScreenButton);
		} else {
			introPanelParams = null;
		}

		UIRoot.Instance.SendUIEvent( new UIEvent(UIEvent.Type.SetCanvasModeOverlay));
		yield break;
	}

	public override IEnumerator PreHide(RouteParams returnValue, object param = null) {
		PreHideStaticStuff();

		StopAllCoroutines();

		
		
		yield break;
	}

	public override void PostShow(RouteParams returnValue, object param = null) {

		base.PostShow(returnValue, param);

		UIRoot.Instance.SendUIEvent( new UIEvent(UIEvent.Type.TransitionFadeOut));
	}

	void Update() {

	}

	public void SkipIntro() {
		// With no params, skipping is always allowed.
		if (introPanelParams != null) {
			if (introPanelParams.disableSkip) {
				return;
			}
		}
		LevelManager.SendLevelEvent( new LevelEvent( LevelEvent.Type.IntroPanelSkipped));
	}
}
