/*
 * Runs the arena play mode of a level. It reacts to level and player events, moves the scene's
 * level state through Intro, ReadyToStart, Playing, Paused, Outro and Stopped, and opens the
 * matching UI routes. It becomes active only when a loaded level's first SceneData uses
 * PlayMode.Arena; until then the update, focus, pause and player-event handlers return early. A
 * load runs the intro coroutine, which opens an attempt through CanProceedToArena. FinishLevelWith
 * ends an attempt with a win or death animation, or with the summary when the arena's retries
 * count is 0. SaveArenaPlay stores each attempt's result.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaLevelManager : MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>
{
	/// <summary>
	/// Created fresh by CanProceedToArena for each attempt and filled in by the SaveArenaPlay
	/// overloads; it stays null until an intro has reached that check.
	/// </summary>
	private StateArenaPlay currentPlay = null;
	/// <summary>
	/// Fetched from AppStateManager on each arena level load; its arena supplies retries,
	/// maxRetries and the start and end calls for a play.
	/// </summary>
	private StateArenaDescriptor currentArena = null;
	/// <summary>
	/// Set on every LevelLoaded event: true only for PlayMode.Arena, and it gates every other
	/// handler in this class.
	/// </summary>
	private bool amIActive = false;
	/// <summary>
	/// Cleared on each arena load and set by PlayerDied or CheckPointActivated.
	/// </summary>
	private bool playerRespawnedOrDied = false;
	public float delayAfterGO = 0.5f;

	protected override void Awake()
	{
		base.Awake();
		if (willBeDestroyedImmedately) { return; }
	}

	/// <summary>
	/// Subscriptions are skipped outside play mode, and OnDisable applies the same check, so each
	/// add has a matching remove.
	/// </summary>
	private void OnEnable()
	{
		if (!Application.isPlaying) { return; }
		LevelManager.AddLevelEventListener(LevelEventRecieved);
		EventManager.AddPlayerEventListener(PlayerEventRecieved);
	}

	private void OnDisable()
	{
		if (!Application.isPlaying) { return; }
		LevelManager.RemoveLevelEventListener(LevelEventRecieved);
		EventManager.RemovePlayerEventListener(PlayerEventRecieved);
	}

	/// <summary>
	/// Losing focus while active goes through PauseLevel, which pauses only from Playing or
	/// ReadyToStart.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (!amIActive) { return; }
		if (!focus) {
			if (LoadManager.Instance.currentSceneData != null && LoadManager.Instance.currentSceneData.levelState == LevelState.Playing) 
			{
				PauseLevel (true);
			} 
			else 
			{
				PauseLevel ();
			}
		}
	}

	/// <summary>
	/// Sending the app to the background is handled the same way as losing focus.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (!amIActive) { return; }
		if (pause)
		{
			if (LoadManager.Instance.currentSceneData != null && LoadManager.Instance.currentSceneData.levelState == LevelState.Playing) 
			{
				PauseLevel (true);
			} 
			else 
			{
				PauseLevel ();
			}
		}
	}

	private void Update()
	{
		if (!amIActive) { return; }
		
		// The timer is checked only while Playing or Paused; a timer that has run out ends the
		// attempt as a loss through TimeRanOut.
		if (LoadManager.Instance.currentSceneData.IsPlayingOrPaused())
		{
			if (LoadManager.Instance.currentSceneData.levelTimer.DidTimerRanOut())
			{
				TimeRanOut();
			}
			CheckVictoryConditions();
		}
	}

	private void LevelEventRecieved(object sender, LevelEvent e)
	{
		// LevelLoaded is handled before the amIActive check because OnLevelLoad is what sets
		// amIActive.
		if (e.type == LevelEvent.Type.LevelLoaded)
		{
			OnLevelLoad(e.obj);
		}
		if (!amIActive) { return; }
		
		if (e.type == LevelEvent.Type.LevelExit)
		{
			ExitLevel();
		}
		else if (e.type == LevelEvent.Type.PrepareToStart)
		{
			// The countdown panel is given the arena's current retries value and its maxRetries
			// limit, with showRetriesInsteadOfGo set.
			CountDownWidgetParams countDownParams = new CountDownWidgetParams(StoryText.GetEmptyList(), true);
			countDownParams.showRetriesInsteadOfGo = true;
			countDownParams.currentTry = currentArena.arena.retries;
			countDownParams.maxRetries = currentArena.arena.maxRetries;
			Router.Instance.StartRoute("ARENA_PLAY_PANEL", countDownParams);
		}
		else if (e.type == LevelEvent.Type.StartTheGameRequest)
		{
			// StartCoroutine defers the switch to Playing until the end of the current frame.
			SendArenaAnalytic(ArenaAnalyticType.Play);
			StartCoroutine(StartThisGame());
		}
		else if (e.type == LevelEvent.Type.PauseRequest)
		{
			SendArenaAnalytic(ArenaAnalyticType.Paused);
			// A bool payload is passed on as startPauseRouteAnyway; any other payload uses the
			// default false.
			if (e.obj is bool) {
				PauseLevel ((bool)e.obj);
			} else {
				PauseLevel ();
			}
		}
		else if (e.type == LevelEvent.Type.UnpauseRequest)
		{
			UnpauseLevel();
		}
		else if (e.type == LevelEvent.Type.DisableControlsRequest)
		{
			DisableControls();
		}
		else if (e.type == LevelEvent.Type.EnableControlsRequest)
		{
			EnableControls();
		}
		else if (e.type == LevelEvent.Type.LevelReadyToStart)
		{
			LoadManager.Instance.currentSceneData.levelState = LevelState.ReadyToStart;
		}
		else if (e.type == LevelEvent.Type.StopLevel)
		{
			// A bool payload chooses whether StopLevel also sets this object's time scale to 0;
			// any other payload uses the default true.
			if (e.obj is bool) {
				StartCoroutine (StopLevel ((bool)e.obj));
			} else {
				StartCoroutine (StopLevel ());
			}
		}
		else if (e.type == LevelEvent.Type.LevelLost)
		{
			// A loss is saved with an infinite time, except in replays.
			if (!LevelLifecycleManager.IsReplay()) {
				SaveArenaPlay ();
			}
		}
		else if (e.type == LevelEvent.Type.LevelWon)
		{
			print ("levelWon");
			OnLevelWon ();
		}
	}

	/// <summary>
	/// Builds a NetworkLevelBase from the scene's recorded data. The player's ActionRecorder is
	/// stopped before combinedEvents is encoded, so the recording ends before its events are read.
	/// Of this object, only the encoded actions reach SaveArenaPlay.
	/// </summary>
	private void OnLevelWon()
	{
		string levelName = LoadManager.Instance.currentSceneData.levelSettings.levelName;
		print ("snimam wintime:" + LoadManager.Instance.currentSceneData.playerActionsData.winTime);
		NetworkLevelBase networkLevelBase = new NetworkLevelBase();
		networkLevelBase.name = levelName;
		Player.GetPlayer().GetComponent<ActionRecorder>().StopRecording();
		networkLevelBase.actions = ActionUtil.EncodeForNetwork (LoadManager.Instance.currentSceneData.playerActionsData.combinedEvents);

		networkLevelBase.winCondition = (int)LoadManager.Instance.currentSceneData.levelSettings.GetWinCondition ();
		networkLevelBase.winTime = LoadManager.Instance.currentSceneData.playerActionsData.winTime;
		// The check value encrypts a fixed prefix joined to winTime in general ("G") format; a win
		// time of 12.5 appends "12.5".
		networkLevelBase.check = Sabresaurus.PlayerPrefsExtensions.SimpleEncryption.EncryptString ("CHECK_SALT_PLACEHOLDER" + networkLevelBase.winTime.ToString ("G"));
		if (!LevelLifecycleManager.IsReplay()) {
			SaveArenaPlay (networkLevelBase.actions);
		}
	}

	private void PlayerEventRecieved(object sender, PlayerEvent e)
	{
		//Save events into data container
		if (!amIActive) { return; }
		
		// Only the types accepted by IsEventPertinent are recorded. A PlayerWon also stores its
		// eventTime as winTime, and a PlayerAction entering DEAD stores deathTime.
		if (IsEventPertinent(e.type))
		{
			LoadManager.Instance.currentSceneData.playerActionsData.playerEvents.Add(e);		
			if (e.type == PlayerEvent.Type.PlayerWon)
			{
				LoadManager.Instance.currentSceneData.playerActionsData.winTime = e.eventTime;
			}
			else if (e.type == PlayerEvent.Type.PlayerAction && e.newState == PLAYERSTATE.DEAD)
			{
				LoadManager.Instance.currentSceneData.playerActionsData.deathTime = e.eventTime;
			}
		}

		//React on events
		if (e.type == PlayerEvent.Type.OpponentFinished)
		{
			// An opponent finishing counts as a loss for this player.
			if (LoadManager.Instance.currentSceneData.IsPlayingOrPaused())
			{
				FinishLevelWith (LevelEvent.Type.LevelLost);
			}
		}
		else if (e.type == PlayerEvent.Type.PlayerWon)
		{
			if (LoadManager.Instance.currentSceneData.IsPlayingOrPaused())
			{
				FinishLevelWith(LevelEvent.Type.LevelWon);
			}
		}
		else if (e.type == PlayerEvent.Type.PlayerDied)
		{
			// The flag is set before the state check, so a death is noted even outside Playing or
			// Paused.
			playerRespawnedOrDied = true;
			if (LoadManager.Instance.currentSceneData.IsPlayingOrPaused())
			{
				FinishLevelWith(LevelEvent.Type.LevelLost);
			}
		}
		else if (e.type == PlayerEvent.Type.CheckPointActivated)
		{
			playerRespawnedOrDied = true;
		}
	}

	private void OnLevelLoad(object param)
	{
		// param must be a SceneData array, and only its first element's playMode is checked. Any
		// other mode clears amIActive, so a previous arena level's activity does not carry over.
		SceneData[] levelData = (SceneData[])param;
		//Set values
		if (levelData[0].playMode != PlayMode.Arena)
		{
			amIActive = false;
			return;
		}
		amIActive = true;
		playerRespawnedOrDied = false;
		//start music transition
		if (!LoadManager.IsThisSameLevelAsLast()) {
			MusicManager.Instance.StartMusicSwitch (true);
		}
		//turn off screen sleep
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		//Setup level
		if (!LevelLifecycleManager.IsThisPreload()) {
			// Each camera's flag is an XOR with switchCameras. Outside a replay with switchCameras
			// false, NormalCamera gets true and ReplayCamera false; setting switchCameras or
			// entering a replay swaps them. Cameras are not set up during preload.
			LevelManager.SetCameraInstance (LoadManager.Instance.currentSceneData.levelSettings.normalCamera, "NormalCamera", (!LevelLifecycleManager.IsReplay() ^ LoadManager.Instance.currentSceneData.levelSettings.switchCameras));
			LevelManager.SetCameraInstance (LoadManager.Instance.currentSceneData.levelSettings.replayCamera, "ReplayCamera", (LevelLifecycleManager.IsReplay() ^ LoadManager.Instance.currentSceneData.levelSettings.switchCameras));
		}
		// Input stays off through the intro; only EnableControls, from Playing, Paused or
		// ReadyToStart, turns it back on.
		InputManager.playerInputDisabled = true;
		LoadManager.Instance.currentSceneData.levelState = LevelState.Intro;
		// currentArena must be set before DoIntro, which reads it in CanProceedToArena and for
		// maxRetries.
		currentArena = AppStateManager.Instance.GetCurrentArena ();
		LevelStartCameraSetup ();
		//Level data setup
		LoadManager.Instance.currentSceneData.playerActionsData.playerEvents.Clear();
		Data.SetGhostGame(LoadManager.Instance.currentSceneData.levelDynamicData.networkLevelBase);

		StartCoroutine(DoIntro());
	}

	private void LevelStartCameraSetup()
	{
		// Returns with no change when no ProCamera2D is in the scene. Otherwise it turns off
		// zoom-to-fit, makes the player the only target and moves the camera there instantly.
		if (FindObjectOfType (typeof(ProCamera2D)) == null) {
			return;
		}
		if (ProCamera2D.Instance.GetComponent<ProCamera2DZoomToFitTargets> () != null) {
			ProCamera2D.Instance.GetComponent<ProCamera2DZoomToFitTargets> ().enabled = false;
		}
		GameObject player = Player.GetPlayer().gameObject;
		ProCamera2D.Instance.RemoveAllCameraTargets ();
		ProCamera2D.Instance.AddCameraTarget (player.transform);
		ProCamera2D.Instance.MoveCameraInstantlyToPosition (player.transform.position);
	}

	private IEnumerator StartThisGame()
	{
		yield return new WaitForEndOfFrame();
		LoadManager.Instance.currentSceneData.levelState = LevelState.Playing;
		EnableControls();
		// The timer starts after controls are enabled and before GameStart is announced.
		LoadManager.Instance.currentSceneData.levelTimer.Start();
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.GameStart));
	}

	private IEnumerator DoIntro()
	{
		// Waits one frame, then until UIRoot and UITransitionCanvas exist and
		// ArenaBetweenPanel.allowIntro is true. WinAnimation and DeathAnimation set that flag to
		// false.
		yield return null;
		yield return new WaitUntil(() => SceneSingletonBase<UIRoot>.Instance != null && SceneSingletonBase<UITransitionCanvas>.Instance != null);
		yield return new WaitUntil(() => ArenaBetweenPanel.allowIntro);
		// CanProceedToArena creates currentPlay, so this check must run before any SaveArenaPlay
		// for the attempt.
		if (!CanProceedToArena())
		{
			// With a null type, FinishLevelWith still stops the timer and disables controls. When
			// retries is 0 it also opens the summary through ShowArenaSummary, which saves nothing
			// for a null type.
			FinishLevelWith (null);
			Router.Instance.StartRoute("ARENA_MAIN");
			yield break;
		}
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.PrepareForLevelIntro));
		// Repeating the last level goes straight to the countdown panel with the repeat-level
		// lines. A new level shows the intro panel, waits for the PlayMode tag, then starts the
		// story widget with lines chosen by maxRetries.
		if (LoadManager.IsThisSameLevelAsLast()) {
			CountDownWidgetParams introParams = new CountDownWidgetParams (StoryText.GetLineHolderList(LoadManager.Instance.currentSceneData.levelSettings.repeatLevelList, LoadManager.Instance.currentSceneData.levelSettings.introPauseRepeatLevel), true);
			Router.Instance.StartRouteInstant ("ARENA_PLAY_PANEL", introParams);
		} else {
			IntroPanelParams introParams = null;
			introParams = new IntroPanelParams (false, false, true);
			Router.Instance.StartRouteInstant ("INTRO_PANEL", introParams);
			
			yield return new WaitUntil (() => SceneSingletonBase<UIRoot>.Instance.GetLastTagLoaded () == UIPanelTags.PlayMode);
			LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.StartIntro));
			StoryText storyText = this.GetComponent<StoryText> ();
			StoryWidgetParams storyParams = new StoryWidgetParams (storyText.GetArenaLines (currentArena.arena.maxRetries), storyText.GetSkinID());
			LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.StartStoryWidget, storyParams));
		}
	}

	private void ExitLevel()
	{
		Data.ClearCurrentGameWinTime();
	}

	/// <summary>
	/// Shared ending: announces LevelPlayerFinished, sets Outro, stops the timer and disables
	/// controls. When retries is 0 the summary follows. Otherwise a win or loss plays its
	/// animation, and any other non-null type is sent as it is.
	/// </summary>
	private void FinishLevelWith(LevelEvent.Type? eventType)
	{
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelPlayerFinished));
		LoadManager.Instance.currentSceneData.levelState = LevelState.Outro;
		LoadManager.Instance.currentSceneData.levelTimer.Stop();
		DisableControls();
		if (currentArena.arena.retries == 0) {
			StartCoroutine (ShowArenaSummary (eventType));
		} else {
			if (eventType == LevelEvent.Type.LevelWon) {
				StartCoroutine (WinAnimation ());
			} else if (eventType == LevelEvent.Type.LevelLost) {
				StartCoroutine (DeathAnimation ());
			} else if (eventType != null)
				LevelManager.SendLevelEvent (new LevelEvent (eventType.Value));
		}
	}

	private IEnumerator StopLevel (bool setTimescaleTo0 = true)
	{
		// Waiting for the end of the frame lets the current frame finish before the state becomes
		// Stopped and LevelStopped is announced.
		yield return new WaitForEndOfFrame ();
		Debug.Log("Level stopped");
		LoadManager.Instance.currentSceneData.levelState = LevelState.Stopped;
		DisableControls();
		if (setTimescaleTo0) {
			TimeManager.Instance.SetMyTimeScale (this.gameObject, 0, 200);
		}
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelStopped));
	}

	private bool IsEventPertinent(PlayerEvent.Type eventType)
	{
		// Only these player event types are stored in playerEvents.
		if (eventType == PlayerEvent.Type.PlayerAction ||
		    eventType == PlayerEvent.Type.CoinPickup ||
		    eventType == PlayerEvent.Type.PlayerWon ||
		    eventType == PlayerEvent.Type.PlayerGrappleRelease ||
		    eventType == PlayerEvent.Type.PlayerGrappleStart ||
		    eventType == PlayerEvent.Type.SpawnShooriken)
		{
			return true;
		}
		return false;
	}

	private bool PauseLevel(bool startPauseRouteAnyway = false)
	{
		// Pauses only from Playing or ReadyToStart. From any other state it returns false and
		// opens the pause route only when startPauseRouteAnyway is true.
		if (LoadManager.Instance.currentSceneData.levelState != LevelState.Playing && 
			LoadManager.Instance.currentSceneData.levelState != LevelState.ReadyToStart)
		{
			if (startPauseRouteAnyway == true) {
				Router.Instance.StartRoute ("ARENA_PAUSE_PANEL");
			}
			return false;
		}
		if (LoadManager.Instance.currentSceneData.levelState == LevelState.Playing)
		{
			DisableControls();
		}

		// Must be saved before levelState becomes Paused, or Paused itself would be restored by
		// UnpauseLevel.
		LoadManager.Instance.currentSceneData.lastStateBeforePause = LoadManager.Instance.currentSceneData.levelState;
		LoadManager.Instance.currentSceneData.levelState = LevelState.Paused;
		TimeManager.Instance.SetMyTimeScale(this.gameObject, 0, 200);
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelPaused));
		
		Router.Instance.StartRoute("ARENA_PAUSE_PANEL");
		
		return true;
	}

	private bool UnpauseLevel()
	{
		// Returns false unless Paused. A saved state is restored and cleared; with none saved the
		// state stays Paused, but the time scale entry is still removed and LevelUnpaused is still
		// sent.
		if (LoadManager.Instance.currentSceneData.levelState != LevelState.Paused)
		{
			return false;
		}
		if (LoadManager.Instance.currentSceneData.lastStateBeforePause.HasValue)
		{
			LoadManager.Instance.currentSceneData.levelState = LoadManager.Instance.currentSceneData.lastStateBeforePause.Value;
			LoadManager.Instance.currentSceneData.lastStateBeforePause = null;
		}
		if (LoadManager.Instance.currentSceneData.levelState == LevelState.Playing)
		{
			EnableControls();
		}
		
		// Deleting this object's entry drops the zero scale that PauseLevel set.
		TimeManager.Instance.DeleteMyTimeScaleValue(this.gameObject);
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelUnpaused));
		
		return true;
	}

	private bool FlipPause()
	{
		// Refuses to toggle in replays and in any state other than Playing or Paused; && binds
		// tighter than ||, so the replay check applies in every state.
		if (LoadManager.Instance.currentSceneData.levelState != LevelState.Playing && 
			LoadManager.Instance.currentSceneData.levelState != LevelState.Paused ||
			LevelLifecycleManager.IsReplay())
		{
			return false;
		}
		if (LoadManager.Instance.currentSceneData.levelState == LevelState.Paused)
		{
			RouteCall currentRoute = Router.Instance.GetCurrentRouteCall();
			// An open PAUSE_PANEL route is closed before unpausing.
			if (currentRoute != null && currentRoute.routeData != null && currentRoute.routeData.route != null && currentRoute.routeData.route.id == "PAUSE_PANEL")
			{
				Router.Instance.GoBack("PAUSE_PANEL");
			}
			return UnpauseLevel();
		}
		else
		{
			return PauseLevel();
		}
	}

	private void CheckVictoryConditions()
	{
		if (LoadManager.Instance.currentSceneData.levelSettings.GetWinCondition() == WinCondition.CrossFinishLine)
		{
		}
	}

	private void DisableControls()
	{
		InputManager.playerInputDisabled = true;
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ControlsDisabled));
	}
	
	private void EnableControls()
	{
		// Does nothing outside Playing, Paused and ReadyToStart, so calls during the intro or
		// outro leave input off.
		if (!LoadManager.Instance.currentSceneData.IsPlayingOrPaused() && LoadManager.Instance.currentSceneData.levelState != LevelState.ReadyToStart)
		{
			return;
		}
		InputManager.playerInputDisabled = false;
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ControlsEnabled));
	}

	private IEnumerator WinAnimation()
	{
		// Time is slowed to winTimescale, and the wait uses real time so the slowed scale does not
		// stretch the winDelay_ delay.
		TimeManager.Instance.SetMyTimeScale(this.gameObject, LoadManager.Instance.currentSceneData.levelSettings.winTimescale, 250);

		yield return new WaitForSecondsRealtime(LoadManager.Instance.currentSceneData.levelSettings.winDelay_);

		SceneSingletonBase<UIRoot>.Instance.SendUIEvent (new UIEvent (UIEvent.Type.FadeOutPlayPanels));
		// Blocks the next DoIntro until the flag is set again.
		ArenaBetweenPanel.allowIntro = false;
		// LevelEventRecieved turns this LevelWon into OnLevelWon, which saves the winning play.
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelWon));
		SendArenaAnalytic(ArenaAnalyticType.Finish);
		Router.Instance.StartRoute("ARENA_BETWEEN_PANEL");
	}

	private IEnumerator DeathAnimation()
	{
		if (LoadManager.Instance.currentSceneData.levelState == LevelState.Paused)
		{
			// Clearing the saved state first keeps UnpauseLevel from restoring Playing and
			// enabling controls; it only removes the zero time scale before Outro is set.
			LoadManager.Instance.currentSceneData.lastStateBeforePause = null;
			UnpauseLevel();
		}
		LoadManager.Instance.currentSceneData.levelState = LevelState.Outro;
		TimeManager.Instance.SetMyTimeScale(this.gameObject, LoadManager.Instance.currentSceneData.levelSettings.deathTimescale, 250);

		yield return new WaitForSecondsRealtime(LoadManager.Instance.currentSceneData.levelSettings.deathDelay);

		ArenaBetweenPanel.allowIntro = false;
		SendArenaAnalytic(ArenaAnalyticType.Death);
		Router.Instance.StartRoute("ARENA_BETWEEN_PANEL");
		// LevelEventRecieved turns this LevelLost into a save with an infinite time, unless in a
		// replay.
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelLost));
	}

	private void TimeRanOut()
	{
		// FinishLevelWith repeats the timer stop and control disable; TimeRanOut is announced
		// before the attempt is finished as a loss.
		LoadManager.Instance.currentSceneData.levelTimer.Stop();
		DisableControls();
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.TimeRanOut));

		FinishLevelWith(LevelEvent.Type.LevelLost);
	}

	//{TAGShowArenaSummary}
	private IEnumerator ShowArenaSummary(LevelEvent.Type? eventType)
	{
		// On this path LevelWon and LevelLost are never sent, so the play is saved here: a win
		// through OnLevelWon, a loss with an infinite time.
		if (eventType == LevelEvent.Type.LevelWon) {
			SendArenaAnalytic (ArenaAnalyticType.Finish);
			OnLevelWon ();
		} else if (eventType == LevelEvent.Type.LevelLost) {
			SendArenaAnalytic (ArenaAnalyticType.Death);
			SaveArenaPlay ();
		}
		if (LoadManager.Instance.currentSceneData.levelState == LevelState.Paused)
		{
			LoadManager.Instance.currentSceneData.lastStateBeforePause = null;
			UnpauseLevel();
		}
		LoadManager.Instance.currentSceneData.levelState = LevelState.Outro;
		TimeManager.Instance.SetMyTimeScale(this.gameObject, LoadManager.Instance.currentSceneData.levelSettings.deathTimescale, 250);

		// Passing false keeps the deathTimescale set just above instead of freezing time.
		StartCoroutine (StopLevel (false));

		// Reports the ArenaFinish experience entry; the callback only logs.
		ZenririoNetworkManager.Instance.apiExperience.PutExperience (
			(s) => { Debug.Log (StateExperienceType.ArenaFinish); }, 
			new List<StateExperience> () { AppStateManager.Instance.GetExperienceList ().GetExperienceByType (StateExperienceType.ArenaFinish) });

		Router.Instance.StartRoute("ARENA_SUMMARY");
		yield break;
	}

	private bool CanProceedToArena()
	{
		// A new StateArenaPlay is made for each attempt; StartArenaPlay returning false blocks the
		// attempt.
		currentPlay = new StateArenaPlay ();
		if (!currentArena.arena.StartArenaPlay (currentPlay)) {
			Debug.LogWarning ("No more retries for this arena!");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Records the current attempt as unfinished, with an infinite time.
	/// </summary>
	public void OnArenaRestart()
	{
		SaveArenaPlay ();
	}

	private void SaveArenaPlay()
	{
		// An infinite time marks a play that was not won.
		currentPlay.time = float.PositiveInfinity;
		currentArena.arena.EndArenaPlay (currentPlay);
	}

	private void SaveArenaPlay(string actions)
	{
		currentPlay.time = LoadManager.Instance.currentSceneData.playerActionsData.winTime;
		currentPlay.replay = actions;
		currentPlay.metadata = new ApiStructures.ArenaPlayMetadata ();
		// A win stores winTime, the encoded replay and the split times for timeSplitsOnLevelCount
		// splits.
		currentPlay.metadata.splits = LoadManager.Instance.currentSceneData.playerActionsData.GetTimeSplitsArray(LoadManager.Instance.currentSceneData.timeSplitsOnLevelCount);
		currentArena.arena.EndArenaPlay (currentPlay);
	}

	public void SendArenaAnalytic(ArenaAnalyticType type)
	{
		// The arena is read again from AppStateManager; this local shadows the currentArena field.
		StateArena currentArena = AppStateManager.Instance.GetCurrentArena ().arena;
		ApiAnalytic.AnalyticEventBasic basicEvent = new ApiAnalytic.AnalyticEventBasic ();
		basicEvent.parameters.arena_id = currentArena.id.ToString ();
		basicEvent.parameters.play_count = currentArena.playCount.ToString ();
		basicEvent.parameters.retry_count = currentArena.retries.ToString ();
		basicEvent.parameters.level_id = currentArena.level.id.ToString ();
		basicEvent.parameters.level_name = currentArena.level.name;
		// Exit, RegularExit and VideoWatchExit pass true as the third argument, and the other
		// cases pass false; a type with no case sends nothing.
		switch (type) {
		case ArenaAnalyticType.Death:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_death", basicEvent, false);
			break;
		case ArenaAnalyticType.Exit:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_exit", basicEvent, true);
			break;
		case ArenaAnalyticType.Finish:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_play_finish", basicEvent, false);
			break;
		case ArenaAnalyticType.FullFinish:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_finish", basicEvent, false);
			break;
		case ArenaAnalyticType.Paused:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_paused", basicEvent, false);
			break;
		case ArenaAnalyticType.Play:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_play", basicEvent, false);
			break;
		case ArenaAnalyticType.RegularExit:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_regular_exit", basicEvent, true);
			break;
		case ArenaAnalyticType.Replay:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_replay_watch", basicEvent, false);
			break;
		case ArenaAnalyticType.Restart:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_restart", basicEvent, false);
			break;
		case ArenaAnalyticType.VideoWatchExit:
			ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent ("arena_video_watch_exit", basicEvent, true);
			break;
		}
	}
}
