/*
 * Runs the in-level HUD panel. PreShow hides the full-screen button and switches the UI canvas to
 * overlay mode. PostShow re-enables UI input, announces that the panel is shown, and then either
 * starts a countdown or asks for a transition fade-out. Update handles a middle-click restart, and
 * OnEnable hides the panel through its canvas alpha when UI is turned off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class PlayPanel : UIPanelBase {
	public CountdownWidget countdownWidget;
	public CanvasGroup canvasgroup;
	public GameObject wholescreenButton;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null) {
		base.PreShowStaticStuff();

		wholescreenButton.SetActive(false);

		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeOverlay));

		yield break;
	}

	public override void PostShow(RouteParams returnValue, object param = null) {
		base.PostShow(returnValue, param);
		InputManager.uiInputDisabled = false;

		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.PlayPanelShown));
		// A CountDownWidgetParams argument starts the countdown. Any other argument, including
		// null, just fades the transition out.
		if(param is CountDownWidgetParams){
			countdownWidget.CountDownToStart((CountDownWidgetParams)param);
			// When sendLevelRdyToStart is false, nothing else starts the level. The full-screen
			// button is shown and player input is enabled, so a tap calls
			// WholescreenButtonPressed, which sends the unpause request.
			if(!((CountDownWidgetParams)param).sendLevelRdyToStart){
				wholescreenButton.SetActive(true);
				InputManager.playerInputDisabled = false;
			}
		}else{
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
		}
	}

	protected virtual void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (!SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isOnboardingLevel && !SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies)
			{
				if(CanProcessEscape())
				{
				}
			}
		}
		// Mouse button index 2 is the middle button. A restart happens only after the panel
		// reports panelShownAndReady, and never on onboarding or isForDummies levels.
		if (Input.GetMouseButtonDown (2)) {
			 // Each level of the nested check guards the next dereference, so a missing scene or
			 // missing settings simply ignores the click.
			 if(panelShownAndReady){
				if(SingletonBase<LoadManager>.Instance.currentSceneData != null){
					if(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null){
						if(!SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isOnboardingLevel && !SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies){
							RestartLevel();
						}
					}
				}
			}
		}
	}

	public virtual void RestartLevel(){
		// The play mode defaults to Solo and becomes WithFriends only when the level settings set
		// playWithFriends. A null scene or null settings keeps Solo.
		PlayMode pm = PlayMode.Solo;
		if(SingletonBase<LoadManager>.Instance.currentSceneData != null)
		{
			if(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null)
			{
				if(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.playWithFriends)
				{
					pm = PlayMode.WithFriends;
				}
			}
		}
		SingletonBase<LoadManager>.Instance.RestartCurrentLevel (pm, true, true, SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode);
	}

	void OnEnable() {
		// When UI is disabled, alpha 0 makes the panel invisible while it stays active.
		// isForDummies levels override this and always stay at alpha 1.
		if(!Data.UIEnabled() && !SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies)
		{
			canvasgroup.alpha = 0f;
		}else{
			canvasgroup.alpha = 1f;
		}
	}

	public void WholescreenButtonPressed(){
		// The button hides itself before sending UnpauseRequest, so one press yields one request.
		wholescreenButton.SetActive(false);
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.UnpauseRequest));
	}
}
