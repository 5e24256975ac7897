/*
 * Runs the ghost-race mode of a level, where the player races replays of earlier runs loaded as
 * text assets. It acts only when the loaded scene's play mode is WithFriends; the flag set in
 * OnLevelLoad gates every other handler. Level and player events drive its flow: OnLevelLoad
 * starts DoIntro, and DoIntro spawns one ghost per replay through SetUpLists. A
 * StartTheGameRequest starts the timer, and a delayed StartReplay sets the ghosts running. Win and
 * loss both go through FinishLevelWith and its animation coroutines. Level state, timer and
 * recorded events live in the LoadManager's currentSceneData, which every method reads and writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using System;
using Sabresaurus.PlayerPrefsExtensions;

public class GhostLevelManager : MultipleObjectsOnSingleton<LevelManager, GhostLevelManager>
{
	/// <summary>
	/// Set in OnLevelLoad and true only for WithFriends levels. Every handler except the load
	/// events returns early while it is false, so this object can stay subscribed in other modes
	/// without reacting.
	/// </summary>
	bool amIActive;
	/// <summary>
	/// Seconds between GameStart and the ghosts starting. It goes through Invoke, so time scale
	/// stretches it.
	/// </summary>
	public float ghostStartDelay = 1f;

	private int currentRankAvailable = 1;

	/// <summary>
	/// Set by a death or any checkpoint activation. CalculateStars grants the no-respawn star only
	/// while it is still false, and OnLevelLoad resets it for each load.
	/// </summary>
	private bool playerRespawnedOrDied;
	public bool HasPlayerRespawnedOrDied ()
	{
		return playerRespawnedOrDied;
	}

	/// <summary>
	/// The checkpoint from the most recent activation. A repeat activation of the same checkpoint
	/// counts as a respawn there.
	/// </summary>
	private Checkpoint lastCheckpointActivated;
	/// <summary>
	/// Repeat activations of lastCheckpointActivated. The first activation of a checkpoint sets it
	/// to 1, and it is reset to 0 when the help panel opens.
	/// </summary>
	private int respawnsOnLastCheckpoint = 0;

	/// <summary>
	/// Keeps PreloadReplayLists from starting a second load while one is marked as running.
	/// </summary>
	bool preloadingLists = false;

	/// <summary>
	/// True once StartReplay has run. FixedUpdate loops the ghosts only while it is set.
	/// </summary>
	bool playingReplay;
	/// <summary>
	/// Reset to false in DoIntro. While it is true, FixedUpdate stops restarting finished ghosts.
	/// </summary>
	bool replayFinishedNormally;

	event EventHandler<LevelEvent> levelEvents;

	#region init

	protected override void Awake ()
	{
		base.Awake ();
		if (willBeDestroyedImmedately)
			return;
	}

	/// <summary>
	/// Subscribes to level and player events. The play-mode check keeps subscriptions from being
	/// made or removed outside play mode.
	/// </summary>
	void OnEnable ()
	{
		if (!Application.isPlaying)
			return;

		LevelManager.AddLevelEventListener (LevelEventRecieved);

		EventManager.AddPlayerEventListener (PlayerEventRecieved);
	}

	void OnDisable ()
	{
		if (!Application.isPlaying)
			return;

		LevelManager.RemoveLevelEventListener (LevelEventRecieved);

		EventManager.RemovePlayerEventListener (PlayerEventRecieved);
	}

	#endregion

	#region lifecycle


	/// <summary>
	/// Losing focus in a non-onboarding level pauses it. While Playing, it passes
	/// startPauseRouteAnyway so the pause panel appears even when PauseLevel refuses to pause, as
	/// in a replay. In other states it calls PauseLevel with no route forcing, which pauses only
	/// from ReadyToStart.
	/// </summary>
	void OnApplicationFocus (bool focus)
	{
		if (!amIActive)
			return;

		if (!focus && SingletonBase<LoadManager>.Instance.currentSceneData != null && SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null && !SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isOnboardingLevel)
		{
			if (SingletonBase<LoadManager>.Instance.currentSceneData != null && SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.Playing)
				PauseLevel (true);
			else
				PauseLevel ();
		}
	}

	/// <summary>
	/// Follows the same rules as OnApplicationFocus, triggered when the application is paused.
	/// </summary>
	void OnApplicationPause (bool pause)
	{
		if (!amIActive)
			return;

		if (pause && SingletonBase<LoadManager>.Instance.currentSceneData != null && SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null && !SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isOnboardingLevel)
		{
			if (SingletonBase<LoadManager>.Instance.currentSceneData != null && SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.Playing)
				PauseLevel (true);
			else
				PauseLevel ();
		}
	}

	/// <summary>
	/// Polls the level timer each frame while the level is playing or paused. Once the timer has
	/// run out, TimeRanOut turns the run into a loss.
	/// </summary>
	void Update ()
	{
		if (!amIActive)
			return;

		if (SingletonBase<LoadManager>.Instance.currentSceneData.IsPlayingOrPaused ())
		{
			if (SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer.DidTimerRanOut ())
			{
				TimeRanOut ();
			}
			CheckVictoryConditions ();
		}
	}

	/// <summary>
	/// Routes LevelManager events into this mode's lifecycle. The two load events are handled
	/// before the amIActive gate because OnLevelLoad is where the gate gets set.
	/// </summary>
	void LevelEventRecieved (object sender, LevelEvent e)
	{
		// PreLevelLoad can start the replay preload before the scene finishes loading, so the
		// ghosts may be ready sooner.
		if (e.type == LevelEvent.Type.PreLevelLoad)
			PreLevelLoad (e.obj);
		
		if (e.type == LevelEvent.Type.LevelLoaded)
			OnLevelLoad (e.obj);
		
		// Every event below applies only to WithFriends levels.
		if (!amIActive)
			return;

		if (e.type == LevelEvent.Type.LevelExit)
			ExitLevel ();
		else if (e.type == LevelEvent.Type.PrepareToStart)
		{
			// An empty cutscene level gets no countdown panel.
			if (SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.isCutscene && SingletonBase<LoadManager>.Instance.currentSceneData.levelData.isEmptyLevel)
			{
				//do not show any thing
			}
			else
			{
				// Opens the play panel with an empty story-line list and the two true flags of
				// CountDownWidgetParams.
				SingletonBase<Router>.Instance.StartRoute ("PLAY_PANEL", new CountDownWidgetParams (StoryText.GetEmptyList (), true, true));
			}
		} else if (e.type == LevelEvent.Type.StoryWidgetFinished)
		{
		} else if (e.type == LevelEvent.Type.StartTheGameRequest)
		{
			SingletonBase<LevelManager>.Instance.SendLevelAnalytic (LevelAnalyticType.Play);
			// StartThisGame waits for the end of the frame before switching the state to Playing.
			StartCoroutine (StartThisGame ());
		} else if (e.type == LevelEvent.Type.LevelReadyToStart)
		{
			SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.ReadyToStart;
		} else if (e.type == LevelEvent.Type.PauseRequest)
		{
			SingletonBase<LevelManager>.Instance.SendLevelAnalytic (LevelAnalyticType.Paused);
			// A bool payload is passed on as startPauseRouteAnyway. Any other payload pauses with
			// the defaults.
			if (e.obj is bool)
				PauseLevel ((bool)e.obj);
			else
				PauseLevel ();
		} else if (e.type == LevelEvent.Type.UnpauseRequest)
		{
			UnpauseLevel ();
		} else if (e.type == LevelEvent.Type.DisableControlsRequest)
		{
			DisableControls ();
		} else if (e.type == LevelEvent.Type.EnableControlsRequest)
		{
			EnableControls ();
		} else if (e.type == LevelEvent.Type.StopLevel)
		{
			// Runs as a coroutine because StopLevel waits for the end of the frame.
			StartCoroutine (StopLevel ());
		} else if (e.type == LevelEvent.Type.FinishLevelRequest)
		{
			// Passes no event type, so the level ends without the win or death animation.
			FinishLevelWith ();
		} else if (e.type == LevelEvent.Type.LevelWon)
		{
			// Builds this run's replay record and saves it. The stars come from the level's
			// dynamic data, and a cutscene forces all three stars to true.
			string levelName = SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.levelName;

			print ("snimam wintime:" + SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.winTime);

			NetworkLevelBase networkGameData = new NetworkLevelBase ();
			networkGameData.name = levelName;

			// zastav recording a vezmi combined events a je to daj do 
			ActionRecorder ar = Player.GetPlayer ().GetComponent<ActionRecorder> ();
			// Recording must stop before combinedEvents is encoded, or the encoded replay could
			// miss the last actions or include actions from after the win.
			ar.StopRecording ();
			networkGameData.actions = ActionUtil.EncodeForNetwork (SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.combinedEvents);

			networkGameData.winCondition = (int)SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.GetWinCondition ();
			networkGameData.winTime = SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.winTime;
			// The check field holds SimpleEncryption output over a constant prefix joined with
			// winTime in general ("G") format, so any change to winTime changes the check.
			networkGameData.check = SimpleEncryption.EncryptString ("YOUR_CHECK_SALT" + networkGameData.winTime.ToString ("G"));

			networkGameData.star1 = SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.levelStars.star1ParTime;
			networkGameData.star2 = SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.levelStars.star2Coins;
			networkGameData.star3 = SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.levelStars.star3NoRespawn;

			if (SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.isCutscene)
			{
				networkGameData.star1 = networkGameData.star2 = networkGameData.star3 = true;
			}

			// The last-played entry is a copy with this run's time, replay and stars. The stored
			// play-list entry is updated separately through SaveWinOnLevel.
			var levelPlayListServ = SingletonBase<AppStateManager>.Instance.GetLevelPlayList ();
			var stateLevel = levelPlayListServ.GetLevelPlayByName (levelName);
			var lastPlayed = stateLevel.GetCopy ();
			lastPlayed.time = networkGameData.winTime;
			lastPlayed.replay = networkGameData.actions;
			lastPlayed.stars = new List<bool> () { networkGameData.star1, networkGameData.star2, networkGameData.star3 }.ToArray ();

			SingletonBase<AppStateManager>.Instance.GetStateTemporary ().SaveLastPlayedLevel (lastPlayed);
			SingletonBase<AppStateManager>.Instance.GetLevelPlayList ().SaveWinOnLevel (stateLevel, networkGameData.winTime, networkGameData.actions, new List<bool> () { networkGameData.star1, networkGameData.star2, networkGameData.star3 });

			// Stores this run as the level's network game when there is none yet or when this run
			// is at least as fast.
			UpdateNetworkGameIfFaster (networkGameData);
		}
	}

	/// <summary>
	/// Records gameplay events for the current run and turns finishes, deaths and checkpoint
	/// repeats into level outcomes.
	/// </summary>
	void PlayerEventRecieved (object sender, PlayerEvent e)
	{
		if (!amIActive)
			return;

		// Only the six types accepted by IsEventPertinent are appended to playerEvents. PlayerWon
		// also stores the win time, and a PlayerAction into DEAD stores the death time.
		if (IsEventPertinent (e.type))
		{
			SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.playerEvents.Add (e);
			if (e.type == PlayerEvent.Type.PlayerWon)
				SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.winTime = e.eventTime;
			else if (e.type == PlayerEvent.Type.PlayerAction)
			{
				if (e.newState == PLAYERSTATE.DEAD)
				{
					SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.deathTime = e.eventTime;
				}
			}
		}
		// Any opponent finishing first makes this run a loss. The outcome is applied only while
		// the level is playing or paused.
		if (e.type == PlayerEvent.Type.OpponentFinished)
		{
			if (SingletonBase<LoadManager>.Instance.currentSceneData.IsPlayingOrPaused ())
				FinishLevelWith (LevelEvent.Type.LevelLost);
		} else if (e.type == PlayerEvent.Type.PlayerWon)
		{
			if (SingletonBase<LoadManager>.Instance.currentSceneData.IsPlayingOrPaused ())
			{
				
				FinishLevelWith (LevelEvent.Type.LevelWon);
			}
		} else if (e.type == PlayerEvent.Type.PlayerDied)
		{
			// A death ends the run as a loss and also costs the no-respawn star.
			playerRespawnedOrDied = true;
			if (SingletonBase<LoadManager>.Instance.currentSceneData.IsPlayingOrPaused ())
				FinishLevelWith (LevelEvent.Type.LevelLost);
		} else if (e.type == PlayerEvent.Type.CheckPointActivated)
		{
			SingletonBase<LevelManager>.Instance.SendLevelAnalytic (LevelAnalyticType.Checkpoint);
			// Any checkpoint activation counts as a respawn for the star, even the first one on a
			// checkpoint.
			playerRespawnedOrDied = true;
			if (e.param != null && e.param is Checkpoint)
			{
				Checkpoint my = e.param as Checkpoint;
				// A new checkpoint restarts the count at 1. Further activations of the same
				// checkpoint add one each.
				if (lastCheckpointActivated != my || lastCheckpointActivated == null)
				{
					lastCheckpointActivated = my;
					respawnsOnLastCheckpoint = 1;
				} else
				{
					// With checkpointDeathsLimit 3, the same checkpoint's first, second and third
					// activations give counts 1, 2 and 3. The third meets the limit and opens the
					// help panel.
					respawnsOnLastCheckpoint++;
					var lvlState = SingletonBase<AppStateManager>.Instance.GetLevelPlayList ().GetLevelPlayByName (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.levelName);

					// A limit of 0 turns the help off. It is also skipped for dummy levels and for
					// levels whose sequence is above minLevelCheckpointHelpNumber.
					if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null 
						&& SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.checkpointDeathsLimit != 0 
						&& respawnsOnLastCheckpoint >= SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.checkpointDeathsLimit
						&& !SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies
						&& lvlState.sequence <= SingletonBase<LevelManager>.Instance.minLevelCheckpointHelpNumber
					)
					{
						respawnsOnLastCheckpoint = 0;
						// Pauses without the normal pause panel, so the alternate death panel is
						// the only route started.
						PauseLevel (noRoute: true);
						SingletonBase<Router>.Instance.StartRoute ("DEATH_PANEL_ALTERNATE");
					}
				}
			}
		}
	}

	// only preload lists
	void PreLevelLoad (object obj)
	{
		// Accepts only a SceneData array and looks at its first element alone.
		if (obj == null || !(obj is SceneData [])) return;
		SceneData [] sshArr = obj as SceneData [];
		// Preloading starts early only for WithFriends or non-arena replay modes.
		if (!LevelLifecycleManager.IsNonArenaReplay (sshArr [0].playMode) && sshArr [0].playMode != PlayMode.WithFriends) return;
		StartCoroutine (PreloadReplayLists (sshArr [0]));
	}

	/// <summary>
	/// Decides whether this mode is active for the new level and, if so, resets per-run state and
	/// starts the intro. The payload is cast directly, so a payload that is not a SceneData array
	/// throws here.
	/// </summary>
	void OnLevelLoad (object param)
	{
		SceneData [] sshArr = (SceneData [])param;
		// Any mode other than WithFriends deactivates this manager for the rest of the level.
		if (sshArr [0].playMode != PlayMode.WithFriends)
		{
			amIActive = false;
			return;
		}

		amIActive = true;
		playerRespawnedOrDied = false;
		playingReplay = false;
		// PreloadReplayLists returns at once when the list was already loaded by PreLevelLoad.
		StartCoroutine (PreloadReplayLists (sshArr [0]));

		// The main menu lets the device sleep normally. Any other scene keeps the screen on during
		// play.
		if (LevelLifecycleManager.IsThisMainMenu ())
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		} else
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			if (!LevelLifecycleManager.IsThisPreload ())
			{
				if (!SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isEmptyLevel || !SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isCutscene)
				{
					// The two XORs are complements, so exactly one camera is active. For example,
					// outside a replay with switchCameras false, NormalCamera is active and
					// ReplayCamera inactive. Setting switchCameras to true swaps them.
					SetCameraInstance (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.normalCamera, "NormalCamera", !LevelLifecycleManager.IsReplay () ^ SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.switchCameras);
					SetCameraInstance (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.replayCamera, "ReplayCamera", LevelLifecycleManager.IsReplay () ^ SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.switchCameras);
				}
			}
		}

		// Input stays off through the intro. EnableControls turns it back on once the game starts.
		InputManager.playerInputDisabled = true;
		SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Intro;

		// An empty level stops its timer and does no camera, event or intro setup.
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelData.isEmptyLevel)
		{
			print ("LevelManager - Empty scene");
			if (SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.isCutscene)
			{
				MusicManager.FadeOutNormalMusicInCutscene ();
			}
			SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer.Stop ();
			return;
		}

		if (LevelLifecycleManager.IsThisMainMenu ())
		{
			SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.MainMenu;
			return;
		}

		if (LevelLifecycleManager.IsThisPreload ())
		{
			return;
		}

		// Camera targeting needs the player object, so it runs only for real gameplay scenes.
		LevelStartCameraSetup ();

		SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.playerEvents.Clear ();

		// Clears the previous run's events before this run records new ones.
		Data.SetGhostGame (SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.networkLevelBase);
		StartCoroutine (DoIntro ());
	}

	/// <summary>
	/// One holder per spawned ghost, rebuilt by SetUpLists on each intro.
	/// </summary>
	List<ReplayHolder> replayHolderList { get; set; }

	/// <summary>
	/// Loads ghost replays from the Resources folder named after the level and stores them on the
	/// current scene data. SetUpLists waits on the result. No yield comes before the end, so one
	/// call runs to completion inside StartCoroutine.
	/// </summary>
	IEnumerator PreloadReplayLists (SceneData sceneData)
	{
		// Skips the load when one is marked as running or the opponents are already set.
		if (preloadingLists || sceneData.opponentActionsList != null)
		{
			yield break;
		}

		preloadingLists = true;
		print ("preloading Replaylists");
		SceneSingletonBase<UIRoot>.Instance.SendUIEvent (new UIEvent (UIEvent.Type.WaitingForNetwork));

		if (sceneData.opponentActionsList == null && sceneData.playMode == PlayMode.WithFriends)
		{
			// The folder name is the level name passed through GetSafeFilename. Each text asset
			// there holds one encoded replay.
			TextAsset[] txList = Resources.LoadAll<TextAsset> ("GhostReplays/" + RabbitUtils.GetSafeFilename (sceneData.levelData.levelName));
			List<NetworkLevel> list = new List<NetworkLevel> ();
			Debug.Log (txList.Length);
			if (txList != null && txList.Length > 0)
			{
				foreach (var item in txList)
				{
					// Replays from files carry no user data. Each gets an empty name, id 0, a zero
					// win time and a random skin name.
					var newNetworkLevel = new NetworkLevel ();
					newNetworkLevel.User = new NetworkUser ();
					newNetworkLevel.actions = item.text;
					newNetworkLevel.winTime = 0f;
					newNetworkLevel.User.name = string.Empty;
					newNetworkLevel.User.skinId = 0;
					newNetworkLevel.User.skinName = SingletonBase<AppStateManager>.Instance.GetSkinList ().GetRandomSkinName ();
					newNetworkLevel.User.id = 0;
					list.Add (newNetworkLevel);
				}
				// Writes to LoadManager's current scene data, which SetUpLists reads, rather than
				// to the sceneData argument.
				SingletonBase<LoadManager>.Instance.currentSceneData.opponentActionsList = list;
			} else
			{
				// noOpponentList is what releases SetUpLists' wait when no replay files exist.
				SingletonBase<LoadManager>.Instance.currentSceneData.noOpponentList = true;
			}
		}

		preloadingLists = false;
		yield break;
	}

	/// <summary>
	/// Points the camera at the player alone and jumps it there with no tween. This step is skipped
	/// when the scene has no ProCamera2D.
	/// </summary>
	void LevelStartCameraSetup ()
	{
		if (FindObjectOfType (typeof(ProCamera2D)) == null)
		{
			return;
		}

		// Zoom-to-fit is disabled so the single player target decides the framing.
		if (ProCamera2D.Instance.GetComponent<ProCamera2DZoomToFitTargets> () != null)
		{
			ProCamera2D.Instance.GetComponent<ProCamera2DZoomToFitTargets> ().enabled = false;
		}

		GameObject player = Player.GetPlayer ().gameObject;

		ProCamera2D.Instance.RemoveAllCameraTargets ();
		ProCamera2D.Instance.AddCameraTarget (player.transform, 1.0f, 1.0f, 0.0f, Vector2.zero);
		ProCamera2D.Instance.MoveCameraInstantlyToPosition (player.transform.position);
	}

	/// <summary>
	/// Spawns one ghost character per opponent replay once the ghost template and the opponent list
	/// are both available.
	/// </summary>
	IEnumerator SetUpLists ()
	{
		SceneData sceneData = SingletonBase<LoadManager>.Instance.currentSceneData;

		replayHolderList = new List<ReplayHolder> ();

		print ("cekam ghost scenu");
		// Waits for the ghost template to exist, since each ghost is cloned from it.
		yield return new WaitUntil (() => Ghost.GetInstance () != null);
		print ("cekam opponentActionsList");
		// Waits for PreloadReplayLists to produce either a list or the no-opponents flag.
		yield return new WaitUntil (() => sceneData.opponentActionsList != null || sceneData.noOpponentList);
		print ("!!!DOSO opponentActionsList");

		// Each ghost is drawn one Spine layer further back than the previous one. The first gets
		// -10 and the second -11.
		int layerOrder = -10;

		if (sceneData.opponentActionsList != null)
		{
			// Each replay becomes a clone at the level's start position, named "+" plus the user
			// name, with its own ActionReplayer loaded with the decoded events.
			for (int i = 0; i < sceneData.opponentActionsList.Count; i++)
			{
				var networkLevel = sceneData.opponentActionsList [i];
				// The ghost template is kept inactive, so the clone must be activated by hand.
				GameObject go = Instantiate (Ghost.GetInstance (), SingletonBase<LoadManager>.Instance.currentSceneData.GetStartPosition ().transform.position, Quaternion.identity);
				go.SetActive (true);// ghost instance je napevno inactive

				go.name = "+" + networkLevel.User.name;
				// The holder stores the replay's win time and the level's win condition alongside
				// the character.
				var ghost = new ReplayHolder (networkLevel.User.name, go.GetComponent<Character> (), networkLevel.winTime, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.GetWinCondition ());
				ghost.character.SetName (networkLevel.User.name);
				ghost.character.SetSkin (networkLevel.User.skinName);
				ghost.character.SetSpineLayer (layerOrder--);
				ghost.replayer = go.GetComponent<ActionReplayer> ();
				ghost.replayer.SetCombinedEvents (ActionUtil.DecodeFromNetwork (networkLevel.actions));
				print ("Ghost combined - " + ghost.name);
				// The ghost faces the direction of its replay's first recorded facing, so it
				// starts out oriented like the recorded run.
				if (ghost.replayer.GetFirstFacing ())
				{
					ghost.character.FaceRight (true);
				} else
				{
					ghost.character.FaceLeft (true);
				}

				replayHolderList.Add (ghost);
			}

			// Sent whenever a list exists, even an empty one.
			LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.OpponentsAddedToLevel, null));
		}

	}

	// intro
	IEnumerator DoIntro ()
	{
		// Waits one frame so the loaded scene's objects have initialised, then waits for the UI
		// root and transition canvas.
		yield return null;

		// **** WAIT TILL STUFF LOADS ****
		yield return new WaitUntil (() => SceneSingletonBase<UIRoot>.Instance != null && SceneSingletonBase<UITransitionCanvas>.Instance != null);


		// Cleared before the ghosts are built so FixedUpdate will loop replays in the new run.
		replayFinishedNormally = false;
		// Music and intro events start only after all ghosts have spawned.
		yield return StartCoroutine (SetUpLists ());

		SoundManager.SetVolume (SoundEventType.Music, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicVolume, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicFadeDuration);
		SoundManager.SetPitch (SoundEventType.Music, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicPitch, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.PrepareForLevelIntro, null));

		// **** START PANEL FOR THIS LEVEL ****
		if (LoadManager.IsThisSameLevelAsLast () || SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge || SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode == LevelPlayMode.RabbitRush)
		{
			// Replaying the same level, or a daily challenge or rush, goes straight to the
			// countdown panel with the level's repeat lines instead of the intro and story.
			SingletonBase<Router>.Instance.StartRouteInstant ("PLAY_PANEL", new CountDownWidgetParams (StoryText.GetLineHolderList (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.repeatLevelList, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.introPauseRepeatLevel), true, true));
		} else
		{
			// Dummy and onboarding levels each get their own panel flags. Other levels pass true
			// in the third slot unless the level is both a cutscene and empty.
			IntroPanelParams introParams = null;

			if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies)
			{
				introParams = new IntroPanelParams (false, true, false, false);
			} else if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isOnboardingLevel)
			{
				introParams = new IntroPanelParams (false, false, true, false);
			} else
			{
				bool isCutsceneAndNotEmpty = ((SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isCutscene && SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isEmptyLevel) == false);
				introParams = new IntroPanelParams (false, false, isCutsceneAndNotEmpty, true);
			}
			SingletonBase<Router>.Instance.StartRouteInstant ("INTRO_PANEL", introParams);

			// The story starts only once the play-mode panel has loaded.
			yield return new WaitUntil (() => SceneSingletonBase<UIRoot>.Instance.GetLastTagLoaded () == UIPanelTags.PlayMode);

			// **** START STORY TEXT ****
			LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.StartIntro));

			// The story lines and skin come from the StoryText component on the level settings
			// object.
			StoryText storyText = SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.GetComponent<StoryText> ();
			StoryWidgetParams storyParams = new StoryWidgetParams (storyText.GetLines (), storyText.GetSkinID ());
			LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.StartStoryWidget, storyParams));
		}
	}

	#endregion

	#region replay and count down

	/// <summary>
	/// Called by name through Invoke in StartThisGame, so renaming it breaks the ghost start.
	/// </summary>
	void StartReplay ()
	{
		print ("Starting ghosts replay");
		playingReplay = true;
		StartReplayers ();
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.ReplayStart));
	}

	/// <summary>
	/// startPos is taken after StartReplaying, so FixedUpdate restarts each loop from the position
	/// the body has right then.
	/// </summary>
	protected void StartReplayers ()
	{
		foreach (var h in replayHolderList)
		{
			h.replayer.StartReplaying (false, true);
			h.startPos = h.character.GetRigidBody2D ().position;
		}
	}

	/// <summary>
	/// Starts the player's run: it waits for the end of the frame, moves to Playing, turns controls
	/// on, starts the timer, sends GameStart and schedules the ghosts.
	/// </summary>
	IEnumerator StartThisGame ()
	{
		yield return new WaitForEndOfFrame ();
		SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Playing;
		
		EnableControls ();
		SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer.Start ();

		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.GameStart));
		// Invoke runs on scaled time, so a pause before the delay elapses holds the ghosts back
		// too.
		Invoke ("StartReplay", ghostStartDelay);
	}

	/// <summary>
	/// Loops ghost replays: any replayer that has stopped restarts from the start position recorded
	/// for it, so ghosts keep running until the player finishes.
	/// </summary>
	void FixedUpdate ()
	{
		if (!amIActive)
			return;

		// FixedUpdate does nothing before StartReplay runs or while replayFinishedNormally is set.
		if (!playingReplay || replayFinishedNormally)
			return;

		foreach (var h in replayHolderList)
		{
			if (h == null)
				continue;
			// Ghosts that are still replaying are left alone.
			if (h.replayer.isReplaying == false)
			{
				h.replayer.RestartReplaying (h.startPos, true);
			}
		}
	}

	#endregion

	#region game actions

	/// <summary>
	/// Pauses only from Playing or ReadyToStart, and never in a replay. In those other cases it can
	/// still show the pause panel on request, and returns false. On success it stores the prior
	/// state for UnpauseLevel, freezes this object's time scale and shows the panel unless noRoute
	/// is set.
	/// </summary>
	bool PauseLevel (bool startPauseRouteAnyway = false, bool noRoute = false)
	{
		// From ReadyToStart, controls were never enabled, so only Playing disables them.
		if ((SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.Playing && SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.ReadyToStart) || LevelLifecycleManager.IsReplay ())
		{
			if (startPauseRouteAnyway)
			{
				if (SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
					SingletonBase<Router>.Instance.StartRoute ("DAILY_CHALLENGE_PAUSE_PANEL");
				else
					SingletonBase<Router>.Instance.StartRoute ("PAUSE_PANEL");
			}
			return false;
		}
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.Playing)
		{
			DisableControls ();
		}

		// UnpauseLevel restores this state. If it is cleared first, the level stays Paused after
		// the unpause.
		SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause = SingletonBase<LoadManager>.Instance.currentSceneData.levelState;
		SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Paused;

		// Sets this object's time-scale entry to 0 with a value of 200. UnpauseLevel removes the
		// entry.
		TimeManager.Instance.SetMyTimeScale (gameObject, 0f, 200);

		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelPaused));

		if (!noRoute)
		{
			if (SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
				SingletonBase<Router>.Instance.StartRoute ("DAILY_CHALLENGE_PAUSE_PANEL");
			else
				SingletonBase<Router>.Instance.StartRoute ("PAUSE_PANEL");
		}
		return true;
	}

	/// <summary>
	/// Returns false unless the level is paused. Otherwise it restores the stored state, re-enables
	/// controls only when that state is Playing, removes the time-scale entry and sends
	/// LevelUnpaused.
	/// </summary>
	bool UnpauseLevel ()
	{
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.Paused)
		{
			return false;
		}

		// lastStateBeforePause is nullable. WinAnimation and DeathAnimation clear it so that
		// unpausing only lifts the time freeze.
		if (SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause != null)
		{
			SingletonBase<LoadManager>.Instance.currentSceneData.levelState = (LevelState)SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause;
			SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause = null;
		}

		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.Playing)
		{
			EnableControls ();
		}

		TimeManager.Instance.DeleteMyTimeScaleValue (gameObject);

		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelUnpaused));
		return true;
	}

	/// <summary>
	/// Toggles between Playing and Paused, except in a replay. When resuming, it first closes the
	/// pause panel if that panel is the current route.
	/// </summary>
	bool FlipPause ()
	{
		if ((SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.Playing && SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.Paused) || LevelLifecycleManager.IsReplay ())
		{
			return false;
		}

		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.Paused)
		{
			var currentRouteCall = SingletonBase<Router>.Instance.GetCurrentRouteCall ();
			
			if (currentRouteCall != null && currentRouteCall.routeData != null && currentRouteCall.routeData.route != null && currentRouteCall.routeData.route.id == "PAUSE_PANEL")
			{
				SingletonBase<Router>.Instance.GoBack ("PAUSE_PANEL");
			}
			return UnpauseLevel ();
		} else
			return PauseLevel ();
	}

	/// <summary>
	/// Freezes a running level. It does nothing in the main menu, and it skips the time-scale
	/// freeze when the scene is the main menu.
	/// </summary>
	IEnumerator StopLevel ()
	{
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.MainMenu)
			yield break;

		// The state changes at the end of the frame, after the current frame's updates.
		yield return new WaitForEndOfFrame ();
		SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Stopped;
		DisableControls ();
		if (!LevelLifecycleManager.IsThisMainMenu ())
		{
			TimeManager.Instance.SetMyTimeScale (gameObject, 0f, 200);
		}
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelStopped));
	}

	/// <summary>
	/// Sends ControlsDisabled even when input was already off.
	/// </summary>
	void DisableControls ()
	{
		InputManager.playerInputDisabled = true;
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.ControlsDisabled));
	}

	/// <summary>
	/// Input is re-enabled only while the level is playing, paused or ready to start. In Outro or
	/// Stopped, a request is ignored.
	/// </summary>
	void EnableControls ()
	{
		if (!SingletonBase<LoadManager>.Instance.currentSceneData.IsPlayingOrPaused () && SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.ReadyToStart)
		{
			return;
		}
		InputManager.playerInputDisabled = false;
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.ControlsEnabled));
	}

	#endregion

	#region victory and defeat

	void CheckVictoryConditions ()
	{
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.GetWinCondition () == WinCondition.Touch)
		{
		}
	}

	/// <summary>
	/// Ends the run. It sends LevelPlayerFinished, switches to Outro, stops the timer and disables
	/// controls. It then picks the ending: LevelWon plays the win animation, LevelLost plays the
	/// death animation, any other type is sent as a level event, and null sends nothing further.
	/// </summary>
	void FinishLevelWith (LevelEvent.Type? eventType = null)
	{
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelPlayerFinished));
		SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Outro;

		SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer.Stop ();

		DisableControls ();

		// For levels that must always be unlocked, finishing undoes a deleted-progress flag.
		if (Data.LevelNeedsBeUnlockedAlways (SingletonBase<LoadManager>.Instance.currentSceneData.levelData))
		{
			if (Data.GetProgressDeleted ())
			{
				Data.UndoProgressDeleted ();
			}
		}

		if (eventType != null)
		{
			if (eventType == LevelEvent.Type.LevelWon)
			{
				SingletonBase<LevelManager>.Instance.SendLevelAnalytic (LevelAnalyticType.Finish);
				StartCoroutine (WinAnimation ());
			} else if (eventType == LevelEvent.Type.LevelLost)
			{
				SingletonBase<LevelManager>.Instance.SendLevelAnalytic (LevelAnalyticType.Death);
				StartCoroutine (DeathAnimation ());
			} else
				LevelManager.SendLevelEvent (new LevelEvent (eventType.Value));
		}

		// Music volume and pitch are reset in every case, including a null event type.
		MusicManager.ResetVolumeAndPitch (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicFadeDuration, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);
	}

	/// <summary>
	/// Builds the new star set from the old one, so a star already earned stays earned. Star 1
	/// needs parTime &gt;= winTime: with a par of 30 and a win at 28.4 it is granted, at 30.1 it is
	/// not. Star 2 needs no coins left, star 3 needs no death or checkpoint use, and dummy levels
	/// get all three.
	/// </summary>
	void CalculateStars (LevelStars oldStars)
	{
		LevelStars newStars = new LevelStars (oldStars.star1ParTime, oldStars.star2Coins, oldStars.star3NoRespawn);
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.level.parTime >= SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.winTime)
		{
			newStars.star1ParTime = true;
		}
		if (SingletonBase<LoadManager>.Instance.currentSceneData.CoinsLeftOnLevel () == 0)
		{
			newStars.star2Coins = true;
		}
		if (!playerRespawnedOrDied)
		{
			newStars.star3NoRespawn = true;
		}

		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies)
		{
			newStars.star1ParTime = true;
			newStars.star2Coins = true;
			newStars.star3NoRespawn = true;
		}

		LevelManager.Instance.SetLevelStarsOnCurrentLevel (newStars);
	}

	/// <summary>
	/// Builds the experience awards for a win. Each star whose value differs between the old and
	/// new sets earns its quest. The all-stars award needs at least one new star and a fully
	/// finished set. A level-sequence boost is added unless the level is a cutscene.
	/// </summary>
	void CheckForExperience (LevelStars oldStars, LevelStars newStars)
	{
		bool coinStarWasCollected = !(oldStars.star2Coins == newStars.star2Coins);
		bool respawnStarWasCollected = !(oldStars.star3NoRespawn == newStars.star3NoRespawn);
		bool timeStarWasCollected = !(oldStars.star1ParTime == newStars.star1ParTime);
		bool newAnyStarWasCollected = LevelStars.IsSomethingNew (oldStars, newStars);

		List<StateExperience> experiences = new List<StateExperience> ();
		StateExperience experienceForBoost = SingletonBase<AppStateManager>.Instance.GetExperienceList ().GetExperienceBoostByNumber (SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.sequence);
		if (experienceForBoost != null && !SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.isCutscene)
		{
			experiences.Add (experienceForBoost);
		}

		// Rush runs earn the rush-finish award instead of the normal level-finish award.
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode == LevelPlayMode.RabbitRush)
		{
			experiences.Add (SingletonBase<AppStateManager>.Instance.GetExperienceList ().GetExperienceByType (StateExperienceType.RabbitRushFinish));
		} else
		{
			experiences.Add (SingletonBase<AppStateManager>.Instance.GetExperienceList ().GetExperienceByType (StateExperienceType.LevelFinish));
		}

		if (coinStarWasCollected)
		{
			experiences.Add (SingletonBase<AppStateManager>.Instance.GetExperienceList ().GetExperienceByType (StateExperienceType.CoinQuest));
		}
		if (respawnStarWasCollected)
		{
			experiences.Add (SingletonBase<AppStateManager>.Instance.GetExperienceList ().GetExperienceByType (StateExperienceType.RespawnQuest));
		}
		if (timeStarWasCollected)
		{
			experiences.Add (SingletonBase<AppStateManager>.Instance.GetExperienceList ().GetExperienceByType (StateExperienceType.TimeQuest));
		}
		if (newAnyStarWasCollected && newStars.AllFinished ())
		{
			experiences.Add (SingletonBase<AppStateManager>.Instance.GetExperienceList ().GetExperienceByType (StateExperienceType.AllQuest));
		}

		SingletonBase<ZenririoNetworkManager>.Instance.apiExperience.PutExperience (s => { Debug.Log ("Experience saved"); }, experiences);
	}

	/// <summary>
	/// Plays the win outro. It lifts any pause, slows time to winTimescale and waits winDelay_ real
	/// seconds. Then it fades the play panels and either opens the onboarding choice or computes
	/// stars, sends LevelWon, awards experience and opens the win or gold panel.
	/// </summary>
	IEnumerator WinAnimation ()
	{

		// Clearing the stored state first means UnpauseLevel removes the time freeze but leaves
		// controls off. Outro is then set below.
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.Paused)
		{
			SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause = null;
			UnpauseLevel ();
		}

		SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Outro;
		TimeManager.Instance.SetMyTimeScale (gameObject, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.winTimescale, 250);

		// Real-time wait, so the slowed time scale does not lengthen the delay.
		yield return new WaitForSecondsRealtime (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.winDelay_);

		SceneSingletonBase<UIRoot>.Instance.SendUIEvent (new UIEvent (UIEvent.Type.FadeOutPlayPanels));

		// Onboarding levels skip stars, experience and the LevelWon event entirely.
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null && SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isOnboardingLevel)
		{
			SingletonBase<Router>.Instance.StartRoute ("CHOOSE_MEH_PANEL");
			yield break;
		}

		// The stars are read before and after CalculateStars so the two sets can be compared for
		// the panel choice and the experience awards.
		LevelStars oldStars = SingletonBase<AppStateManager>.Instance.GetLevelPlayList ().GetLevelPlayByName (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.levelName).GetLevelStars ();
		CalculateStars (oldStars);
		LevelStars newStars = SingletonBase<AppStateManager>.Instance.GetLevelPlayList ().GetLevelPlayByName (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.levelName).GetLevelStars ();

		SingletonBase<ZenririoNetworkManager>.Instance.StartLevelFinishCoroutine ();
		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelWon));

		CheckForExperience (oldStars, newStars);

		// New stars open the win panel. Otherwise the gold panel shows the coins collected with
		// the unchanged stars.
		if (LevelStars.IsSomethingNew (oldStars, newStars))
		{
			ParamUIWinInfo info = new ParamUIWinInfo ();
			info.level = SingletonBase<LoadManager>.Instance.currentSceneData.levelData;
			info.oldStars = oldStars;
			info.newStars = newStars;

			SingletonBase<Router>.Instance.StartRoute ("WIN_PANEL", info);
		} else
		{
			GoldRecievedParams paramse = new GoldRecievedParams ()
			{
				ammountRecieved = PlayerCoins.GetCoinsCollected (),
				oldStars = oldStars,
				newStars = newStars,
				fromPanel = FromPanel.WinPanel,
				level = SingletonBase<LoadManager>.Instance.currentSceneData.levelData
			};
			SingletonBase<Router>.Instance.StartRoute ("GOLD_RECIEVED", paramse);
		}
	}

	/// <summary>
	/// Plays the loss outro. It lifts any pause the same way WinAnimation does, records a death
	/// experience, slows time to deathTimescale, waits deathDelay real seconds, sends LevelLost and
	/// opens the death panel.
	/// </summary>
	IEnumerator DeathAnimation ()
	{
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.Paused)
		{
			SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause = null;
			UnpauseLevel ();
		}
		SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Outro;

		// The death experience is sent before the delay, with an empty callback.
		SingletonBase<ZenririoNetworkManager>.Instance.apiExperience.PutExperience (s => { }, new List<StateExperience> () { SingletonBase<AppStateManager>.Instance.GetExperienceList ().GetExperienceByType (StateExperienceType.Death) });

		TimeManager.Instance.SetMyTimeScale (gameObject, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.deathTimescale, 250);
		yield return new WaitForSecondsRealtime (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.deathDelay);

		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.LevelLost));
		SingletonBase<Router>.Instance.StartRoute ("DEATH_PANEL");
	}

	/// <summary>
	/// Stops the timer and sends TimeRanOut before finishing the run as a loss.
	/// </summary>
	void TimeRanOut ()
	{
		SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer.Stop ();
		DisableControls ();

		LevelManager.SendLevelEvent (new LevelEvent (LevelEvent.Type.TimeRanOut));

		FinishLevelWith (LevelEvent.Type.LevelLost);
	}

	/// <summary>
	/// Resets the music and clears the stored current win time when the level is left.
	/// </summary>
	void ExitLevel ()
	{
		MusicManager.ResetVolumeAndPitch (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicFadeDuration, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);
		Data.ClearCurrentGameWinTime ();
	}

	#endregion

	#region data

	/// <summary>
	/// Keeps the fastest run as the level's network game. A null argument, a missing dynamic record
	/// or a level-name mismatch leaves everything unchanged.
	/// </summary>
	void UpdateNetworkGameIfFaster (NetworkLevelBase networkLevel)
	{
		if (networkLevel == null)
		{
			return;
		}

		if (networkLevel.name != SingletonBase<LoadManager>.Instance.currentSceneData.levelData.levelName)
		{
			Debug.LogError ("Different name in LoadManager.Instance.currentLevelData and Netowrkgame!?");
			return;
		}

		var dyn = SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData;
		if (dyn == null)
		{
			return;
		}

		// The current win time is set before the comparison, so it holds this run's time even when
		// the stored record stays.
		Data.SetCurrentGameWinTime (networkLevel.winTime, networkLevel.name);

		// A missing record, or one with no name, is always replaced.
		if (dyn.networkLevelBase == null || string.IsNullOrEmpty (dyn.networkLevelBase.name))
		{

			dyn.networkLevelBase = networkLevel;
			Data.UpdateDynamicData (dyn);
			return;
		}

		// Ties replace the record. For example, with 12.5 stored, a new 12.5 replaces it and a new
		// 13.0 is discarded.
		if (networkLevel.winTime > dyn.networkLevelBase.winTime)
		{
			return;
		}

		dyn.networkLevelBase = networkLevel;
		Data.UpdateDynamicData (dyn);
	}

	/// <summary>
	/// The event types worth storing in the run's playerEvents: actions, coin pickups, wins,
	/// grapple start and release, and shooriken spawns.
	/// </summary>
	private bool IsEventPertinent (PlayerEvent.Type eventType)
	{
		if (eventType == PlayerEvent.Type.PlayerAction ||
			eventType == PlayerEvent.Type.CoinPickup ||
			eventType == PlayerEvent.Type.PlayerWon ||
			eventType == PlayerEvent.Type.PlayerGrappleRelease ||
			eventType == PlayerEvent.Type.PlayerGrappleStart ||
		    eventType == PlayerEvent.Type.SpawnShooriken)
		{
			return true;
		} else
		{
			return false;
		}
	}

	/// <summary>
	/// Stores the new stars on the current level's dynamic data and saves that data through
	/// Data.UpdateDynamicData.
	/// </summary>
	public void SetLevelStarsOnCurrentLevel (LevelStars newStars, bool unlockNextLevel = true)
	{
		LevelStars oldLevelStars = SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.levelStars;
		SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.levelStars = newStars;
		Data.UpdateDynamicData (SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData);
	}

	/// <summary>
	/// Unlocks the level after the one given. A level missing from the play list leaves the play
	/// list unchanged.
	/// </summary>
	public void UnlockNextLevel (LevelDataEntry finishedLevel)
	{
		var levels = SingletonBase<AppStateManager>.Instance.GetLevelPlayList ();
		var stateLP = levels.GetLevelPlayByName (finishedLevel.levelName);
		if (stateLP == null)
		{
			return;
		} else
		{
			levels.UnlockNextLevelPlay (stateLP);
		}
	}

	#endregion


	private static Action<bool> aof;
	/// <summary>
	/// Shows or hides one level camera. Activating a camera also makes its ProCamera2D the shared
	/// instance. A missing camera object only logs an error and leaves everything unchanged.
	/// </summary>
	public static void SetCameraInstance (GameObject go, string name, bool active)
	{
		if (go == null)
		{
			Debug.LogError ("Missing camera link in LevelManager:" + name);
			return;
		}
		go.SetActive (active);
		if (active)
		{
			// Only the activated camera registers, so the instance follows whichever camera
			// OnLevelLoad turned on.
			ProCamera2D.UpdateInstance (go.GetComponent<ProCamera2D> ());
		}
	}
}
