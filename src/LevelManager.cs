/*
 * Runs the life cycle of a solo level as a singleton. It reacts to level events and player events,
 * moves the shared scene data's levelState through Intro, ReadyToStart, Playing, Paused, Stopped
 * and Outro, turns player input on and off, and opens UI panels through the Router. A LevelLoaded
 * event goes to OnLevelLoad, which activates the manager only for solo play and starts DoIntro.
 * PrepareToStart and StartTheGameRequest then lead to StartThisGame, which starts the level timer.
 * Wins, deaths, an opponent finishing or the timer running out all pass through FinishLevelWith
 * into the win, death or daily-challenge coroutines, which compute stars, send experience and
 * route the result panels. Almost all state lives in LoadManager.Instance.currentSceneData, and
 * every level event is broadcast synchronously through the static SendLevelEvent.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sabresaurus.PlayerPrefsExtensions;
using Com.LuisPedroFonseca.ProCamera2D;

/// <summary>
/// The per-level values kept here are only the activity flag and the respawn and checkpoint
/// counters. Level state, the timer, the stars and the recorded player events are all read from and
/// written to LoadManager.Instance.currentSceneData.
/// </summary>
public class LevelManager : SingletonBase<LevelManager>
{
    /// <summary>
    /// Only levels whose sequence number is at most this value can show the alternate death panel
    /// after repeated checkpoint respawns. With the default of 10, sequence 10 qualifies and
    /// sequence 11 does not.
    /// </summary>
    public int minLevelCheckpointHelpNumber = 10;

    /// <summary>
    /// Set only in OnLevelLoad, and true only when the loaded scene is in Solo play mode. Update,
    /// the focus and pause handlers, and nearly all event handling return early while it is false.
    /// </summary>
    bool amIActive;
    /// <summary>
    /// Cleared on every level load and set by a death or a checkpoint activation. CalculateStars
    /// awards the no-respawn star only while it is still false.
    /// </summary>
    bool playerRespawnedOrDied;
    /// <summary>
    /// Together with respawnsOnLastCheckpoint, this counts consecutive activations of the same
    /// checkpoint. A different checkpoint restarts the count at 1.
    /// </summary>
    Checkpoint lastCheckpointActivated;
    int respawnsOnLastCheckpoint;
    

    /// <summary>
    /// Backing delegate for the static Add/Remove/SendLevelEvent methods. The manager subscribes to
    /// it itself, so its own SendLevelEvent calls also reach LevelEventRecieved.
    /// </summary>
    event EventHandler<LevelEvent> levelEvents;

    #region State machine events

    protected override void Awake()
    {
        // The base class handles the singleton registration and flags any duplicate instance. The
        // early return ends Awake for an instance flagged for destruction.
        base.Awake();

        if (willBeDestroyedImmedately)
        {
            return;
        }    
    }

    void OnEnable()
    {
        // The isPlaying guard makes listener subscription happen only in play mode.
        if (!Application.isPlaying)
        {
            return;
        }

        // Listening to its own level events lets other components, and this class, drive the state
        // machine purely by sending events.
        AddLevelEventListener(LevelEventRecieved);
        EventManager.AddPlayerEventListener(PlayerEventRecieved);
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        RemoveLevelEventListener(LevelEventRecieved);
        EventManager.RemovePlayerEventListener(PlayerEventRecieved);
    }

	void OnApplicationFocus(bool focus)
	{
        // Focus loss pauses a level that is neither onboarding nor tutorial ("isForDummies").
        // While Playing, it passes startPauseRouteAnyway so the pause panel appears even if the
        // pause itself is refused, as in a replay. Otherwise PauseLevel() can still pause a
        // ReadyToStart level, but it shows no panel when it refuses.
        if (!amIActive)
        {
            return;
        }

		if (!focus && 
            LoadManager.Instance.currentSceneData != null && 
            LoadManager.Instance.currentSceneData.levelSettings != null &&
            !LoadManager.Instance.currentSceneData.levelSettings.isOnboardingLevel 
		    && !LoadManager.Instance.currentSceneData.levelSettings.isForDummies) 
		{
            if (LoadManager.Instance.currentSceneData != null && LoadManager.Instance.currentSceneData.levelState == LevelState.Playing)
            {
                PauseLevel(true);
            }
            else
            {
                PauseLevel();
            }
        }
	}

	void OnApplicationPause(bool pause)
	{
        // Mirrors OnApplicationFocus for the application being paused or backgrounded, using the
        // same onboarding and tutorial exclusions and the same choice of PauseLevel arguments.
        if (!amIActive)
        {
            return;
        }

		if (pause && 
            LoadManager.Instance.currentSceneData != null && 
            LoadManager.Instance.currentSceneData.levelSettings != null && 
            !LoadManager.Instance.currentSceneData.levelSettings.isOnboardingLevel 
		    && !LoadManager.Instance.currentSceneData.levelSettings.isForDummies) {
            if (LoadManager.Instance.currentSceneData != null && LoadManager.Instance.currentSceneData.levelState == LevelState.Playing)
            {
                PauseLevel(true);
            }
            else
            {
                PauseLevel();
            }
		}
	}

    public bool HasPlayerRespawnedOrDied()
    {
        return playerRespawnedOrDied;
    }

    #endregion

    #region Update

    void Update()
    {
        // Runs only while this manager is active. Each frame of play or pause, the timer check
        // comes before the victory check, and an expired timer ends the level as lost through
        // TimeRanOut.
        if (!amIActive)
        {
            return;
        }

        if (LoadManager.Instance.currentSceneData.IsPlayingOrPaused())
        {
            if (LoadManager.Instance.currentSceneData.levelTimer.DidTimerRanOut())
            {
                TimeRanOut();
            }

            CheckVictoryConditions();
        }
    }
    #endregion

    #region Listening events
    void LevelEventRecieved(object sender, LevelEvent e)
    {
        Debug.LogWarning("LevelManager Level msg:" + e.type);

        // LevelLoaded is handled before the amIActive guard because OnLevelLoad is what sets
        // amIActive. Behind the guard, the manager could never become active.
        if (e.type == LevelEvent.Type.LevelLoaded)
        {
            OnLevelLoad(e.obj);
        }

        if (!amIActive)
        {
            return;
        }

        if (e.type == LevelEvent.Type.LevelExit)
        {
            ExitLevel();
        }
        else if (e.type == LevelEvent.Type.PrepareToStart)
        {
            // Empty cutscene levels get no countdown play panel. Every other level routes
            // PLAY_PANEL with an empty story list.
            if (LoadManager.Instance.currentSceneData.levelDynamicData.isCutscene && LoadManager.Instance.currentSceneData.levelData.isEmptyLevel)
            {
            }
            else
            {
                Router.Instance.StartRoute("PLAY_PANEL", new CountDownWidgetParams(StoryText.GetEmptyList(), true, true));
            }
        }
        else if (e.type == LevelEvent.Type.StoryWidgetFinished)
        {
        }
        else if (e.type == LevelEvent.Type.StartTheGameRequest)
        {
            // The play analytic is sent right away. The game itself starts one frame later, inside
            // the coroutine.
            SendLevelAnalytic(LevelAnalyticType.Play);
            StartCoroutine(StartThisGame());
        }
        else if (e.type == LevelEvent.Type.LevelReadyToStart)
        {
            // ReadyToStart is a state that both PauseLevel and EnableControls accept, so the level
            // can be paused or given controls before play begins.
            LoadManager.Instance.currentSceneData.levelState = LevelState.ReadyToStart;
        }
        else if (e.type == LevelEvent.Type.PauseRequest)
        {
            SendLevelAnalytic(LevelAnalyticType.Paused);
            // A bool payload is forwarded as startPauseRouteAnyway. Any other payload pauses with
            // the defaults.
            if (e.obj is bool)
            {
                PauseLevel((bool)e.obj);
            }
            else
            {
                PauseLevel();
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
        else if (e.type == LevelEvent.Type.StopLevel)
        {
            StartCoroutine(StopLevel());
        }
        else if (e.type == LevelEvent.Type.FinishLevelRequest)
        {
            FinishLevelWith(null);
        }
        else if (e.type == LevelEvent.Type.LevelWon)
        {
            // WinAnimation broadcasts LevelWon after it has saved the stars. Daily challenge wins
            // return here, so no replay, time or stars are saved for them.
            if(LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
            {
                return;
            }

            string levelName = LoadManager.Instance.currentSceneData.levelSettings.levelName;
            
            // The surrounding block builds a network record of this run from the recorded actions,
            // the win condition, the win time and the stars that were just stored.
            print("snimam wintime:" + LoadManager.Instance.currentSceneData.playerActionsData.winTime);
            NetworkLevelBase networkLevel = new NetworkLevelBase();
            networkLevel.name = levelName;

            // Recording is stopped before the combined events are encoded into the record's
            // actions.
            Player.GetPlayer().GetComponent<ActionRecorder>().StopRecording();
            networkLevel.actions = ActionUtil.EncodeForNetwork(LoadManager.Instance.currentSceneData.playerActionsData.combinedEvents);
            networkLevel.winCondition = (int)LoadManager.Instance.currentSceneData.levelSettings.GetWinCondition();

            networkLevel.winTime = LoadManager.Instance.currentSceneData.playerActionsData.winTime;

            // The check value encrypts a fixed prefix followed by the win time in "G" format. For
            // example, a win time of 12.5 appends "12.5".
            networkLevel.check = SimpleEncryption.EncryptString("YOUR_CHECK_SALT" +networkLevel.winTime.ToString("G"));

            // These stars were written by CalculateStars inside WinAnimation just before LevelWon
            // was sent. Because SendLevelEvent is synchronous, this handler sees the updated
            // values.
            LevelStars newStars = LoadManager.Instance.currentSceneData.levelDynamicData.levelStars;

            networkLevel.star1 = newStars.star1ParTime;
            networkLevel.star2 = newStars.star2Coins;
            networkLevel.star3 = newStars.star3NoRespawn;

            if (LoadManager.Instance.currentSceneData.levelDynamicData.isCutscene)
            {
                // A cutscene counts as completed with all three stars, whatever was earned.
                networkLevel.star1 = networkLevel.star2 = networkLevel.star3 = true;
            }

            StateLevelPlay statePlay = AppStateManager.Instance.GetLevelPlayList().GetLevelPlayByName(levelName);

            //save in last played
            StateLevelPlay localized = statePlay.GetCopy();

            localized.time = networkLevel.winTime;
            localized.replay = networkLevel.actions;

            localized.stars = new bool[] {networkLevel.star1, networkLevel.star2, networkLevel.star3 };

            AppStateManager.Instance.GetStateTemporary().SaveLastPlayedLevel(localized);

            AppStateManager.Instance.GetLevelPlayList().SaveWinOnLevel(statePlay,
                                                                        networkLevel.winTime,
                                                                        networkLevel.actions,
                                                                       new List<bool> ( new bool[] { networkLevel.star1, networkLevel.star2, networkLevel.star3 }),
                                                                       false
                                                                       );

            // Replaces the stored network record only when this run is not slower.
            UpdateNetworkGameIfFaster(networkLevel);
        }
    }

    void PlayerEventRecieved(object sender, PlayerEvent e)
    {
        if (!amIActive)
        {
            return;
        }

        if (IsEventPertinent(e.type))
        {
            // Only the types accepted by IsEventPertinent are recorded. The list is cleared on
            // each level load, so it holds just the current attempt.
            LoadManager.Instance.currentSceneData.playerActionsData.playerEvents.Add(e);

            if (e.type == PlayerEvent.Type.CoinPickup)
            {
            }
            else if (e.type == PlayerEvent.Type.PlayerWon)
            {
                // The win time recorded here feeds the star calculation, the finish analytic and
                // the network record.
                LoadManager.Instance.currentSceneData.playerActionsData.winTime = e.eventTime;                
            }
            else if (e.type == PlayerEvent.Type.PlayerAction && e.newState == PLAYERSTATE.DEAD)
            {
                // A death is detected as a PlayerAction whose new state is DEAD. Its time is what
                // the death analytic reports.
                LoadManager.Instance.currentSceneData.playerActionsData.deathTime = e.eventTime;                
            }
        }

        // Event management
        if (e.type == PlayerEvent.Type.OpponentFinished)
        {
            // An opponent finishing ends a solo run as lost, but only while the level is playing
            // or paused.
            if (LoadManager.Instance.currentSceneData.IsPlayingOrPaused())
            {
                FinishLevelWith(LevelEvent.Type.LevelLost);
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
            // The flag is set even outside active play, so the no-respawn star is lost for the
            // rest of this load.
            playerRespawnedOrDied = true;

            if (LoadManager.Instance.currentSceneData.IsPlayingOrPaused())
            {
                FinishLevelWith(LevelEvent.Type.LevelLost);
            }
        }
        else if (e.type == PlayerEvent.Type.CheckPointActivated && LoadManager.Instance.currentSceneData != null && LoadManager.Instance.currentSceneData.levelSettings != null)
        {
            SendLevelAnalytic(LevelAnalyticType.Checkpoint);

            playerRespawnedOrDied = true;

            // The counter logic below only runs when the event carries a Checkpoint.
            if(e.param != null && e.param is Checkpoint)
            {
                Checkpoint thisCheckpoint = e.param as Checkpoint;
                // Example with checkpointDeathsLimit 3 and checkpoint A activated three times in a
                // row: the counts go 1, 2, 3. The third activation opens the help panel and resets
                // the count to 0, so the next activation of A counts 1.
                if (lastCheckpointActivated != thisCheckpoint || lastCheckpointActivated == null)
                {
                    lastCheckpointActivated = thisCheckpoint;
                    respawnsOnLastCheckpoint = 1;
                }
                else
                {
                    respawnsOnLastCheckpoint ++;

                    StateLevelPlay stateLevel = AppStateManager.Instance.GetLevelPlayList().GetLevelPlayByName(LoadManager.Instance.currentSceneData.levelSettings.levelName);

                    // A limit of 0 turns the help panel off. Tutorial levels and levels whose
                    // sequence exceeds minLevelCheckpointHelpNumber never get it.
                    if (LoadManager.Instance.currentSceneData.levelSettings != null && 
                        LoadManager.Instance.currentSceneData.levelSettings.checkpointDeathsLimit != 0 && 
                        respawnsOnLastCheckpoint >= LoadManager.Instance.currentSceneData.levelSettings.checkpointDeathsLimit &&
                        !LoadManager.Instance.currentSceneData.levelSettings.isForDummies && stateLevel.sequence <= minLevelCheckpointHelpNumber)
                    {
                        respawnsOnLastCheckpoint = 0;
                        // noRoute pauses without opening the pause panel, so that
                        // DEATH_PANEL_ALTERNATE is the only panel routed.
                        PauseLevel(noRoute: true);

                        Router.Instance.StartRoute("DEATH_PANEL_ALTERNATE");
                    }
                }
            }
        }
    }
    #endregion

    #region Level loading and ready logic

    void OnLevelLoad(object param)
    {
        // The payload must be a SceneData array. Only its first element decides the play mode, and
        // any non-solo mode deactivates the manager before anything else runs.
        SceneData[] scenes = (SceneData[]) param;

        //check if solo:
        PlayMode playMode = scenes[0].playMode;
        if (playMode != PlayMode.Solo)
        {
            amIActive = false;
            return;
        }
        amIActive = true;

        playerRespawnedOrDied = false;

        if (LevelLifecycleManager.IsThisMainMenu())
        {
            // The main menu keeps the system sleep timeout. Every other scene keeps the screen
            // awake.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            if (!LevelLifecycleManager.IsThisPreload())
            {
                if (!LoadManager.Instance.currentSceneData.levelSettings.isEmptyLevel || !LoadManager.Instance.currentSceneData.levelSettings.isCutscene)
                {
                    // Each camera's active flag is the replay flag XOR switchCameras. For example,
                    // a replay with switchCameras true gives normal = !true ^ true = true and
                    // replay = true ^ true = false, so the cameras swap roles.
                    SetCameraInstance(LoadManager.Instance.currentSceneData.levelSettings.normalCamera, "NormalCamera", !LevelLifecycleManager.IsReplay() ^ LoadManager.Instance.currentSceneData.levelSettings.switchCameras);
                    SetCameraInstance(LoadManager.Instance.currentSceneData.levelSettings.replayCamera, "ReplayCamera", LevelLifecycleManager.IsReplay() ^ LoadManager.Instance.currentSceneData.levelSettings.switchCameras);
                }
            }
        }

        // Input is disabled and the state set to Intro before the early returns, so empty, main
        // menu and preload scenes also start with input off.
        InputManager.playerInputDisabled = true;
        LoadManager.Instance.currentSceneData.levelState = LevelState.Intro;

        // Empty levels get no intro. A cutscene fades out the normal music, and any timer is
        // stopped so it cannot expire.
        if (LoadManager.Instance.currentSceneData.levelData.isEmptyLevel)
        {
            print("LevelManager - Empty scene");

            if (LoadManager.Instance.currentSceneData.levelDynamicData.isCutscene)
            {
                MusicManager.FadeOutNormalMusicInCutscene();
            }

            if (LoadManager.Instance.currentSceneData.levelTimer != null)
                LoadManager.Instance.currentSceneData.levelTimer.Stop();
            
            return;
        }

        if (LevelLifecycleManager.IsThisMainMenu())
        {
            LoadManager.Instance.currentSceneData.levelState = LevelState.MainMenu;
            return;
        }

        if (LevelLifecycleManager.IsThisPreload())
        {
            return;
        }

        // From here on, only real gameplay scenes remain. They get the camera set up, the event
        // log cleared, the ghost loaded from the stored network record and the intro started.
        LevelStartCameraSetup();

        LoadManager.Instance.currentSceneData.playerActionsData.playerEvents.Clear();

        Data.SetGhostGame(LoadManager.Instance.currentSceneData.levelDynamicData.networkLevelBase);

        StartCoroutine(DoIntro());
    }

    void LevelStartCameraSetup()
    {
        //need it in this scene only
        if (FindObjectOfType(typeof(ProCamera2D)) == null)
        {
            // Camera setup is skipped when the scene has no ProCamera2D object.
            return;
        }

        // Zoom-to-fit is switched off so the player is the only framing target. The camera snaps
        // to the player instead of easing there.
        if (ProCamera2D.Instance.GetComponent<ProCamera2DZoomToFitTargets>() != null)
        {
            ProCamera2D.Instance.GetComponent<ProCamera2DZoomToFitTargets>().enabled = false;
        }

        GameObject player = Player.GetPlayer().gameObject;
        
        ProCamera2D.Instance.RemoveAllCameraTargets();
        ProCamera2D.Instance.AddCameraTarget(player.transform, 1f, 1f);
        ProCamera2D.Instance.MoveCameraInstantlyToPosition(player.transform.position);
    }

    IEnumerator DoIntro()
    {
        // Waits one frame, then until both the UI root and the transition canvas exist, because
        // the routes and UI events below need them.
        yield return null;
        yield return new WaitUntil(() => UIRoot.Instance != null && UITransitionCanvas.Instance != null);

        SoundManager.SetVolume(SoundEventType.Music,
                               LoadManager.Instance.currentSceneData.levelSettings.musicVolume,
                               LoadManager.Instance.currentSceneData.levelSettings.musicFadeDuration);

        SoundManager.SetPitch(SoundEventType.Music,
                               LoadManager.Instance.currentSceneData.levelSettings.musicPitch,
                               LoadManager.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);

		// Music volume and pitch are tweened to the level's settings before PrepareForLevelIntro
		// is broadcast.
		SendLevelEvent(new LevelEvent(LevelEvent.Type.PrepareForLevelIntro));

		// Repeating the same level, daily challenges and rabbit rush skip the intro panel. They go
		// straight to the countdown play panel using the level's repeat lines and repeat-intro
		// pause.
		if (LoadManager.IsThisSameLevelAsLast() 
        	|| LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge 
        	|| LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.RabbitRush)
        {
            Router.Instance.StartRouteInstant("PLAY_PANEL", new CountDownWidgetParams(
                                                                        StoryText.GetLineHolderList(
                                                                            LoadManager.Instance.currentSceneData.levelSettings.repeatLevelList,
                                                                            LoadManager.Instance.currentSceneData.levelSettings.introPauseRepeatLevel)
                                                                        , true, true
                                                                    ));
        }
        else
        {
            IntroPanelParams introParams = null;
            // Tutorial, onboarding and normal levels each get different intro panel flags.
            if (LoadManager.Instance.currentSceneData.levelSettings.isForDummies)
            {
                introParams = new IntroPanelParams(false, true, false, false);
            }
            else if (LoadManager.Instance.currentSceneData.levelSettings.isOnboardingLevel)
            {
                introParams = new IntroPanelParams(false, false, true, false);
            }
            else
            {
                // In the normal case, the third flag is false only for a level that is both a
                // cutscene and empty.
                introParams = new IntroPanelParams(false, false, !(LoadManager.Instance.currentSceneData.levelSettings.isCutscene && LoadManager.Instance.currentSceneData.levelSettings.isEmptyLevel), true);
            }

            Router.Instance.StartRouteInstant("INTRO_PANEL", introParams);
            // The intro and story events are sent only after the UI reports the PlayMode panel as
            // the last one loaded.
            yield return new WaitUntil(() => UIRoot.Instance.GetLastTagLoaded() == UIPanelTags.PlayMode);
                    
            //send
            SendLevelEvent(new LevelEvent(LevelEvent.Type.StartIntro));

            //post story:
            StoryText storyText = LoadManager.Instance.currentSceneData.levelSettings.GetComponent<StoryText>();

            // The story widget gets the lines and skin from the StoryText component on the level
            // settings object.
            StoryWidgetParams storyParams = new StoryWidgetParams(storyText.GetLines(), storyText.GetSkinID());
            SendLevelEvent(new LevelEvent(LevelEvent.Type.StartStoryWidget, storyParams));
        }
    }

    IEnumerator StartThisGame()
    {
        // Waiting for the end of the frame delays the start until the current frame's rendering is
        // finished.
        yield return new WaitForEndOfFrame();

        // The state must be Playing before EnableControls runs, because EnableControls refuses in
        // other states except Paused and ReadyToStart.
        LoadManager.Instance.currentSceneData.levelState = LevelState.Playing;
        EnableControls();
        
        LoadManager.Instance.currentSceneData.levelTimer.Start();

        SendLevelEvent(new LevelEvent(LevelEvent.Type.GameStart));
    }

    #endregion

    #region Pause controls

    /// <summary>
    /// Pausing is allowed only from Playing or ReadyToStart, and never in a replay. A refused pause
    /// returns false but can still open the pause panel when startPauseRouteAnyway is set, using
    /// the daily challenge variant in that mode.
    /// </summary>
    bool PauseLevel(bool startPauseRouteAnyway = false, bool noRoute = false)
    {
        if ((LoadManager.Instance.currentSceneData.levelState != LevelState.Playing && LoadManager.Instance.currentSceneData.levelState != LevelState.ReadyToStart) ||
            LevelLifecycleManager.IsReplay())
        {
            if (startPauseRouteAnyway)
            {
                if (LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
                {
                    Router.Instance.StartRoute("DAILY_CHALLENGE_PAUSE_PANEL");
                }
                else
                {
                    Router.Instance.StartRoute("PAUSE_PANEL");
                }
            }

            return false;
        }

        if (LoadManager.Instance.currentSceneData.levelState == LevelState.Playing)
        {
            // Controls are disabled only when pausing from Playing. In ReadyToStart, input is
            // still off from OnLevelLoad.
            DisableControls();
        }

        // The previous state is saved so UnpauseLevel can return to ReadyToStart or Playing
        // correctly.
        LoadManager.Instance.currentSceneData.lastStateBeforePause = LoadManager.Instance.currentSceneData.levelState;
        LoadManager.Instance.currentSceneData.levelState = LevelState.Paused;

        // This object's time scale entry of 0 freezes game time until UnpauseLevel deletes the
        // entry.
        TimeManager.Instance.SetMyTimeScale(this.gameObject, 0f, 200);

        SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelPaused));

        if (!noRoute)
        {
            if (LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
            {
                Router.Instance.StartRoute("DAILY_CHALLENGE_PAUSE_PANEL");
            }
            else
            {
                Router.Instance.StartRoute("PAUSE_PANEL");
            }
        }

        return true;
    }
    bool UnpauseLevel()
    {
        // Returns false unless the level is Paused. The saved state is nullable: when it is null,
        // the level stays in the Paused state but time and the LevelUnpaused broadcast are still
        // restored.
        if (LoadManager.Instance.currentSceneData.levelState != LevelState.Paused)
        {
            return false;
        }

        if(LoadManager.Instance.currentSceneData.lastStateBeforePause != null)
        {
            LoadManager.Instance.currentSceneData.levelState = (LevelState)LoadManager.Instance.currentSceneData.lastStateBeforePause;
            LoadManager.Instance.currentSceneData.lastStateBeforePause = null;
        }

        if (LoadManager.Instance.currentSceneData.levelState == LevelState.Playing)
        {
            // Controls return only when the restored state is Playing, so a level paused from
            // ReadyToStart still waits for its start.
            EnableControls();
        }

        TimeManager.Instance.DeleteMyTimeScaleValue(this.gameObject);

        SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelUnpaused));

        return true;
    }
    bool FlipPause()
    {
        // Toggles between Playing and Paused. Any other state, or a replay, leaves everything
        // unchanged and returns false.
        if ((LoadManager.Instance.currentSceneData.levelState != LevelState.Playing && LoadManager.Instance.currentSceneData.levelState != LevelState.Paused) 
            || LevelLifecycleManager.IsReplay())
        {
            return false;
        }

        if (LoadManager.Instance.currentSceneData.levelState == LevelState.Paused)
        {
            RouteCall topRoute = Router.Instance.GetCurrentRouteCall();
            // When the pause panel is the top route, it is popped before unpausing so the panel
            // closes along with the pause.
            if (topRoute != null && topRoute.routeData != null && topRoute.routeData.route != null && topRoute.routeData.route.id == "PAUSE_PANEL")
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
    #endregion

    #region Other pause endgame controls

    IEnumerator StopLevel()
    {
        // A level already in the MainMenu state is not stopped.
        if (LoadManager.Instance.currentSceneData.levelState == LevelState.MainMenu)
        {
            yield break;
        }
        
        yield return new WaitForEndOfFrame();

        LoadManager.Instance.currentSceneData.levelState = LevelState.Stopped;
        DisableControls();

        if (!LevelLifecycleManager.IsThisMainMenu())
        {
            // Time is frozen on stop except in the main menu scene.
            TimeManager.Instance.SetMyTimeScale(this.gameObject, 0f, 200);
        }

        SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelStopped));
    }

    void DisableControls()
    {
        InputManager.playerInputDisabled = true;

        SendLevelEvent(new LevelEvent(LevelEvent.Type.ControlsDisabled));
    }
    void EnableControls()
    {
        // Input is enabled only in Playing, Paused or ReadyToStart. This guard stops
        // StartThisGame, UnpauseLevel and the ControlsEnabled listeners from acting in other
        // states.
        if (!LoadManager.Instance.currentSceneData.IsPlayingOrPaused() && LoadManager.Instance.currentSceneData.levelState != LevelState.ReadyToStart)
        {
            return;
        }

        InputManager.playerInputDisabled = false;

        SendLevelEvent(new LevelEvent(LevelEvent.Type.ControlsEnabled));
    }

    void CheckVictoryConditions()
    {
        if (LoadManager.Instance.currentSceneData.levelSettings.GetWinCondition() == WinCondition.CollectAll)
        {
        }
    }

	void CheckDailyWin()
	{
		// The daily result depends on the challenge type and the recorded win time. Challenge
		// types without a case below start neither animation.
		StateUserChallenge challenge = LoadManager.Instance.currentSceneData.levelChallenge;

		float currentTime = LoadManager.Instance.currentSceneData.playerActionsData.winTime;

		switch (challenge.type)
        {
			case StateChallengeType.AllCoins:
            {
				// All Coins wins only when both the time is within allCoinsParTime and the
				// collected coin count equals the level's coin total.
				if (currentTime <= challenge.level.allCoinsParTime && PlayerCoins.GetCoinsCollected() == challenge.level.coins)
				{
					StartCoroutine(WinAnimation());
				}
				else
				{
					StartCoroutine(DailyChallengeFailAnimation());
				}
            }
            break;

			case StateChallengeType.SuperParTime:
            {
				// The threshold is the par time scaled by the settings multiplier. For example,
				// parTime 20 with multiplier 0.8 gives 16, so 15.9 wins and 16.1 fails.
				if (currentTime <= challenge.level.parTime * AppStateManager
                    .Instance.GetSettingsList().GetParTimeMultiplier())
				{
					StartCoroutine(WinAnimation());
				}
				else
				{
					StartCoroutine(DailyChallengeFailAnimation());
				}
            }
            break;
		}
	}

    void FinishLevelWith(LevelEvent.Type? eventType)
    {
        // Tutorial levels finish on their own path and return before any state change, timer stop
        // or music reset. A player who had already finished the tutorial gets the Help tab of the
        // settings panel after a fade. A first-time finish is marked as done and routes to the
        // level info of the first level in the ordered play list.
        if(LoadManager.Instance.currentSceneData.levelSettings.isForDummies)
        {
			SendLevelAnalytic(LevelAnalyticType.Finish);
			SendLevelAnalytic(LevelAnalyticType.Exit);

            if(Data.GetFirstTutorialFinished() == true)
            {
                UITransitionCanvas.WaitForFadeInAutonomous(() =>
                {
                    Router.Instance.StartRoute("SETTINGS_PANEL_NEW", new SettingsPanelParam
                    {
                        tab = SettingsPanelNEW.SettingsTab.Help
                    });
                }, fade: UITransitionCanvas.FadeType.FadeIn);
            }
            else
            {
                Data.SetFirstTutorialFinished(true);

                // FirstOrDefault is dereferenced directly, so the ordered level list must not be
                // empty here.
                LevelDataEntry firstLevelFromNetwork = Data.GetLevelDataEntry(AppStateManager.Instance.GetLevelPlayList().GetOrderedList().FirstOrDefault().level.name);

                ParamUILevelInfo param = new ParamUILevelInfo(Data.GetLevelDataEntry(firstLevelFromNetwork.worldNumber, firstLevelFromNetwork.worldIndex), FromPanel.LevelSelectPanel);
                Router.Instance.StartRoute("LEVEL_INFO", param);
            }

            return;
        }
        
		// The common finish steps run for every non-tutorial call: broadcast LevelPlayerFinished,
		// enter Outro, stop the timer, disable controls. A null eventType, as from
		// FinishLevelRequest, does only these steps and the music reset.
		SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelPlayerFinished));

        LoadManager.Instance.currentSceneData.levelState = LevelState.Outro;

        LoadManager.Instance.currentSceneData.levelTimer.Stop();

        DisableControls();

        // For levels that must always stay unlocked, a pending deleted-progress flag is reverted.
        if (Data.LevelNeedsBeUnlockedAlways(LoadManager.Instance.currentSceneData.levelData))
        {
            if (Data.GetProgressDeleted() == true)
            {
                Data.UndoProgressDeleted();
            }
        }

        if (eventType != null)
        {
			if (eventType == LevelEvent.Type.LevelWon)
			{
                SendLevelAnalytic(LevelAnalyticType.Finish);

                if (LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
				{
					CheckDailyWin();
				}
				else
				{
					StartCoroutine(WinAnimation());
				}
			}
			else if (eventType == LevelEvent.Type.LevelLost)
			{
				SendLevelAnalytic(LevelAnalyticType.Death);
				StartCoroutine(DeathAnimation());
			}
			else
			{
				// Any other event type is simply rebroadcast as a level event.
				SendLevelEvent(new LevelEvent(eventType.Value));
			}
		}

		// Music is reset for every non-tutorial finish, including null and lost finishes.
		MusicManager.ResetVolumeAndPitch(LoadManager.Instance.currentSceneData.levelSettings.musicFadeDuration,
										 LoadManager.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);    }

    void CalculateStars(LevelStars oldStars)
    {
        // The new stars start from the old ones, so a star once earned is never lost. Each check
        // below can only add a star.
        LevelStars newStars = new LevelStars(oldStars.star1ParTime,
                                             oldStars.star2Coins,
                                             oldStars.star3NoRespawn);

        // Par time is met inclusively. For example, parTime 30 with winTime 30 earns the star.
        if (LoadManager.Instance.currentSceneData.levelPlay.level.parTime >= LoadManager.Instance.currentSceneData.playerActionsData.winTime)
        {
            newStars.star1ParTime = true;
        }

        if ((LoadManager.Instance.currentSceneData.CoinsLeftOnLevel() == 0))
        {
            newStars.star2Coins = true;
        }

        if (playerRespawnedOrDied == false)
        {
            newStars.star3NoRespawn = true;
        }

        if (LoadManager.Instance.currentSceneData.levelSettings.isForDummies)
        {
            newStars.star1ParTime = true;
            newStars.star2Coins = true;
            newStars.star3NoRespawn = true;
        }

        // The stars are written through the singleton, which updates the dynamic data, the level
        // play and storage together.
        LevelManager.Instance.SetLevelStarsOnCurrentLevel(newStars);
    }
    void CheckForExperience(LevelStars oldStars, LevelStars newStars)
    {
        // Because CalculateStars only adds stars, any difference between old and new is a newly
        // earned star.
        bool coinImprovement = oldStars.star2Coins != newStars.star2Coins;
        bool respawnImprovement = oldStars.star3NoRespawn != newStars.star3NoRespawn;
        bool timeImprovement = oldStars.star1ParTime != newStars.star1ParTime;
        bool somethingNewImprovement = LevelStars.IsSomethingNew(oldStars, newStars);

        List<StateExperience> experienceToSend = new List<StateExperience>();

        //always give this one:
        StateExperience boostExperience = AppStateManager.Instance.GetExperienceList().GetExperienceBoostByNumber(LoadManager.Instance.currentSceneData.levelPlay.sequence);

        // The sequence-based boost is sent for every finish except cutscenes, and only when one
        // exists for that sequence.
        if (boostExperience != null && ! LoadManager.Instance.currentSceneData.levelPlay.isCutscene)
        {
            experienceToSend.Add(boostExperience);
        }



        // The base finish reward depends on the mode: rabbit rush or normal level finish.
        if (LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.RabbitRush)
        {
            experienceToSend.Add(AppStateManager.Instance.GetExperienceList().GetExperienceByType(StateExperienceType.RabbitRushFinish));
        }
        else
        {
            experienceToSend.Add(AppStateManager.Instance.GetExperienceList().GetExperienceByType(StateExperienceType.LevelFinish));
        }

        //Coin Quest
        if (coinImprovement)
        {
            experienceToSend.Add(AppStateManager.Instance.GetExperienceList().GetExperienceByType(StateExperienceType.CoinQuest));
        }

        //Respawn Quest
        if (respawnImprovement)
        {
            experienceToSend.Add(AppStateManager.Instance.GetExperienceList().GetExperienceByType(StateExperienceType.RespawnQuest));
        }

        if (timeImprovement)
        {
            experienceToSend.Add(AppStateManager.Instance.GetExperienceList().GetExperienceByType(StateExperienceType.TimeQuest));
        }

        // The all-quest reward needs something new this run and all three stars now held, so it is
        // given only on the run that completes the set.
        if (somethingNewImprovement && newStars.AllFinished())
        {
            experienceToSend.Add(AppStateManager.Instance.GetExperienceList().GetExperienceByType(StateExperienceType.AllQuest));
        }

        // Every collected reward is sent in a single call. The callback only logs.
        ZenririoNetworkManager.Instance.apiExperience.PutExperience(
                                                            (bool s) => {
                                                                    Debug.Log("Experience saved");
                                                            },
                                                            experienceToSend
                                                        );
    }

    IEnumerator DailyChallengeFailAnimation()
    {
        // Clearing lastStateBeforePause first means UnpauseLevel keeps the state as Paused, leaves
        // controls off, and only deletes the zero time scale and broadcasts LevelUnpaused. The
        // state is then overwritten with Outro.
        if (LoadManager.Instance.currentSceneData.levelState == LevelState.Paused)
        {
            LoadManager.Instance.currentSceneData.lastStateBeforePause = null;
            UnpauseLevel();
        }

        LoadManager.Instance.currentSceneData.levelState = LevelState.Outro;
        // Game time is slowed to winTimescale, so the delay is measured in real time.
        TimeManager.Instance.SetMyTimeScale(this.gameObject, LoadManager.Instance.currentSceneData.levelSettings.winTimescale, 250);

        yield return new WaitForSecondsRealtime(LoadManager.Instance.currentSceneData.levelSettings.winDelay_);

        // Play panels fade out before the failure panel is routed.
        UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.FadeOutPlayPanels));

        Router.Instance.StartRoute("DAILY_CHALLENGE_FAIL_PANEL");
    }

    IEnumerator WinAnimation()
    {
        // Leaves any pause the same way as DailyChallengeFailAnimation before entering Outro and
        // slow motion.
        if (LoadManager.Instance.currentSceneData.levelState == LevelState.Paused)
        {
            LoadManager.Instance.currentSceneData.lastStateBeforePause = null;
            UnpauseLevel();
        }

        LoadManager.Instance.currentSceneData.levelState = LevelState.Outro;
        TimeManager.Instance.SetMyTimeScale(this.gameObject, LoadManager.Instance.currentSceneData.levelSettings.winTimescale, 250);

        yield return new WaitForSecondsRealtime(LoadManager.Instance.currentSceneData.levelSettings.winDelay_);

        UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.FadeOutPlayPanels));

        // Daily challenges and onboarding levels leave here, before any stars, experience or
        // LevelWon broadcast.
        if(LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
        {
            Router.Instance.StartRoute("DAILY_CHALLENGES_PANEL");
            yield break;
        }

        if(LoadManager.Instance.currentSceneData.levelSettings != null && LoadManager.Instance.currentSceneData.levelSettings.isOnboardingLevel)
        {
            Router.Instance.StartRoute("CHOOSE_MEH_PANEL");
            yield break;
        }

        // Old stars are read before CalculateStars saves the new ones, and new stars after, so the
        // two can be compared.
        LevelStars oldStars = AppStateManager.Instance.GetLevelPlayList().GetLevelPlayByName(LoadManager.Instance.currentSceneData.levelSettings.levelName).GetLevelStars();

        //modifies the data of Levelmanager.Instance.currentLevelstats
        CalculateStars(oldStars);

        LevelStars newStars = AppStateManager.Instance.GetLevelPlayList().GetLevelPlayByName(LoadManager.Instance.currentSceneData.levelSettings.levelName).GetLevelStars();

        ZenririoNetworkManager.Instance.StartLevelFinishCoroutine();
        // LevelWon is sent only after the stars are stored, because its handler in this class
        // saves the run with those stars.
        SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelWon));
        
        CheckForExperience(oldStars, newStars);

        // New stars lead to the win panel. A run with no new stars goes straight to the gold panel
        // with the coins collected.
        if (LevelStars.IsSomethingNew(oldStars, newStars))
        {
            ParamUIWinInfo paramUI = new ParamUIWinInfo();
            paramUI.level = LoadManager.Instance.currentSceneData.levelData;
            paramUI.oldStars = oldStars;
            paramUI.newStars = newStars;

            Router.Instance.StartRoute("WIN_PANEL", paramUI);
        }
        else
        {
            Router.Instance.StartRoute("GOLD_RECIEVED", new GoldRecievedParams
            {
                ammountRecieved = PlayerCoins.GetCoinsCollected(),
                oldStars = oldStars,
                newStars = newStars,
                fromPanel = FromPanel.WinPanel,
                level = LoadManager.Instance.currentSceneData.levelData
            });
        }
    }
    IEnumerator DeathAnimation()
    {
        if (LoadManager.Instance.currentSceneData.levelState == LevelState.Paused)
        {
            LoadManager.Instance.currentSceneData.lastStateBeforePause = null;
            UnpauseLevel();
        }

        // The death experience is sent at once, before the slow motion delay.
        LoadManager.Instance.currentSceneData.levelState = LevelState.Outro;

        ZenririoNetworkManager.Instance.apiExperience.PutExperience(
                                            (bool s) =>
                                    {
                                    },
                                    new List<StateExperience>(){
                                        AppStateManager.Instance.GetExperienceList().GetExperienceByType(StateExperienceType.Death)
                                    }
                                );

        TimeManager.Instance.SetMyTimeScale(this.gameObject, LoadManager.Instance.currentSceneData.levelSettings.deathTimescale, 250);

        // The LevelLost broadcast and DEATH_PANEL wait deathDelay real seconds under
        // deathTimescale.
        yield return new WaitForSecondsRealtime(LoadManager.Instance.currentSceneData.levelSettings.deathDelay);

        SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelLost));

        Router.Instance.StartRoute("DEATH_PANEL");

    }
    void TimeRanOut()
    {
        // TimeRanOut is broadcast before the level is finished as lost, so listeners see it ahead
        // of the Outro state change.
        LoadManager.Instance.currentSceneData.levelTimer.Stop();

        DisableControls();

        SendLevelEvent(new LevelEvent(LevelEvent.Type.TimeRanOut));
        FinishLevelWith(LevelEvent.Type.LevelLost);
    }
    void ExitLevel()
    {
        // Leaving a level resets the music tweens and clears the stored current win time.
        MusicManager.ResetVolumeAndPitch(LoadManager.Instance.currentSceneData.levelSettings.musicFadeDuration,
                                         LoadManager.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);
        
        Data.ClearCurrentGameWinTime();
    }

    void UpdateNetworkGameIfFaster(NetworkLevelBase networkLevel)
    {
        if (networkLevel == null)
        {
            return;
        }

        // A record whose name differs from the loaded level is logged and ignored.
        if (networkLevel.name != LoadManager.Instance.currentSceneData.levelData.levelName)
        {
            Debug.LogError("Different name in LoadManager.Instance.currentLevelData and Netowrkgame!?");
            return;
        }

        LevelDynamicData dynamic = LoadManager.Instance.currentSceneData.levelDynamicData;

        if (dynamic == null)
        {
            return;
        }

        // The win time is stored even when the network record is not replaced.
        Data.SetCurrentGameWinTime(networkLevel.winTime, networkLevel.name);

        // With no stored record, or one without a name, this run is adopted as it is.
        if (dynamic.networkLevelBase == null || string.IsNullOrEmpty(dynamic.networkLevelBase.name))
        {
            dynamic.networkLevelBase = networkLevel;
            Data.UpdateDynamicData(dynamic);
            return;
        }

        //if current game won is better than saved network
        if (networkLevel.winTime > dynamic.networkLevelBase.winTime)
        {
            return;
        }

        dynamic.networkLevelBase = networkLevel;
        Data.UpdateDynamicData(dynamic);
    }

    #endregion

    #region Utility

    bool IsEventPertinent(PlayerEvent.Type eventType)
    {
        // Only these six types are recorded into playerEvents. Death is caught through
        // PlayerAction, while PlayerDied and checkpoint events are handled but not recorded.
        if (eventType == PlayerEvent.Type.PlayerAction ||
            eventType == PlayerEvent.Type.CoinPickup ||
            eventType == PlayerEvent.Type.PlayerWon ||
            eventType == PlayerEvent.Type.PlayerGrappleRelease ||
            eventType == PlayerEvent.Type.PlayerGrappleStart ||
            eventType == PlayerEvent.Type.SpawnShooriken)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion

    #region Utility external

    public void SetLevelStarsOnCurrentLevel(LevelStars newStars, bool unlockNextLevel = true)
    {
        // The new stars go into the scene's dynamic data and the level play object, and
        // Data.UpdateDynamicData then persists them.
        LevelStars oldStars = LoadManager.Instance.currentSceneData.levelDynamicData.levelStars;

        LoadManager.Instance.currentSceneData.levelDynamicData.levelStars = newStars;
        LoadManager.Instance.currentSceneData.levelPlay.SetLevelStars(newStars);
        

        Data.UpdateDynamicData(LoadManager.Instance.currentSceneData.levelDynamicData);
    }

    public void UnlockNextLevel(LevelDataEntry finishedLevel)
    {
        StateLevelPlayList levelPlayListContainer = AppStateManager.Instance.GetLevelPlayList();
        // A level name with no play entry is ignored. Otherwise the play list unlocks the level
        // that follows it.
        StateLevelPlay currentLevelData = levelPlayListContainer.GetLevelPlayByName(finishedLevel.levelName);

        if (currentLevelData == null)
        {
            return;
        }

        levelPlayListContainer.UnlockNextLevelPlay(currentLevelData);
    }

    public static void SendLevelEvent(LevelEvent e)
    {
        // Listeners run synchronously inside this call, so state written before a send is what the
        // handlers see. The null check skips sending when there are no subscribers.
        if (Instance.levelEvents != null)
        {
            Instance.levelEvents(Instance, e);
        }
    }

    public static void AddLevelEventListener(EventHandler<LevelEvent> listener)
    {
        // Adding or removing a listener does nothing when no LevelManager instance exists.
        if (LevelManager.Instance == null)
        {
            return;
        }

        Instance.levelEvents += listener;
    }
    public static void RemoveLevelEventListener(EventHandler<LevelEvent> listener)
    {
        if (LevelManager.Instance == null)
        {
            return;
        }

        Instance.levelEvents -= listener;
    }

    public static void SetCameraInstance(GameObject go, string name, bool active)
    {
        // A missing camera object is logged with its label and skipped.
        if (go == null)
        {
            Debug.LogError("Missing camera link in LevelManager:" + name);
            return;
        }

        go.SetActive(active);

        // The activated camera becomes the ProCamera2D instance that other calls such as
        // LevelStartCameraSetup use.
        if(active)
        ProCamera2D.UpdateInstance(go.GetComponent<ProCamera2D>());
    }

    #endregion

    #region Analytics

    public void SendLevelAnalytic(LevelAnalyticType type)
    {
        // No analytics are sent for onboarding levels or when scene data or settings are missing.
        // Tutorial levels report a fixed id "0" and a fixed name.
        if (LoadManager.Instance.currentSceneData != null &&
            LoadManager.Instance.currentSceneData.levelSettings != null &&
            !LoadManager.Instance.currentSceneData.levelSettings.isOnboardingLevel)
        {
            ApiAnalytic.AnalyticEventBasic analyticsData;

            analyticsData = new ApiAnalytic.AnalyticEventBasic();

            if (LoadManager.Instance.currentSceneData.levelSettings.isForDummies)
            {
                analyticsData.parameters.level_id = "0";
                analyticsData.parameters.level_name = "How to play";
            }
            else
            {
                analyticsData.parameters.level_id = LoadManager.Instance.currentSceneData.levelPlay.level.id.ToString();
                analyticsData.parameters.level_name = LoadManager.Instance.currentSceneData.levelPlay.level.name;
            }


            // Every analytic type maps to its own event name. Exit, regular exit and video-watch
            // exit pass true as the third argument, and all others pass false.
            switch (type)
            {
                case LevelAnalyticType.Death:
                    float deathTime = LoadManager.Instance.currentSceneData.playerActionsData.deathTime;
                    // Death and finish events carry time_spent. An infinite recorded time is
                    // reported as -1.
                    if (Single.IsInfinity(deathTime))
                    {
                        deathTime = -1f;
                    }

					analyticsData.parameters.time_spent = deathTime.ToString();

					ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_death", analyticsData, false);
                    break;
                case LevelAnalyticType.Exit:
                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_exit", analyticsData, true);
                    break;
                case LevelAnalyticType.Finish:
                    float winTime = LoadManager.Instance.currentSceneData.playerActionsData.winTime;
                    if (Single.IsInfinity(winTime))
                    {
                        winTime = -1f;
                    }

					analyticsData.parameters.time_spent = winTime.ToString();

					ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_finish", analyticsData, false);
                    break;
                case LevelAnalyticType.Paused:
                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_paused", analyticsData, false);
                    break;
                case LevelAnalyticType.Play:
                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_play", analyticsData, false);
                    break;
                case LevelAnalyticType.RegularExit:
                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_regular_exit", analyticsData, true);
                    break;
                case LevelAnalyticType.Replay:
                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_replay_watch", analyticsData, false);
                    break;
                case LevelAnalyticType.Restart:
                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_restart", analyticsData, false);
                    break;
                case LevelAnalyticType.VideoWatchExit:
                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_video_watch_exit", analyticsData, true);
                    break;
                case LevelAnalyticType.Checkpoint:
                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("level_checkpoint_respawn", analyticsData, false);
                    break;
            }
        }
    }
    #endregion
}
