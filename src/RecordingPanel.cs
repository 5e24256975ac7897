/*
 * Route panel for recording and live-stream options. The only stateful logic is a musicTurnedOff
 * flag: PreShow clears it, and PreHide, when the flag is set, clears it and turns music back on
 * through the shared settings controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecordingPanel : UIPanelBase {

	public Text liveStreamText;
	public Text recordText;

	public SingleObjectActivateWidget liveToggle;
	public SingleObjectActivateWidget recordToggle;

	/// <summary>
	/// When set, this marks that music must be restored as the panel hides.
	/// </summary>
	private bool musicTurnedOff;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null) {
		PreShowStaticStuff();
		musicTurnedOff = false;

		yield break;
	}

	public override IEnumerator PreHide(RouteParams returnValue, object param = null) {
		PreHideStaticStuff();

		// Music is re-enabled only when the flag is set, so hiding the panel does not turn on
		// music that was disabled elsewhere. The flag is cleared first so a second hide does
		// nothing.
		if(musicTurnedOff){
			musicTurnedOff = false;
			DataStructures.settingsController.musicEnabled = true;
		}

		yield break;
	}

	public void OnStreamToggle() {
	}

	private IEnumerator WaitForRecordingStart() {
		yield break;
	}

	public void OnRecordToggle() {
	}

	private void StartBroadcasting(Action<bool, string> OnStart) {
	}

	private void StopBroadcasting() {
	}

	bool StartRecording() {
		bool result = true;

		return result;
	}

	void StopRecording() {
	}

	IEnumerator WaitForRecording() {
		yield break;
	}

	private bool CanBroadcast() {
		bool result = false;

		return result;
	}

	private bool CanRecord() {
		bool result = false;

		return result;
	}

	private bool IsRecording() {
		bool result = false;

		return result;
	}

	private bool IsBroadcasting() {
		bool result = false;

		return result;
	}
}
