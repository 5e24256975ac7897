/*
 * Runs the settings screen. It shows the player's name, keeps the Facebook and notification
 * toggles in step with the states stored in Data and with the network manager, and shows a
 * countdown until the name can be changed. On show and on regaining focus it asks the server
 * whether a rename is allowed. The reply's seconds go to StartTimer, whose coroutine redraws the
 * time every frame and enables the rename button once the countdown reaches zero. The isWaiting
 * and isNotificationWaiting flags stop a second toggle while a request is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : UIPanelBase
{
	public Text username;

	private bool facebookState;
	public SingleObjectActivateWidget facebookToggle;
	private bool notificationsState;
	public SingleObjectActivateWidget notificationsToggle;

	public SingleImageActivateWidget nickChange;
	public Text nickTimingText;

	private bool canChange;
	private bool isWaiting;
	private bool isNotificationWaiting;
	/// <summary>
	/// These hold the seconds remaining according to the server, and the unscaled time at which
	/// that count began.
	/// </summary>
	private int serverTime;
	private float timeStart;
	private Coroutine timeCoroutine;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null) {
		PreShowStaticStuff();

		if(SingletonBase<RabbitNetworkManager>.Instance.player != null)
		{
			// The display name falls back to player.name when username is null or empty. With no
			// player, the text is left as it was.
			if(string.IsNullOrEmpty(SingletonBase<RabbitNetworkManager>.Instance.player.username))
			{
				username.text = SingletonBase<RabbitNetworkManager>.Instance.player.name;
			}else{
				username.text = SingletonBase<RabbitNetworkManager>.Instance.player.username;
			}
		}

		facebookState = Data.GetFacebookState();
		facebookToggle.ActivateOption(Data.GetFacebookState());

		// Notifications are stored as off until the permission prompt has been shown and the
		// network manager reports them enabled.
		if(!NotificationsManager.permissionsShowed || !SingletonBase<RabbitNetworkManager>.Instance.GetNotificationSettings())
		{
			Data.SetNotificationsState(false);
		}
		notificationsState = Data.GetNotificationsState();
		notificationsToggle.ActivateOption(Data.GetNotificationsState());

		Data.SetWifiState(false);

		nickChange.ActivateOption(canChange);
		nickTimingText.text = string.Empty;

		// Any running countdown is stopped so that an old timer does not overwrite the text while
		// the new request is pending.
		if(timeCoroutine != null)
		{
			StopCoroutine(timeCoroutine);
		}

		SingletonBase<RabbitNetworkManager>.Instance.CanChangeName(
			(err, res)=>
			{
				if(string.IsNullOrEmpty(err))
				{
					NetworkCanChangeUsername _res = (NetworkCanChangeUsername)res;
					canChange = _res.canChange;
					nickChange.ActivateOption(canChange);

					StartTimer(_res.time);
				}
				else
				{
					canChange = false;
					nickChange.ActivateOption(canChange);
					nickTimingText.text = string.Empty;

				}
			}
		);

		yield break;
	}

	public override void OnGainFocus()
	{
		base.OnGainFocus();
		// Unlike PreShow, regaining focus disables the rename button until the server answers.
		canChange = false;
		nickChange.ActivateOption(canChange);
		nickTimingText.text = string.Empty;

		if(timeCoroutine != null)
		{
			StopCoroutine(timeCoroutine);
		}

		SingletonBase<RabbitNetworkManager>.Instance.CanChangeName(
			(err, res)=>
			{
				if(string.IsNullOrEmpty(err))
				{
					NetworkCanChangeUsername _res = (NetworkCanChangeUsername)res;
					canChange = _res.canChange;
					nickChange.ActivateOption(canChange);
					
					StartTimer(_res.time);
				}
				else
				{
					canChange = false;
					nickChange.ActivateOption(canChange);
					nickTimingText.text = string.Empty;
				}
			}
		);
	}

	public void OnFacebookToggle(){
		// While a login or logout is pending, a tap only restores the toggle to facebookState,
		// undoing its visual flip.
		if(!isWaiting)
		{
			isWaiting = true;
			facebookState = !facebookState;
			Data.SetFacebookState (facebookState);
			if (facebookState) {
				SingletonBase<RabbitNetworkManager>.Instance.LoginFacebook ((err, result) => {
					if (!string.IsNullOrEmpty (err)) {
						Debug.Log ("facebook login pass");
					}
					
					// The final state follows facebookLoggedIn rather than err, so a login that
					// reports an error but still connects is shown as on.
					if (!SingletonBase<RabbitNetworkManager>.Instance.facebookLoggedIn) {
						Data.SetFacebookState (false);
						facebookToggle.ActivateOption(false);
					} else {
						Data.SetFacebookState (true);
						facebookToggle.ActivateOption(true);
					}
					isWaiting = false;
				});
			} else {
				SingletonBase<RabbitNetworkManager>.Instance.LogoutFacebook((err, result)=>{
	
					if (!string.IsNullOrEmpty(err)) {
						Debug.Log ("facebook logout pass");
					}
					facebookToggle.ActivateOption(false);
					isWaiting = false;
				});
			}
		}else{
			facebookToggle.ActivateOption(facebookState);
		}
	}

	void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (CanProcessEscape ()) {
				GoBackOneRoute ();
			}
		}
	}

	public void OnNotificationsToggle(){
		// While a request is pending, taps are ignored and the toggle is not re-synced.
		if(!isNotificationWaiting)
		{
			isNotificationWaiting = true;
			notificationsState = !notificationsState;
			if (notificationsState) {
				if(NotificationsManager.permissionsShowed && !SingletonBase<RabbitNetworkManager>.Instance.GetNotificationSettings())
				{
				}
				SingletonBase<RabbitNetworkManager>.Instance.RegisterForNotifications((e, r)=>{
					if(string.IsNullOrEmpty(e)){
						notificationsToggle.ActivateOption(true);
						Data.SetNotificationsState(true);
					}else{
						notificationsToggle.ActivateOption(false);
						Data.SetNotificationsState(false);
					}
					isNotificationWaiting = false;
				});
			} else {
				// A failed unregister restores the stored state and the toggle to on.
				SingletonBase<RabbitNetworkManager>.Instance.UnRegisterForNotifications((e, r)=>{
					if(string.IsNullOrEmpty(e))
					{
						Data.SetNotificationsState(false);
						notificationsToggle.ActivateOption(false);
					}else{
						Data.SetNotificationsState(true);
						notificationsToggle.ActivateOption(true);
					}
					isNotificationWaiting = false;
				});
			}
		}
	}

	public void OnNickChange(){
		if(canChange)
		{
			SingletonBase<Router>.Instance.StartRouteModal("USERNAME_DIALOG", true);
		}
	}

	public void StartTimer(int time)
	{
		// A negative time clears the text and starts no timer, leaving canChange as the server
		// reported.
		if(time < 0)
		{
			nickTimingText.text = string.Empty;
			serverTime = 0;
		}else{
			serverTime = time;
			if(timeCoroutine != null)
			{
				StopCoroutine(timeCoroutine);
			}
			timeStart = Time.unscaledTime;

			timeCoroutine = StartCoroutine(TimeCount());
		}
	}

	public void RenderTime(float inTime) {
		// The fields are days, then hours, minutes and seconds. For example, 90061 s gives
		// 90061/86400 = 1, (90061/3600) % 24 = 1, (90061/60) % 60 = 1 and 90061 % 60 = 1, so the
		// text reads "01:01:01:01".
		string text = string.Format("{0:00}:{1:00}:{2:00}:{3:00}",
			((int)inTime / 86400),
			((int)inTime / 3600)%24,
			((int)inTime / 60)%60,
			((int)inTime)%60
		);
		nickTimingText.text = text;
	}

	public IEnumerator TimeCount(){
		while(true){
			// Unscaled time keeps the countdown running at real speed under pause or slow motion.
			// For example, serverTime 10 with 2.6 s elapsed rounds to 3 and shows 7 s.
			float time = serverTime - Mathf.Round(Time.unscaledTime - timeStart);
			// At zero the countdown ends for good: rename is allowed, the text is cleared and the
			// coroutine exits.
			if(time <= 0)
			{
				time = 0;
				canChange = true;
				nickTimingText.text = string.Empty;
				nickChange.ActivateOption(canChange);
				yield break;
			}

			RenderTime(time);

			// The coroutine waits one frame before recomputing.
			yield return null;
		}
	}

}
