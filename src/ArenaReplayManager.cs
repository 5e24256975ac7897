/*
 * Runs an arena replay level in which several recorded runs are played back at once as characters
 * racing each other, then ranks them in the order they stop. The flow starts on level events: a
 * pre-load event starts a network fetch of the leaderboard or ranking, and the loaded event spawns
 * one character per fetched run, aims the camera at them and shows the intro panel. A start
 * request then starts every ActionReplayer, and FixedUpdate polls them until all have stopped.
 * Stop and finish requests then freeze time and route to another panel or reload the level. The
 * fetch and the spawn step share state only through LoadManager.Instance.currentSceneData, whose
 * opponentActionsList or noOpponentList flag releases the waiting spawn step.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using System;

/// <summary>
/// Level-scoped manager that reacts only while amIActive is set, which happens when a loaded
/// scene's play mode is ArenaReplay. It keeps the spawned runs in replayHolderList, hands out
/// finishing ranks from currentRankAvailable, and weights the ProCamera2D targets so the camera
/// follows the leading runners.
/// </summary>
public class ArenaReplayManager : MultipleObjectsOnSingleton<LevelManager, ArenaReplayManager>
{
    /// <summary>
    /// True from StartReplay until StopLevel or Finish; together with replayFinishedNormally it
    /// gates the per-step polling in FixedUpdate.
    /// </summary>
    private bool playingReplay;
    /// <summary>
    /// Once set, StartReplay refuses to start again and FixedUpdate stops polling, until
    /// OnLevelLoad or DoIntro clears it.
    /// </summary>
    private bool replayFinishedNormally;
    private bool amIActive = false;
    /// <summary>
    /// Frame number stamped by the latest PreLevelLoad; each network callback compares it with its
    /// own stamp so answers from an older preload are dropped.
    /// </summary>
    private float preloadCoroutineStart = 0;
    private List<NetworkLevel> lastOpponentList = null;
    /// <summary>
    /// One-shot cache: if PreloadReplayLists receives this same SceneData object, it reuses
    /// lastOpponentList instead of fetching, and it resets this field to null in every case.
    /// </summary>
    public static SceneData lastSceneData = null;
    public float outroSpeed = 0.4f;
    /// <summary>
    /// Next rank to hand out, starting at 1 for each loaded level, so the first run to stop gets
    /// rank 1.
    /// </summary>
    private int currentRankAvailable = 1;
    /// <summary>
    /// Camera targets whose influence is currently fading out; they are left out when counting and
    /// reweighting the remaining targets.
    /// </summary>
    private List<Transform> removingTargetList = new List<Transform>();
    /// <summary>
    /// Camera influence by position among the active targets: the first gets 1.0, the second 0.1,
    /// the third 0.01, and every later one 0 through GetWeightForIndex.
    /// </summary>
    private float[] weightArray = new float[] { 1.0f, 0.1f, 0.01f };


    /// <summary>
    /// Holds one entry per spawned or reused character, in the order of the fetched opponent list;
    /// it is rebuilt by each SetUpLists call.
    /// </summary>
    List<ReplayHolder> replayHolderList
    {
        get;
        set;
    }

    /// <summary>
    /// Stops at the base check when the singleton base marks this instance for immediate
    /// destruction.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (willBeDestroyedImmedately)
        {
            return;
        }
    }

    private void OnEnable()
    {
        //Do not do anything if not playing (prevents exceptions on build starting)
        if (!Application.isPlaying)
            return;

        //Register level event listener
        LevelManager.AddLevelEventListener(LevelEventRecieved);

        //Register player event listener
        EventManager.AddPlayerEventListener(PlayerEventRecieved);
    }

    private void OnDisable()
    {
        //Do not do anything if not playing (prevents exceptions on build starting)
        if (!Application.isPlaying)
            return;

        //Remove level event listener
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);

        //Remove player event listener
        EventManager.RemovePlayerEventListener(PlayerEventRecieved);
    }

    /// <summary>
    /// Pre-load and loaded events are handled before the amIActive check because those two handlers
    /// are what decide whether this manager becomes active for the scene. For stop events a bool
    /// payload picks the mode; any other payload falls back to the default of true.
    /// </summary>
    private void LevelEventRecieved(object sender, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.PreLevelLoad) PreLevelLoad(e.obj);
        if (e.type == LevelEvent.Type.LevelLoaded) OnLevelLoad(e.obj);

        if (!amIActive)
            return;

        if (e.type == LevelEvent.Type.LevelExit)
        {
            ExitLevel();
        }
        else if (e.type == LevelEvent.Type.LevelReadyToStart)
        {
            ReadyToStart();
        }
        else if (e.type == LevelEvent.Type.StopReplayRequest)
        {
            if (e.obj is bool)
            {
                StopReplay((bool)e.obj);
            }
            else
                StopReplay();
        }
        else if (e.type == LevelEvent.Type.StopLevel)
        {
            if (e.obj is bool)
            {
                StartCoroutine(StopLevel((bool)e.obj));
            }
            else
                StartCoroutine(StopLevel());
        }
        else if (e.type == LevelEvent.Type.LevelEndCameraFinished)
        {
        }
        else if (e.type == LevelEvent.Type.StartReplayRequest)
        {
            StartReplay();
        }
    }

    private void PlayerEventRecieved(object sender, PlayerEvent e)
    {
        if (!amIActive)
            return;

    }

    /// <summary>
    /// The parameter is cast straight to SceneData[], and only the first element's play mode
    /// decides whether this manager runs the level.
    /// </summary>
    private void OnLevelLoad(object param)
    {
        SceneData[] sceneDataArray = (SceneData[])param;

        if (sceneDataArray[0].playMode != PlayMode.ArenaReplay)
        {
            amIActive = false;
            return;
        }
        amIActive = true;

        playingReplay = false;
        replayFinishedNormally = false;

        currentRankAvailable = 1;

        // The level starts in the intro state with player input off and the screen kept awake
        // while the replay plays unattended.
        LoadManager.Instance.currentSceneData.levelState = LevelState.Intro;
        InputManager.playerInputDisabled = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The two flags passed for the cameras are always opposite. For example, with IsReplay
        // true and switchCameras false, the normal camera gets false and the replay camera gets
        // true; setting switchCameras swaps both values.
        LevelManager.SetCameraInstance(LoadManager.Instance.currentSceneData.levelSettings.normalCamera, "NormalCamera", !LevelLifecycleManager.IsReplay() ^ LoadManager.Instance.currentSceneData.levelSettings.switchCameras);
        LevelManager.SetCameraInstance(LoadManager.Instance.currentSceneData.levelSettings.replayCamera, "ReplayCamera", LevelLifecycleManager.IsReplay() ^ LoadManager.Instance.currentSceneData.levelSettings.switchCameras);

        StartCoroutine(DoIntro());
    }

    /// <summary>
    /// Runs before the level loads so the network request can overlap scene loading.
    /// StopAllCoroutines cancels any earlier preload or intro still running on this manager.
    /// </summary>
    private void PreLevelLoad(object obj)
    {
        if (obj == null || !(obj is SceneData[]))
            return;

        SceneData[] sceneDataArray = (SceneData[])obj;

        if (sceneDataArray[0].playMode != PlayMode.ArenaReplay)
            return;

        StopAllCoroutines();
        preloadCoroutineStart = Time.frameCount;
        StartCoroutine(PreloadReplayLists(sceneDataArray[0]));
    }

    /// <summary>
    /// Spawning must finish before the camera targets are set, since the targets are the spawned
    /// characters' transforms, ordered fastest win time first so the quickest run gets weight 1.0.
    /// </summary>
    private IEnumerator DoIntro()
    {
        playingReplay = false;
        replayFinishedNormally = false;
        yield return StartCoroutine(SetUpLists());

        //set default camera list before intro animation
        SetCameraListInitial(new List<Transform>(replayHolderList.OrderBy(y => y.winTime).Where(z => !z.eventsFinished).Select(x=>x.character.transform)));

        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.PrepareForLevelIntro, null));

        //Show intro text
        Router.Instance.StartRoute("REPLAY_PANEL", new CountDownWidgetParams(StoryText.GetReplayList(), false, true));
    }

    /// <summary>
    /// Only starts the requests and returns; the result arrives later in a callback that fills
    /// currentSceneData.opponentActionsList or sets noOpponentList. SetUpLists polls for those two
    /// values.
    /// </summary>
    private IEnumerator PreloadReplayLists(SceneData sceneData)
    {
        // Captures the stamp written by PreLevelLoad just before this coroutine started, so the
        // callbacks can tell whether a newer preload has replaced this one.
        float thisCoroutine = Time.frameCount;

        print("preloading Replaylists");

        if (lastSceneData != null)
        {
            // The comparison is by reference, so only the exact SceneData instance cached earlier
            // skips the network round trip.
            if (lastSceneData == sceneData)
            {
                LoadManager.Instance.currentSceneData.opponentActionsList = lastOpponentList;
                lastSceneData = null;
                yield break;
            }
            else
                lastSceneData = null;
        }

        UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.WaitingForNetwork));

        // If the scene already carries an opponent list, nothing is fetched and SetUpLists can
        // proceed at once.
        if(sceneData.opponentActionsList == null)
        {
            if (sceneData.playMode == PlayMode.ArenaReplay)
            {
                // With no specific arena the leaderboard of the player's current arena is fetched;
                // otherwise the ranking of sceneData.arena is fetched.
                if (sceneData.arena == null)
                {
                    ZenririoNetworkManager.Instance.apiArenaLeaderboard.GetLeaderboard((response, success) =>
                    {
                        List<NetworkLevel> opponentActionsList = new List<NetworkLevel>();
                        Debug.Log("apiArenaLeaderboard.GetLeaderboard sceneData.arena==null started");

                        List<StateArenaPlay> chosenStateArenaPlayList;
                        // Scope picks which list of the response is replayed; any scope other than
                        // Country or Friends falls back to the global list.
                        switch (sceneData.replayScope)
                        {
                            case RankScope.Global:
                                chosenStateArenaPlayList = response.global;
                                break;
                            case RankScope.Country:
                                chosenStateArenaPlayList = response.country;
                                break;
                            case RankScope.Friends:
                                chosenStateArenaPlayList = response.friends;
                                break;
                            default:
                                chosenStateArenaPlayList = response.global;
                                break;
                        }

                        // A failed request or a list that is already set ends in noOpponentList,
                        // while a stale preload is ignored. That flag lets SetUpLists stop waiting.
                        if (success && sceneData.opponentActionsList == null && preloadCoroutineStart == thisCoroutine)
                        {
                            Debug.Log("Got apiArenaLeaderboard.GetLeaderboard sceneData.arena==null");

                            foreach (StateArenaPlay targetArenaPlay in chosenStateArenaPlayList)
                            {
                                NetworkLevel level = new NetworkLevel();
                                level.User = new NetworkUser();
                                level.actions = targetArenaPlay.replay;
                                level.winTime = targetArenaPlay.time;
                                level.User.name = targetArenaPlay.user.name;
                                // The skin is resolved in two steps: the metadata skin value gives
                                // a skin name through the skin list, and that name gives the
                                // skinId.
                                level.User.skinId = GlobalSettings.Instance.GetSkinListNumberFromSpineId(AppStateManager.Instance.GetSkinList().GetSkinName(targetArenaPlay.user.metadata.skin));
                                level.User.skinName = AppStateManager.Instance.GetSkinList().GetSkinName(targetArenaPlay.user.metadata.skin);
                                level.User.id = targetArenaPlay.user.id;
                                opponentActionsList.Add(level);
                            }

                            StateUser player = AppStateManager.Instance.GetUser();
                            StateArenaPlay myArenaPlay = AppStateManager.Instance.GetCurrentArena().arena.bestArenaPlay;
                            // The player's own best run is appended only when it exists, has a
                            // finite time, and the player is not already in the chosen list, so
                            // the player's run is added at most once here.
                            if (myArenaPlay != null && !float.IsInfinity(myArenaPlay.time) && chosenStateArenaPlayList.FirstOrDefault(rp => rp.user.id == player.id) == null)
                            {
                                NetworkLevel level = new NetworkLevel();
                                level.User = new NetworkUser();
                                level.actions = myArenaPlay.replay;
                                level.winTime = myArenaPlay.time;
                                level.User.name = player.name;
                                level.User.skinId = GlobalSettings.Instance.GetSkinListNumberFromSpineId(AppStateManager.Instance.GetSkinList().selectedSkin.skin.name);
                                level.User.skinName = AppStateManager.Instance.GetSkinList().selectedSkin.skin.name;
                                level.User.id = player.id;
                                opponentActionsList.Add(level);
                            }

                            LoadManager.Instance.currentSceneData.opponentActionsList = opponentActionsList;
                        }
                        else if (preloadCoroutineStart == thisCoroutine)
                        {
                            LoadManager.Instance.currentSceneData.noOpponentList = true;
                        }
                    }, AppStateManager.Instance.GetCurrentArena().arena, true, sceneData.replayScope);
                }
                else
                {
                    // Same building logic as the leaderboard branch, but the ranking belongs to
                    // sceneData.arena, and the player's best run is taken from that arena rather
                    // than from the current one.
                    ZenririoNetworkManager.Instance.apiArenaLeaderboard.GetRanking((response, success) =>
                    {
                        List<NetworkLevel> opponentActionsList = new List<NetworkLevel>();
                        Debug.Log("apiArenaLeaderboard.GetRanking sceneData.arena!=null started");

                        List<StateArenaPlay> chosenStateArenaPlayList;
                        switch (sceneData.replayScope)
                        {
                            case RankScope.Global:
                                chosenStateArenaPlayList = response.global;
                                break;
                            case RankScope.Country:
                                chosenStateArenaPlayList = response.country;
                                break;
                            case RankScope.Friends:
                                chosenStateArenaPlayList = response.friends;
                                break;
                            default:
                                chosenStateArenaPlayList = response.global;
                                break;
                        }

                        // A failure, a list that is already filled, or a stale stamp skips
                        // building; only a failure or filled list from the current preload falls
                        // through to noOpponentList.
                        if (success && sceneData.opponentActionsList == null && preloadCoroutineStart == thisCoroutine)
                        {
                            Debug.Log("Got apiArenaLeaderboard.GetRanking sceneData.arena!=null");

                            foreach (StateArenaPlay targetArenaPlay in chosenStateArenaPlayList)
                            {
                                NetworkLevel level = new NetworkLevel();
                                level.User = new NetworkUser();
                                level.actions = targetArenaPlay.replay;
                                level.winTime = targetArenaPlay.time;
                                level.User.name = targetArenaPlay.user.name;
                                level.User.skinId = GlobalSettings.Instance.GetSkinListNumberFromSpineId(AppStateManager.Instance.GetSkinList().GetSkinName(targetArenaPlay.user.metadata.skin));
                                level.User.skinName = AppStateManager.Instance.GetSkinList().GetSkinName(targetArenaPlay.user.metadata.skin);
                                level.User.id = targetArenaPlay.user.id;
                                opponentActionsList.Add(level);
                            }

                            StateUser player = AppStateManager.Instance.GetUser();
                            StateArenaPlay myArenaPlay = sceneData.arena.bestArenaPlay;
                            if (myArenaPlay != null && !float.IsInfinity(myArenaPlay.time) && chosenStateArenaPlayList.FirstOrDefault(rp => rp.user.id == player.id) == null)
                            {
                                NetworkLevel level = new NetworkLevel();
                                level.User = new NetworkUser();
                                level.actions = myArenaPlay.replay;
                                level.winTime = myArenaPlay.time;
                                level.User.name = player.name;
                                level.User.skinId = GlobalSettings.Instance.GetSkinListNumberFromSpineId(AppStateManager.Instance.GetSkinList().selectedSkin.skin.name);
                                level.User.skinName = AppStateManager.Instance.GetSkinList().selectedSkin.skin.name;
                                level.User.id = player.id;
                                opponentActionsList.Add(level);
                            }

                            LoadManager.Instance.currentSceneData.opponentActionsList = opponentActionsList;
                        }
                        else if (preloadCoroutineStart == thisCoroutine)
                        {
                            LoadManager.Instance.currentSceneData.noOpponentList = true;
                        }
                    }, sceneData.arena, true, sceneData.replayScope);
                }
            }
            else
            {
                // Non-replay play modes never get opponents, so the flag alone releases
                // SetUpLists.
                LoadManager.Instance.currentSceneData.noOpponentList = true;
            }
        }

        yield break;
    }

    /// <summary>
    /// Spawns one character per fetched run, feeds each its decoded actions, and picks which one
    /// takes forced control. It waits first for the opponent prefab instance and then for the
    /// preload result, so it works whichever of the two arrives last.
    /// </summary>
    private IEnumerator SetUpLists()
    {
        SceneData sceneData = LoadManager.Instance.currentSceneData;
        removingTargetList.Clear();
        //Create intro list of characters
        replayHolderList = new List<ReplayHolder>();

        bool alreadyHaveOnePlayer = false;
        bool needTodisablePlayer = true;

        print("cekam opponent scenu");
        yield return new WaitUntil(() => Opponent.GetInstance() != null);
        print("!!!DOSO opponent gameobject");

        print("cekam opponent actino list");
        yield return new WaitUntil(() => sceneData.opponentActionsList != null || sceneData.noOpponentList);
        print("!!!DOSO opponentctionList");

        // Each character gets a lower Spine sorting layer than the one before, so the first run is
        // drawn on top: -10, then -11, then -12.
        int layerOrder = -10;

        //If opponents are available, spawn them and add to array list
        if (sceneData.opponentActionsList != null)
        {
            //Create Opponents
            foreach (NetworkLevel level in sceneData.opponentActionsList)
            {
                //Local var that holds opponent gameobject
                GameObject opponentGameObject = null;

                //If local player is in this array instead of spawning he will be unpaused
                if (!alreadyHaveOnePlayer && level.User.id == AppStateManager.Instance.GetUser().id)
                {
                    //if havent updated the local player
                    //if current user is equal we spawn local player
                    opponentGameObject = GameObject.FindGameObjectWithTag(TAGS.PLAYER);
                    alreadyHaveOnePlayer = true;
                }
                else
                {
                    //Spawn opponent
                    opponentGameObject = GameObject.Instantiate(Opponent.GetInstance(), LoadManager.Instance.currentSceneData.GetStartPosition().transform.position, Quaternion.identity);
                    opponentGameObject.SetActive(true);//spawn disabled, activate here
                    opponentGameObject.name = "+" + level.User.name;
                }

                // The constructor without an event list is used, so eventList stays null; the
                // actions go to the ActionReplayer through SetCombinedEvents instead.
                ReplayHolder rh = new ReplayHolder(
                    level.User.name,
                    opponentGameObject.GetComponent<Character>(),
                    level.winTime,
                    LoadManager.Instance.currentSceneData.levelSettings.GetWinCondition()
                    );

                rh.character.SetName(level.User.name);
                rh.character.SetSkin(level.User.skinName);
                rh.character.SetSpineLayer(layerOrder--);

                rh.replayer = opponentGameObject.GetComponent<ActionReplayer>();
                rh.replayer.SetCombinedEvents(ActionUtil.DecodeFromNetwork(level.actions));
                print("Opponent combined - " + rh.name);

                // Sets the starting facing from the replay's first recorded facing so the
                // character does not turn on its first frame.
                if (rh.replayer.GetFirstFacing())
                {
                    rh.character.FaceRight(true);
                }
                else
                {
                    rh.character.FaceLeft(true);
                }

                replayHolderList.Add(rh);
            }

            // All holders are new here and eventsFinished defaults to false, so this picks the run
            // with the smallest win time overall. OrderBy is stable, so on a tie the earlier entry
            // in the list wins.
            var nonFinishedPlayers = replayHolderList.FindAll(r => !r.eventsFinished);
            if (nonFinishedPlayers != null && nonFinishedPlayers.Count > 0)
            {
                //choose - ReplayHolder holder in order to read his action by forceControl
                var playerWithMinimumWinTime = nonFinishedPlayers.OrderBy(r => r.winTime).First();
                if (playerWithMinimumWinTime != null)
                    playerWithMinimumWinTime.forceControl = true;
            }


            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.OpponentsAddedToLevel, null));
        }
        else
        {
            var nonFinishedPlayers = replayHolderList.FindAll(r => !r.eventsFinished);
            if (nonFinishedPlayers != null && nonFinishedPlayers.Count > 0)
            {
                //choose - ReplayHolder holder in order to read his action by forceControl
                var playerWithMinimumWinTime = nonFinishedPlayers.OrderBy(r => r.winTime).First();
                if (playerWithMinimumWinTime != null)
                    playerWithMinimumWinTime.forceControl = true;
            }
        }

        //if no player at all disable player
        if (needTodisablePlayer && !alreadyHaveOnePlayer)
        {
            //Disable player
            Player.GetPlayer().gameObject.SetActive(false);
        }

        // When the local player is not among the runs, the first entry in list order is
        // highlighted with a trail and its selection indicator.
        if (!alreadyHaveOnePlayer && replayHolderList != null && replayHolderList.Count >= 1)
        {
            (replayHolderList[0].character as Opponent).SetTrail();
            replayHolderList[0].character.GetSelectedIndicator().SetActive(true);
        }
    }

    /// <summary>
    /// Each replayer is told whether it holds forced control, which SetUpLists grants to at most
    /// one holder.
    /// </summary>
    protected void StartReplayers()
    {
        foreach (ReplayHolder rh in replayHolderList)
        {
            rh.replayer.StartReplaying(rh.forceControl);
        }
    }

    protected void StopReplayers()
    {
        //go through members and stop replayers

        foreach (ReplayHolder rh in replayHolderList)
        {
            rh.replayer.StopReplaying();
        }
    }

    /// <summary>
    /// Polling happens in fixed steps, between StartReplay and the first time every replayer has
    /// stopped or the level is stopped.
    /// </summary>
    void FixedUpdate()
    {
        if (!amIActive)
            return;
        //Dont do anything if we havent started or we havent finished
        if (!playingReplay || replayFinishedNormally)
            return;

        ParseEvents();
    }

    /// <summary>
    /// Ranks are given in the order replayers stop. Several that stop within the same step are
    /// ranked in list order, for example ranks 2 and 3 to the second and fourth entries. With an
    /// empty list, done stays true and the replay ends on the first step.
    /// </summary>
    protected void ParseEvents()
    {
        bool done = true;
        foreach (ReplayHolder rh in replayHolderList)
        {
            if (rh.eventsFinished)
                continue;
            //If the replayer has stopped, mark it finished and rank it
            if (!rh.replayer.isReplaying)
            {
                rh.eventsFinished = true;
                rh.rank = GiveAvailableRank();
                RemoveTargetFromCamera(rh.character);
            }
            else
                done = false;
        }
        if (done)
        {
            // Setting this flag prevents a second ReplayReadyToFinish, because FixedUpdate stops
            // calling ParseEvents.
            replayFinishedNormally = true;
            UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.FadeOutPlayPanels));
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ReplayReadyToFinish, null));
        }
    }

    /// <summary>
    /// Also cancels any running camera fade, so those transforms stay in removingTargetList until
    /// the next SetUpLists clears it.
    /// </summary>
    private void ExitLevel()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// The flags are set before StopReplayers so FixedUpdate does no more polling. Waiting one
    /// frame lets the current frame finish before the state becomes Stopped and LevelStopped is
    /// sent.
    /// </summary>
    private IEnumerator StopLevel(bool setTimescaleTo0 = true)
    {
        replayFinishedNormally = true;
        playingReplay = false;
        StopReplayers();
        //Wait one more frame before stopping the manager from updating
        yield return new WaitForEndOfFrame();
        LoadManager.Instance.currentSceneData.levelState = LevelState.Stopped;

        if (setTimescaleTo0)
            TimeManager.Instance.SetMyTimeScale(this.gameObject, 0, TimeRequest.NORMAL);

        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelStopped, null));
    }

    /// <summary>
    /// The StartReplayRequest sent here comes back through LevelEventRecieved and calls StartReplay
    /// while this manager is active.
    /// </summary>
    private void ReadyToStart()
    {
        LoadManager.Instance.currentSceneData.levelState = LevelState.ReadyToStart;

        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StartReplayRequest, null));
    }

    /// <summary>
    /// Fades a finished character out of the camera and reweights the rest. A result of -1 means
    /// the character is not a camera target.
    /// </summary>
    private void RemoveTargetFromCamera(Character character)
    {
        ProCamera2D cam = ProCamera2D.Instance;
        float currentWeight = -1f;
        foreach (CameraTarget ct in cam.CameraTargets)
        {
            if (ct.TargetTransform == character.transform)
            {
                currentWeight = ct.TargetInfluenceH;
                break;
            }
        }

        //no weight or in process of removing already, or only 1 target remaining
        if (currentWeight == -1f || removingTargetList.Contains(character.transform))
            return;
        // Always keeps at least one target that is not fading. For example, with 3 targets and 1
        // already fading the count is 2 and the removal goes ahead; with 2 targets and 1 fading
        // the count is 1 and it returns.
        if (cam.CameraTargets.Count - removingTargetList.Count <= 1)
            return;

        // The transform is added before the reweight loop, so the loop skips it together with the
        // other fading targets.
        removingTargetList.Add(character.transform);
        StartCoroutine(SetInfluenceTo0AndRemove(cam, character.transform, LoadManager.Instance.currentSceneData.levelSettings.cameraWeightTransitionDuration1, currentWeight));

        float weight = 1;
        int index = 0;
        // Loops over a copy of the target list. The remaining targets are weighted by their
        // position in that list and not by race position: 1.0, then 0.1, then 0.01, then 0.
        foreach (CameraTarget ct in new List<CameraTarget>(cam.CameraTargets))
        {
            if (ct.TargetTransform == character.transform || removingTargetList.Contains(ct.TargetTransform))
                continue;
            weight = GetWeightForIndex(index);
            index++;
            cam.AdjustCameraTargetInfluence(ct, weight, weight);
        }
    }

    /// <summary>
    /// Any index past the weight table, or 3 and above with the current table, gives 0 influence
    /// instead of an out-of-range error.
    /// </summary>
    private float GetWeightForIndex(int index)
    {
        if (index >= weightArray.Length)
            return 0f;
        return weightArray[index];
    }

    /// <summary>
    /// Lowers the influence linearly from currentWeight toward 0 using Time.time. For example,
    /// weight 1 and duration 0.5 give 0.5 after 0.25 seconds. The target is then removed and leaves
    /// the fading list; a duration of 0 or less removes it at once.
    /// </summary>
    private IEnumerator SetInfluenceTo0AndRemove(ProCamera2D cam, Transform targetTransform, float duration, float currentWeight)
    {
        float startTime = Time.time;
        while (Time.time - startTime < duration)
        {
            float perc = (Time.time - startTime) / duration;
            float effectiveWeight = (1f - perc) * currentWeight;

            if (cam != null)
            {
                cam.AdjustCameraTargetInfluence(targetTransform, effectiveWeight, effectiveWeight);
            }

            yield return null;
        }
        removingTargetList.Remove(targetTransform);
        if (cam != null)
        {
            cam.RemoveCameraTarget(targetTransform);
        }
    }

    /// <summary>
    /// Replaces all camera targets with the given transforms, weighted by list order through
    /// GetWeightForIndex, then resets the zoom-to-fit extension if the camera has one.
    /// </summary>
    private void SetCameraListInitial(List<Transform> transformList)
    {
        ProCamera2D cam = ProCamera2D.Instance;

        cam.RemoveAllCameraTargets();

        float weight = 1;
        int index = 0;
        foreach (var item in transformList)
        {
            weight = GetWeightForIndex(index);
            index++;
            cam.AddCameraTarget(item, weight, weight);
        }

        ProCamera2DZoomToFitTargets zoomer = cam.GetComponent<ProCamera2DZoomToFitTargets>();
        if (zoomer != null)
        {
            zoomer.OnReset();
            zoomer.enabled = true;
        }
    }

    /// <summary>
    /// Returns the current rank and moves the counter on, giving 1, 2, 3 over successive calls
    /// within one level.
    /// </summary>
    private int GiveAvailableRank()
    {
        int ret = currentRankAvailable;
        currentRankAvailable++;
        return ret;
    }

    /// <summary>
    /// Stops the level timer and slows time to outroSpeed before Finish, which then sets the time
    /// scale to 0 with the same PAUSED request.
    /// </summary>
    private void StopReplay(bool startArenaMain = true)
    {
        LoadManager.Instance.currentSceneData.levelTimer.Stop();
        TimeManager.Instance.SetMyTimeScale(this.gameObject, outroSpeed, TimeRequest.PAUSED);
        Finish(startArenaMain);
    }

    /// <summary>
    /// The bool chooses between leaving to a menu and replaying the same level in ArenaReplay mode.
    /// The StopLevel event sent here returns to LevelEventRecieved and starts the StopLevel
    /// coroutine with its default of setting the time scale to 0.
    /// </summary>
    private void Finish(bool startArenaMain = true)
    {
        playingReplay = false;
        replayFinishedNormally = true;

        StopReplayers();

        //Turn on transition
        UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.FadeOutPlayPanels));

        //Fade time
        TimeManager.Instance.SetMyTimeScale(this.gameObject, 0, TimeRequest.PAUSED);

        LoadManager.Instance.currentSceneData.levelState = LevelState.Outro;

        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ReplayFinished, null));
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StopLevel, null));

        // Without an arena the replay came from the leaderboard, so it leaves to ARENA_MAIN. With
        // an arena it returns to the profile's arena history tab, or reloads with that arena
        // passed along.
        if (LoadManager.Instance.currentSceneData.arena == null)
        {
            if (startArenaMain)
            {
                Router.Instance.StartRoute("ARENA_MAIN", null, null);
            }
            else
            {
                // The reload reads its replay scope from the static lastSceneData.
                LoadManager.Instance.LoadSpecificLevel(LoadManager.Instance.currentSceneData.levelData.worldNumber, LoadManager.Instance.currentSceneData.levelData.worldIndex, PlayMode.ArenaReplay, true, true, LevelPlayMode.Undefined, lastSceneData.replayScope);
            }  
        }
        else
        {
            if (startArenaMain)
            {
                //load previous panel and not new
                Router.Instance.StartRoute("PROFILE_PANEL", new ProfilePanelParams() { tab = ProfilePanelTabType.Arena, arenaTab = ProfilePanelArenaTabType.History });
            }
            else
            {
                LoadManager.Instance.LoadSpecificLevel(LoadManager.Instance.currentSceneData.levelData.worldNumber, LoadManager.Instance.currentSceneData.levelData.worldIndex, PlayMode.ArenaReplay, true, true, LevelPlayMode.Undefined, lastSceneData.replayScope, LoadManager.Instance.currentSceneData.arena);
            }
        }

        print("ARENA REPLAY FINISHED");
    }

    /// <summary>
    /// Ignored after a finished replay, while already playing, or while the preload has neither
    /// produced a list nor set noOpponentList. This lets a start request that arrives too early be
    /// dropped without side effects.
    /// </summary>
    private void StartReplay()
    {
        if (replayFinishedNormally)
        {
            return;
        }

        if (playingReplay || (LoadManager.Instance.currentSceneData.opponentActionsList == null && !LoadManager.Instance.currentSceneData.noOpponentList))
            return;

        print("Starting replay");

        playingReplay = true;

        LoadManager.Instance.currentSceneData.levelTimer.Start();

        LoadManager.Instance.currentSceneData.levelState = LevelState.Playing;
        StartReplayers();

        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ReplayStart, null));
    }
}

/// <summary>
/// Links one replayed run to its character, its ActionReplayer and its recorded win time, and
/// stores the rank and finished flag that ParseEvents fills in during playback.
/// </summary>
public class ReplayHolder
{
    public string name;
    public Character character;

    /// <summary>
    /// A win time of positive infinity marks a run without a time; such entries sort last when
    /// ordered by win time.
    /// </summary>
    public float winTime = float.PositiveInfinity;

    //List of events to be played back
    public List<PlayerEvent> eventList;

    public ActionReplayer replayer;
    //---------Variables only used for race--------------
    public WinCondition winCondition;
    public bool eventsFinished;
    //---------------------------------------------------
    public int index;
    /// <summary>
    /// Stays at -1 until ParseEvents assigns a rank when the replayer stops.
    /// </summary>
    public int rank = -1;

    /// <summary>
    /// Passed to StartReplaying; SetUpLists sets it on the holder with the lowest win time.
    /// </summary>
    public bool forceControl;

    public Vector3 startPos;

    /// <summary>
    /// Stores a ready-made event list; ArenaReplayManager uses the other constructor and leaves
    /// eventList null.
    /// </summary>
    public ReplayHolder(string inName, Character inCharacter, List<PlayerEvent> inList, float inWinTime, WinCondition inWinCondition = WinCondition.CarrotPickup)
    {
        name = inName;
        character = inCharacter;
        eventList = inList;
        winTime = inWinTime;
        winCondition = inWinCondition;
    }

    /// <summary>
    /// Leaves eventList null; the events are supplied to the ActionReplayer instead.
    /// </summary>
    public ReplayHolder(string inName, Character inCharacter, float inWinTime, WinCondition inWinCondition = WinCondition.CarrotPickup)
    {
        name = inName;
        character = inCharacter;
        winTime = inWinTime;
        winCondition = inWinCondition;
    }
}
