/*
 * Plays back recorded runs in non-arena replay levels. Before the level loads, a preload coroutine
 * fetches opponent replays from the leaderboard into the shared LoadManager scene data. On level
 * load the component decides whether it is active and runs an intro that builds one ReplayHolder
 * per run and sets up the camera targets. A later start request launches every ActionReplayer;
 * FixedUpdate then polls them, hands out finishing ranks and fades finished characters off the
 * camera. Stop requests freeze time, swap the cameras back and route to level info or to a fresh
 * replay, with playingReplay and replayFinishedNormally gating each phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;

		
// This is a multiple objects on singleton.
public class ReplayManager : MultipleObjectsOnSingleton<LevelManager, ReplayManager>
{
    
    
    /// <summary>
    /// True from StartReplay until a stop or finish; FixedUpdate does nothing while it is false,
    /// and StartReplay will not start twice while it is true.
    /// </summary>
    private bool playingReplay;
    /// <summary>
    /// Set when every replayer has ended or on stop/finish, which halts ParseEvents and makes
    /// StartReplay return early; OnLevelLoad and DoIntro clear it for the next run.
    /// </summary>
    private bool replayFinishedNormally;
    /// <summary>
    /// Set in OnLevelLoad, true only for non-arena replay play modes; while false, every level
    /// event except pre-load and load is ignored.
    /// </summary>
    private bool amIActive;
    /// <summary>
    /// Frame number of the latest PreloadReplayLists start; leaderboard callbacks compare it with
    /// their own start frame so only the newest request writes results.
    /// </summary>
    private float preloadCoroutineStart;
    /// <summary>
    /// Opponent list handed to the current scene data when preloading sees the same SceneData as
    /// lastSceneData, instead of querying the leaderboard again.
    /// </summary>
    private List<NetworkLevel> lastOpponentList;

    /// <summary>
    /// Time scale set by StopReplay just before Finish sets the scale to 0.
    /// </summary>
    public float outroSpeed = 0.4f;
    
    /// <summary>
    /// Compared by reference with the SceneData being preloaded; it is cleared on either outcome,
    /// so it applies to at most one preload.
    /// </summary>
    public static SceneData lastSceneData = null;
    
    /// <summary>
    /// Returns a reference to the list of replays (only created during a level)
    /// </summary>
    List<ReplayHolder> replayHolderList
    {
        get;
        set;
    }
    /// <summary>
    /// Camera targets whose influence is currently fading to zero; they are skipped when weights
    /// are redistributed and counted so that one target always stays on the camera.
    /// </summary>
    private List<Transform> removingTargetList = new List<Transform>();

    /// <summary>
    /// Next finishing rank to hand out, reset to 1 on every level load, so the first replay to end
    /// gets rank 1.
    /// </summary>
    private int currentRankAvailable = 1;
    /// <summary>
    /// Camera influence by order among the remaining targets: first 1, second 0.1, third 0.01, and
    /// any later one 0 through GetWeightForIndex.
    /// </summary>
    private float[] weightArray = new float[3]{1f,0.1f,0.01f};

    protected override void Awake()
    {
        base.Awake();
        if (willBeDestroyedImmedately)
        {
            return;
        }
    }
    
    void OnEnable()
    {
        // Listeners are only attached while the game is running; OnDisable removes the same pair
        // under the same check.
        if (!Application.isPlaying) {
            return;
        }
        
        LevelManager.AddLevelEventListener(LevelEventRecieved);
        EventManager.AddPlayerEventListener(PlayerEventRecieved);
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
        EventManager.RemovePlayerEventListener(PlayerEventRecieved);
    }
    
    // Handle all the Level Events we care about regardless of our status (active or not)
    private void LevelEventRecieved(object sender, LevelEvent e)
    {
        // Pre-load and load are handled before the active check because OnLevelLoad is what sets
        // amIActive.
        if (e.type == LevelEvent.Type.PreLevelLoad)
        {
            PreLevelLoad(e.obj);
        }
        
        if (e.type == LevelEvent.Type.LevelLoaded)
        {
            OnLevelLoad(e.obj);
        }

        if (!amIActive) {
            return;
        }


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
            // A bool payload picks the outcome of Finish: true opens the level info panel, false
            // restarts the replay; any other payload uses true.
            if (e.obj is bool)
            {
                StopReplay((bool)e.obj);
            }
            else
            {
                StopReplay();
            }
        }
        else if (e.type == LevelEvent.Type.StopLevel)
        {
            StartCoroutine(StopLevel());
        }
        else if (e.type == LevelEvent.Type.StartReplayRequest)
        {
            SingletonBase<LevelManager>.Instance.SendLevelAnalytic(LevelAnalyticType.Replay);
            
            StartReplay ();
            
        }
    }
    
    // Handle all the Player Events we care about
    private void PlayerEventRecieved(object sender, PlayerEvent e)
    {
        if (!amIActive)
        {
            return;
        }
        
    }
    
    //Actions to do when level stop
    IEnumerator StopLevel()
    {

        // The flags are set before the replayers stop so FixedUpdate stops parsing; waiting to the
        // end of the frame lets the current frame finish before the state becomes Stopped and time
        // is frozen outside the main menu.
        replayFinishedNormally = true;
        playingReplay = false;
        
        StopReplayers();
        yield return new WaitForEndOfFrame();

        SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Stopped;
        if (!LevelLifecycleManager.IsThisMainMenu())
        {
            SingletonBase<TimeManager>.Instance.SetMyTimeScale(this.gameObject, 0f, TimeRequest.NORMAL);
        }
        
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelStopped));
    }
    
    //Actions to do before the level loads
    private void PreLevelLoad(object obj)
    {
        // Only a SceneData[] payload is used, and only its first element decides the play mode.
        if (obj == null || !(obj is SceneData[]))
        {
            return;
        }
        
        SceneData[] sceneParams = (SceneData[])obj;
        
        if (!LevelLifecycleManager.IsNonArenaReplay(sceneParams[0].playMode))
        { // Play mode is actually QuickPlay/Campaign instead
            return;
        }
        
        // Stopping all coroutines cancels an earlier preload still in progress; the frame number
        // recorded next marks this request as the current one for the leaderboard callbacks.
        StopAllCoroutines();
        preloadCoroutineStart = Time.frameCount;
        StartCoroutine(PreloadReplayLists(sceneParams[0]));
    }

    // we hit ready to start
    private void ReadyToStart()
    {
        SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.ReadyToStart;
            
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StartReplayRequest));
    }
    
    // When the level loads, determine if I'm active.
    private void OnLevelLoad(object param)
    {
        // The rank counter is reset even when this component turns out to be inactive.
        currentRankAvailable = 1;
        
        SceneData[] sceneParams = (SceneData[])param;

        if (!LevelLifecycleManager.IsNonArenaReplay(sceneParams[0].playMode ))
        {
            amIActive = false;
            return;
        }
        
        amIActive = true;
        playingReplay = false;
        
        replayFinishedNormally = false;
        
        SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Intro;

        // Player input is turned off and the screen is kept awake for the replay level.
        InputManager.playerInputDisabled = true;
        
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        // Camera activation uses XOR: with IsReplay true and switchCameras false, the normal
        // camera gets false and the replay camera gets true; switchCameras true swaps both. Finish
        // applies the opposite pairing.
        LevelManager.SetCameraInstance(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.normalCamera,
        "NormalCamera",
        !LevelLifecycleManager.IsReplay()  ^ (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.switchCameras));
        
        LevelManager.SetCameraInstance(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.replayCamera,
        "ReplayCamera",
        LevelLifecycleManager.IsReplay() ^ (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.switchCameras));
        
        
        StartCoroutine(DoIntro());
    }
    
    // Exit the level
    void ExitLevel()
    {
        MusicManager.ResetVolumeAndPitch(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicFadeDuration, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);
        
        StopAllCoroutines();

    }

    //Trying to preload replays while other smaller stuff loads
    IEnumerator PreloadReplayLists(SceneData sceneData) {
        // Frame number captured by the callbacks below and compared with preloadCoroutineStart
        // when the response arrives.
        float thisCoroutine = Time.frameCount;
        
        print("preloading Replaylists");

        
        // On a match the stored list is reused with no waiting UI and no network call.
        if (lastSceneData != null) {
            if (lastSceneData == sceneData) {
                SingletonBase<LoadManager>.Instance.currentSceneData.opponentActionsList = lastOpponentList;
                lastSceneData = null;
                yield break;
            } else {
                lastSceneData = null;
            }

        }

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.WaitingForNetwork));
        
        // Scene data that already carries an opponent list needs no fetch.
        if (sceneData.opponentActionsList == null) {
            if (sceneData.playMode == PlayMode.BestWithoutPlayer) {
                // Every ranked entry in the chosen scope becomes an opponent, including the local
                // user's own, which SetUpLists maps onto the existing player object when there is
                // no player recording.
                SingletonBase<ZenririoNetworkManager>.Instance.apiLevelLeaderboard.GetLeaderboard((StateLevelPlayRankLists response, bool success) => {
                    List<NetworkLevel> tmpSendOpponentList = new List<NetworkLevel>();
                    Debug.Log("apiLevelLeaderboard.GetLeaderboard without player started");
                    List < StateLevelPlayRank > ranks;
                    // An unrecognised scope falls back to the global ranking.
                    switch(sceneData.replayScope) {
                        case RankScope.Global : 
                            ranks = response.global;
                            break;
                        case RankScope.Country : 
                            ranks = response.country;
                            break;
                        case RankScope.Friends : 
                            ranks = response.friends;
                            break;
                        default : 
                            ranks = response.global;
                            break;
                    }
                    // A failed or duplicate response sets noOpponentList, so SetUpLists and
                    // StartReplay stop waiting instead of hanging; a stale one is ignored.
                    if (success && sceneData.opponentActionsList == null
                        && preloadCoroutineStart == thisCoroutine) {
                        Debug.Log("Got apiLevelLeaderboard.GetLeaderboard without player");
                        foreach (StateLevelPlayRank stateLevelPlayRank in ranks) {
                            NetworkLevel networkLevel = new NetworkLevel();
                            networkLevel.User = new NetworkUser();
                            networkLevel.actions = stateLevelPlayRank.replay;
                            networkLevel.winTime = stateLevelPlayRank.time;
                            networkLevel.User.name = stateLevelPlayRank.user.name;
                            // The skin name is looked up from the entry's metadata skin, then
                            // converted to a skin list number.
                            networkLevel.User.skinId = SingletonBase<GlobalSettings>.Instance.GetSkinListNumberFromSpineId(SingletonBase<AppStateManager>.Instance.GetSkinList().GetSkinName(stateLevelPlayRank.user.metadata.skin));
                            networkLevel.User.skinName = SingletonBase<AppStateManager>.Instance.GetSkinList().GetSkinName(stateLevelPlayRank.user.metadata.skin);
                            networkLevel.User.id = stateLevelPlayRank.user.id;
                            tmpSendOpponentList.Add(networkLevel);
                        }
                        SingletonBase<LoadManager>.Instance.currentSceneData.opponentActionsList = tmpSendOpponentList;
                    }
                    else if (preloadCoroutineStart == thisCoroutine)
                    {
                        SingletonBase<LoadManager>.Instance.currentSceneData.noOpponentList = true;
                    }
                }, sceneData.levelPlay.level, true, sceneData.replayScope);
            } else if (sceneData.playMode == PlayMode.BestWithPlayer) {
                SingletonBase<ZenririoNetworkManager>.Instance.apiLevelLeaderboard.GetLeaderboard((StateLevelPlayRankLists response, bool success) => {
                    List<NetworkLevel> tmpSendOpponentList = new List<NetworkLevel>();
                    Debug.Log("apiLevelLeaderboard.GetLeaderboard with player started");
                    List < StateLevelPlayRank > ranks;
                    switch(sceneData.replayScope) {
                        case RankScope.Global : 
                            ranks = response.global;
                            break;
                        case RankScope.Country : 
                            ranks = response.country;
                            break;
                        case RankScope.Friends : 
                            ranks = response.friends;
                            break;
                        default : 
                            ranks = response.global;
                            break;
                    }
                    if (success && sceneData.opponentActionsList == null
                        && preloadCoroutineStart == thisCoroutine) {
                        Debug.Log("Got apiLevelLeaderboard.GetLeaderboard with player");
                        StateUser player = SingletonBase<AppStateManager>.Instance.GetUser();
                        foreach (StateLevelPlayRank stateLevelPlayRank in ranks) {
                            // The local user's ranked entries are left out in this mode.
                            if (stateLevelPlayRank.user.id == player.id) {
                                continue;
                            }
                            NetworkLevel networkLevel = new NetworkLevel();
                            networkLevel.User = new NetworkUser();
                            networkLevel.actions = stateLevelPlayRank.replay;
                            networkLevel.winTime = stateLevelPlayRank.time;
                            networkLevel.User.name = stateLevelPlayRank.user.name;
                            networkLevel.User.skinId = SingletonBase<GlobalSettings>.Instance.GetSkinListNumberFromSpineId(SingletonBase<AppStateManager>.Instance.GetSkinList().GetSkinName(stateLevelPlayRank.user.metadata.skin));
                            networkLevel.User.skinName = SingletonBase<AppStateManager>.Instance.GetSkinList().GetSkinName(stateLevelPlayRank.user.metadata.skin);
                            networkLevel.User.id = stateLevelPlayRank.user.id;
                            tmpSendOpponentList.Add(networkLevel);
                        }
                        StateLevelPlay play = sceneData.levelPlay;
                        // The current play is appended as the user's run only when its time is
                        // finite and the user has no entry in the chosen ranking.
                        if (play != null && !float.IsInfinity(play.time) 
                            && ranks.FirstOrDefault(rp => rp.user.id == player.id) == null) {
                            NetworkLevel networkLevel = new NetworkLevel();
                            networkLevel.User = new NetworkUser();
                            networkLevel.actions = play.replay;
                            networkLevel.winTime = play.time;
                            networkLevel.User.name = player.name;
                            networkLevel.User.skinId = SingletonBase<GlobalSettings>.Instance.GetSkinListNumberFromSpineId(SingletonBase<AppStateManager>.Instance.GetSkinList().selectedSkin.skin.name);
                            networkLevel.User.skinName = SingletonBase<AppStateManager>.Instance.GetSkinList().selectedSkin.skin.name;
                            networkLevel.User.id = player.id;
                            tmpSendOpponentList.Add(networkLevel);
                        }
                        SingletonBase<LoadManager>.Instance.currentSceneData.opponentActionsList = tmpSendOpponentList;
                    }
                    else if (preloadCoroutineStart == thisCoroutine)
                    {
                        SingletonBase<LoadManager>.Instance.currentSceneData.noOpponentList = true;
                    }
                }, sceneData.levelPlay.level, true, sceneData.replayScope);
            } else {
                // Other play modes fetch nothing; setting noOpponentList lets SetUpLists and
                // StartReplay go on without opponents.
                SingletonBase<LoadManager>.Instance.currentSceneData.noOpponentList = true;
            }
        }
    }
    

    /// <summary>
    /// Work on the list of finished replays in this level to 
    /// set up the independant replay sequence
    /// </summary>
    /// <returns>The enumerator</returns>
    IEnumerator SetUpLists()
    {
        // Reads the LoadManager scene data rather than the preload argument, since the preload
        // writes its results there.
        SceneData sceneData = SingletonBase<LoadManager>.Instance.currentSceneData;
        removingTargetList.Clear();
        replayHolderList = new List<ReplayHolder>();
        bool alreadyHaveOnePlayer = false;
        bool needTodisablePlayer = false;
        
        print("cekam opponent scenu");
        // Opponent.GetInstance is the template cloned for each opponent, so no holder can be built
        // before it exists.
        yield return new WaitUntil(()=>Opponent.GetInstance() != null);
        print("!!!DOSO opponent gameobject");

        print("cekam opponent actino list");
        // Proceeds once the preload has either filled the list or set noOpponentList.
        yield return new WaitUntil(()=> sceneData.opponentActionsList != null || sceneData.noOpponentList);
        print("!!!DOSO opponentctionList");
        
        // A player recording becomes the first holder, on the Player object; alreadyHaveOnePlayer
        // then stops any opponent entry from reusing that object.
        if (sceneData.playerActionsData != null && sceneData.playerActionsData.combinedEvents != null)
        { 
            alreadyHaveOnePlayer = true;
            ReplayHolder playerHolder = new ReplayHolder(SingletonBase<AppStateManager>.Instance.GetUser().name, Player.GetPlayer() , sceneData.playerActionsData.playerEvents, sceneData.playerActionsData.winTime, SingletonBase<LoadManager>.Instance.currentSceneData.levelData.winCondition);
            playerHolder.character.SetName(SingletonBase<AppStateManager>.Instance.GetUser().name);
            playerHolder.replayer = playerHolder.character.GetComponent<ActionReplayer>();
            print("player combined");
            if (sceneData.playerActionsData.combinedEvents != null) {
                playerHolder.replayer.SetCombinedEvents(sceneData.playerActionsData.combinedEvents);
            } else {
                playerHolder.replayer.SetCombinedEvents((new ActionCombinedEvents()).InitEmptyValues());
            }
            
            replayHolderList.Add(playerHolder);
        }
        else
        {
            needTodisablePlayer = true;
        }
        
        
        // Each opponent gets the next lower Spine layer: -10, -11, -12, and so on in list order.
        int layerOrder = -10;
        if (sceneData.opponentActionsList != null) {
            foreach (NetworkLevel nl in sceneData.opponentActionsList )
            {
        
                GameObject opp;
                // Without a player recording, the first entry with the local user's id drives the
                // object tagged Player; any later match is cloned like the others.
                if (!alreadyHaveOnePlayer && nl.User.id == SingletonBase<AppStateManager>.Instance.GetUser().id) {
                    opp = GameObject.FindGameObjectWithTag(TAGS.PLAYER);
                    alreadyHaveOnePlayer = true;
                }
                else {
                    // Clones start at the level start position and are activated explicitly, since
                    // Instantiate copies the template's active state.
                    opp = Instantiate(
                            Opponent.GetInstance(), 
                            SingletonBase<LoadManager>.Instance.currentSceneData.GetStartPosition().transform.position, Quaternion.identity);
                    opp.SetActive(true);
                    opp.name = "+" + nl.User.name;
                }
                ReplayHolder holder = new ReplayHolder(nl.User.name, opp.GetComponent<Character>(), nl.winTime, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.GetWinCondition());
                holder.character.SetName(nl.User.name);
                holder.character.SetSkin(nl.User.skinName);
                holder.character.SetSpineLayer(layerOrder--);
                holder.replayer = opp.GetComponent<ActionReplayer>();
                holder.replayer.SetCombinedEvents(ActionUtil.DecodeFromNetwork(nl.actions));
                print("Opponent combined - " + holder.name);
                
                // The first recorded facing sets the character's initial direction before
                // playback.
                if (holder.replayer.GetFirstFacing()) {
                    holder.character.FaceRight(forceChange:true);
                } else {
                    holder.character.FaceLeft(forceChange:true);
                }
        
                replayHolderList.Add(holder);
            }
            
            // The unfinished holder with the lowest winTime gets forceControl, which
            // StartReplayers passes on; with winTimes 12.4 and 10.9, the 10.9 holder is chosen.
            List<ReplayHolder> holdersUnfinished = replayHolderList.FindAll (r => r.eventsFinished == false);
            if (holdersUnfinished != null && holdersUnfinished.Count > 0) {
                ReplayHolder holder = holdersUnfinished.OrderBy(r => r.winTime).First();
                if (holder != null)
                {
                    holder.forceControl = true; 
                }
            }           
            
            // Sent only when an opponent list existed; the branch below picks forceControl the
            // same way among player holders.
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.OpponentsAddedToLevel));
        } else {
            List<ReplayHolder> holdersUnfinished = replayHolderList.FindAll (r => r.eventsFinished == false);
            if (holdersUnfinished != null && holdersUnfinished.Count > 0) {
                ReplayHolder holder = holdersUnfinished.OrderBy(r => r.winTime).First();
                if (holder != null)
                {
                    holder.forceControl = true; 
                }
            }
        }

        
        // The player object is hidden when there is no recording and no leaderboard entry was
        // mapped onto it.
        if (needTodisablePlayer && !alreadyHaveOnePlayer)
        {
            Player.GetPlayer().gameObject.SetActive(false);
        }
        
        // When the player object is unused, the first holder is the first opponent clone; it gets
        // the trail and the selected indicator.
        if (!alreadyHaveOnePlayer && replayHolderList != null && replayHolderList.Count >= 1)
        {
            ((Opponent)replayHolderList[0].character).SetTrail();
            replayHolderList[0].character.GetSelectedIndicator().SetActive(true);
        }

    }
    
    /// <summary>
    /// Start all the replayers
    /// </summary>
    protected void StartReplayers()
    {
        // Each replayer starts with its holder's forceControl flag.
        foreach (ReplayHolder holder in replayHolderList) {
            holder.replayer.StartReplaying(holder.forceControl);
        }
    }
    
    protected void StopReplayers()
    {
        foreach (ReplayHolder holder in replayHolderList) {
            holder.replayer.StopReplaying();
        }
    }

    void FixedUpdate()
    {
        // ParseEvents runs each physics step only while active, playing and not yet finished.
        if (!amIActive || !playingReplay) {
            return;
        }

        if (replayFinishedNormally) {
            return;
        }

        ParseEvents();
    }
    

    /// <summary>
    /// Used during playback to get all the events that happen
    /// during this frame and adds them to the playerevents list
    /// </summary>
    protected void ParseEvents()
    {
        // A holder counts as finished once its replayer stops; the first time this is seen it gets
        // the next rank and leaves the camera. If A stops at step 50 and B and C at step 80, A
        // gets rank 1 and B and C get 2 and 3 in list order.
        bool replayFinished = true;
        foreach (ReplayHolder holder in replayHolderList) {
            if (!holder.replayer.isReplaying)
            {
                if (!holder.eventsFinished) {
                    holder.eventsFinished = true;
                    holder.rank = GiveAvailableRank();
                    
                    RemoveTargetFromCamera(holder.character);
                }
            } else {
                replayFinished = false;
            }
        }
        // Once no replayer is running, replayFinishedNormally stops further calls and
        // ReplayReadyToFinish is sent; an empty holder list ends on the first call.
        if (replayFinished) {
            replayFinishedNormally = true;
            SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.FadeOutPlayPanels));
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ReplayReadyToFinish));
            return;
        }
    }
    
    
    private void RemoveTargetFromCamera(Character character)
    {

        ProCamera2D cam = ProCamera2D.Instance;
        // -1 marks a character that is not a camera target.
        float currentInfluence = -1f;
        foreach (CameraTarget camTarget in cam.CameraTargets) {
            if (camTarget.TargetTransform == character.transform) {
                currentInfluence = camTarget.TargetInfluenceH;
                break;
            }
        }
        if (currentInfluence == -1f || removingTargetList.Contains(character.transform)) {
            return;
        }

        // Keeps at least one target that is not fading: 3 targets with 1 fading lets this one go,
        // but 2 targets with 1 fading returns.
        if ((cam.CameraTargets.Count - removingTargetList.Count) <= 1) {
            return;
        }

        removingTargetList.Add(character.transform);
        StartCoroutine (SetInfluenceTo0AndRemove(cam, character.transform, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.cameraWeightTransitionDuration1, currentInfluence));

        float newWeight = 1f;
        int currentIndex = 0;
        // Loops over a copy of the target list; the remaining targets are reweighted in order, so
        // the first gets 1, the second 0.1 and the third 0.01.
        foreach (CameraTarget target in new List<CameraTarget>(cam.CameraTargets)) {
            if (target.TargetTransform == character.transform || removingTargetList.Contains(target.TargetTransform)) {
                continue;
            }
            newWeight = GetWeightForIndex(currentIndex);
            currentIndex++;
            cam.AdjustCameraTargetInfluence(target, newWeight, newWeight, 0f);
        }
    }

    private float GetWeightForIndex(int index) {
        if (index >= weightArray.Length) {
            return 0f;
        }
        return weightArray[index];
    }

    /// <summary>
    /// Lowers the influence linearly from currentWeight to 0 over duration: weight 1 and duration
    /// 0.5 give 0.5 after 0.25 s. Time.time stops advancing when the time scale is 0, and a
    /// duration of 0 or less removes the target at once.
    /// </summary>
    IEnumerator SetInfluenceTo0AndRemove(ProCamera2D cam, Transform targetTransform, float duration, float currentWeight) {
        float startTime = Time.time;

        while (Time.time - startTime < duration) {
            float t = (Time.time - startTime)/duration;
            float effectiveWeight = (1f - t) * currentWeight;
            if (cam != null) {
                cam.AdjustCameraTargetInfluence(targetTransform, effectiveWeight, effectiveWeight, 0f);
            }
            yield return null;
        }

        // The target leaves removingTargetList before it leaves the camera.
        removingTargetList.Remove (targetTransform);
        if (cam != null) {
            cam.RemoveCameraTarget (targetTransform, 0f);
        }
    }

    /// <summary>
    /// Creates the camera list initial set.
    /// </summary>
    /// <param name="transformList">List of objects to follow</param>
    private void SetCameraListInitial(List<Transform> transformList)
    {
        ProCamera2D proCamera=ProCamera2D.Instance;
        // Clears all targets and adds the given ones in order with weights 1, 0.1, 0.01 and then
        // 0; DoIntro passes the unfinished characters sorted by winTime, so the fastest one gets
        // 1.
        proCamera.RemoveAllCameraTargets(0);
        float newWeight = 1f;
        int currentIndex = 0;
        foreach(Transform tr in transformList){
            newWeight = GetWeightForIndex(currentIndex);
            currentIndex++;
            proCamera.AddCameraTarget(tr,newWeight,newWeight);
        }
        
        // A zoom-to-fit component, when present, is reset and enabled for the new target set.
        ProCamera2DZoomToFitTargets proZoom=proCamera.GetComponent<ProCamera2DZoomToFitTargets>();
        if (proZoom!=null) {
            proZoom.OnReset();
            proZoom.enabled=true;
        }
    }

    private int GiveAvailableRank() {
        // Post-increment: the rank returned is the value before the counter advances.
        int rank = currentRankAvailable;
        currentRankAvailable++;
        return rank;
    }
    
    /// <summary>
    /// All Intro stuff for the level
    /// </summary>
    /// <returns>The enumerator</returns>
    IEnumerator DoIntro() {
        playingReplay = false;
        replayFinishedNormally = false;
        // The intro waits for SetUpLists, so the camera and the replay panel only see finished
        // holder lists.
        yield return StartCoroutine(SetUpLists());
        
        SetCameraListInitial(new List<Transform>(from y in replayHolderList orderby y.winTime where y.eventsFinished == false select y.character.transform));
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.PrepareForLevelIntro));
        SingletonBase<Router>.Instance.StartRoute("REPLAY_PANEL", new CountDownWidgetParams(StoryText.GetReplayList(), false, true));
    }

    private void StopReplay(bool startLevelInfo = true) {
        // The timer stops and time slows to outroSpeed; Finish then sets the scale to 0.
        SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer.Stop();
        SingletonBase<TimeManager>.Instance.SetMyTimeScale(this.gameObject, outroSpeed, TimeRequest.PAUSED);
        Finish(startLevelInfo);
    }
    
    /// <summary>
    /// All Outro stuff for the replay
    /// </summary>
    void Finish(bool startLevelInfo = true) {
        // Playback flags and replayers stop before the UI fades and time freezes, so ParseEvents
        // cannot send ReplayReadyToFinish during the outro.
        playingReplay = false;
        replayFinishedNormally = true;
        StopReplayers();
        
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.FadeOutPlayPanels));

        
        SingletonBase<TimeManager>.Instance.SetMyTimeScale(this.gameObject, 0f, TimeRequest.PAUSED);
        SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Outro;
        
        MusicManager.ResetVolumeAndPitch(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicFadeDuration, SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);
        
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ReplayFinished));
        // After the fade-in, the camera pairing is the reverse of OnLevelLoad's; then either the
        // level info route opens, or the level is stopped and the replay restarts on the current
        // level.
        UITransitionCanvas.WaitForFadeInAutonomous(() => { 
            
            {
                LevelManager.SetCameraInstance(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.normalCamera,
                "NormalCamera",
                LevelLifecycleManager.IsReplay() ^ (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.switchCameras));
                
                LevelManager.SetCameraInstance(SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.replayCamera,
                "ReplayCamera",
                !LevelLifecycleManager.IsReplay() ^ (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.switchCameras));
            }

            if (startLevelInfo) {
                SingletonBase<Router>.Instance.StartRoute("LEVEL_INFO", new ParamUILevelInfo(null, FromPanel.ReplayPanel));
            } else {
                LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StopLevel));
                SingletonBase<LoadManager>.Instance.WatchReplayOnCurrentLevel(SingletonBase<LoadManager>.Instance.currentSceneData.playMode, startEmptyRoute:true, showTransitionScreen:true);
            }
        });
        
        print("REPLAY FINISHED");
        
    }

    void StartReplay () {
        
        // Start requests are ignored after a finish, during playback, or before the preload has
        // filled the list or set noOpponentList.
        if (replayFinishedNormally) {
            return;
        }
        if (playingReplay || (SingletonBase<LoadManager>.Instance.currentSceneData.opponentActionsList == null && !SingletonBase<LoadManager>.Instance.currentSceneData.noOpponentList)) { 
            return;
        }
        
        playingReplay = true;
        SingletonBase<LoadManager>.Instance.currentSceneData.levelTimer.Start();
        SingletonBase<LoadManager>.Instance.currentSceneData.levelState = LevelState.Playing;
        
        
        StartReplayers();
        
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ReplayStart));
        
    }
}
