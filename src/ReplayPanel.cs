/*
 * Runs the replay overlay. A slider in 0–1 maps to a replay time scale of 0–2, which is registered
 * with TimeManager for this panel's GameObject. While enabled, the panel listens for level and UI
 * events. ReplayReadyToFinish opens the REPLAY_AFTER modal, which offers watching again or
 * stopping, and FadeOutPlayPanels fades the panel out. Escape, SkipWatchingReplay and WatchAgain
 * all end the replay with StopReplayRequest.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ReplayPanel : UIPanelBase {

	public ReplaySlider replaySpeedSlider;
	public TextMeshProUGUI timeValueText;
	public CountdownWidget countdownWidget;
	public CanvasGroup canvasGroup;
	public GameObject endButtons;

	/// <summary>
	/// This is a time scale, clamped to 0–2 when applied.
	/// </summary>
	public float startingSpeed = 0.5f;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null) {
		PreShowStaticStuff();

		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeOverlay));

		canvasGroup.alpha = 1f;
		endButtons.SetActive(false);
		replaySpeedSlider.value = 0f;
		// The slider stores half the scale. For example, a startingSpeed of 0.5 gives a slider
		// value of 0.25, and 3 clamps to 2, giving 1.
		replaySpeedSlider.value = Mathf.Clamp(startingSpeed, 0f, 2f) / 2f;
		yield break;
	}

	private void OnEnable() {
		// In edit mode there is no level or UI root to subscribe to, so nothing is registered.
		if(!Application.isPlaying){
			return;
		}

		if(!Data.UIEnabled())
		{
			canvasGroup.alpha = 0f;
		}else{
			canvasGroup.alpha = 1f;
		}

		// These subscriptions are matched in OnDisable, so a disabled panel reacts to no events.
		LevelManager.AddLevelEventListener(LevelEventRecieved);
		UIRoot.AddUIListener(UIRecieved);
	}

	private void OnDisable() {
		if(!Application.isPlaying){
			return;
		}

		LevelManager.RemoveLevelEventListener(LevelEventRecieved);
		UIRoot.RemoveUIListener(UIRecieved);
	}

	private void LevelEventRecieved(object sender, LevelEvent e) {
		if(e.type == LevelEvent.Type.ReplayReadyToFinish){
			var dialogParams = new DialogParams();
			// Both answers wait for the transition canvas to fade in before acting, so the switch
			// happens behind the fade.
			dialogParams.onOk = ()=>{
				UITransitionCanvas.WaitForFadeInAutonomous(()=>{
					WatchAgain();
				});
			};
			dialogParams.onCancel = ()=>{
				UITransitionCanvas.WaitForFadeInAutonomous(()=>{
					LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StopReplayRequest));
				});
			};
			SingletonBase<Router>.Instance.StartRouteModal("REPLAY_AFTER", dialogParams, null, null);
		}
	}

	private void UIRecieved(object sender, UIEvent e) {

		if (e.eventType == UIEvent.Type.FadeOutPlayPanels) {
			FadeOut();
		}
	}

	public void SetTimeScale(float value){
		// This mirrors the scale back onto the slider. Through SetScaleFromTimeSlider, a slider
		// value of 0.75 becomes scale 1.5, slider 0.75 and text "x1.50".
		replaySpeedSlider.value = (float)value/2f;

		timeValueText.text = "x" + value.ToString("f2");
		
		SingletonBase<TimeManager>.Instance.SetMyTimeScale(gameObject, value, OverrideOrder.BasePlayPanel);
	}
	
	public void SetScaleFromTimeSlider(float value){
		SetTimeScale(value * 2);
		
	}
	
	private void FadeOut()
	{
		canvasGroup.DOFade(0, 0.3f);
	}

	void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (CanProcessEscape ()) {
				SkipWatchingReplay();
			}
		}
	}

	public void SkipWatchingReplay() {
		// UI input is blocked so that no further presses are taken while the replay stops.
		InputManager.uiInputDisabled = true;
		FadeOut ();
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.StopReplayRequest));
	}

	public override void PostShow(RouteParams returnValue, object param = null) {
		InputManager.uiInputDisabled = false;
		if(param is CountDownWidgetParams){
			countdownWidget.CountDownToStart((CountDownWidgetParams)param);
		}
	}

	public void WatchAgain(){
		// The current scene data is copied to both replay managers before the stop request, which
		// sends false as the second argument.
		ArenaReplayManager.lastSceneData = SingletonBase<LoadManager>.Instance.currentSceneData;
		ReplayManager.lastSceneData = SingletonBase<LoadManager>.Instance.currentSceneData;
		InputManager.uiInputDisabled = true;
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.StopReplayRequest, false));
	}
}
