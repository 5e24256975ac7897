/*
 * Drives scene changes and holds the SceneData for the level that is open now. Awake builds the
 * first SceneData from the scene already loaded, and Start announces it with a LevelLoaded event.
 * The public Watch, Restart, Next and LoadSpecific methods all end in the LoadLevel coroutine.
 * LoadLevel sends LevelExit, moves currentSceneData into lastSceneData, may pass through the main
 * menu scene, and loads the target from build settings or the asset bundle. It sends PreLevelLoad
 * before the load and LevelLoaded after it. The loadingScene flag lets one LoadLevel run at a
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using System.IO;
using UnityEngine.SceneManagement;
using Firebase.Messaging;

public class LoadManager : SingletonBase<LoadManager>
{
    /// <summary>
    /// Set while LoadLevel runs. A second request arriving meanwhile is dropped, not queued, and
    /// the flag is cleared at the end of LoadLevel.
    /// </summary>
    private bool loadingScene = false;

    private SceneData _currentSceneData = new SceneData();
    public SceneData currentSceneData { get { return _currentSceneData; } private set { _currentSceneData = value; } }

    /// <summary>
    /// Scene data of the level that was left, so events can carry both the old and the new state.
    /// It is null until the first LoadLevel.
    /// </summary>
    private SceneData lastSceneData;

    /// <summary>
    /// File names of the scenes in build settings, filled once in Awake. LoadLevel loads these
    /// names with SceneManager and any other name from the asset bundle.
    /// </summary>
    List<string> editorLevels = new List<string>();
    string sceneAssetBundle = Data.allLevelsBundleName;

    protected override void Awake()
    {
        base.Awake();

        // When the base class marks this instance for immediate destruction, none of the setup
        // below runs.
        if (willBeDestroyedImmedately)
            return;

        FillEditorLevels();

        // Play mode is settled in steps. It is None in the preload or main menu scene and Solo
        // elsewhere, and it goes back to None when no tagged object carries LevelSettings. At the
        // end it becomes WithFriends when the settings ask for it outside a daily challenge.
        currentSceneData.playMode = PlayMode.None;
        if (!LevelLifecycleManager.IsThisPreload() && !LevelLifecycleManager.IsThisMainMenu())
        {
            currentSceneData.playMode = PlayMode.Solo;
        }

        if (GameObject.FindGameObjectWithTag(TAGS.LEVEL_SETTINGS) == null || GameObject.FindGameObjectWithTag(TAGS.LEVEL_SETTINGS).GetComponent<LevelSettings>() == null)
        {
            currentSceneData.playMode = PlayMode.None;
        }

        currentSceneData.levelData = Data.GetCurrentLevelData();
        // Without level data the scene gets an empty entry with world number and index -1, so the
        // lines below can still read levelName and the world values.
        if (currentSceneData.levelData == null)
        {
            currentSceneData.levelData = Data.GetEmptyLevelDataEntry(-1, -1);
        }

        currentSceneData.levelDynamicData = Data.GetLevelDynamicData(currentSceneData.levelData);
        currentSceneData.levelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(currentSceneData.levelData.levelName);
        currentSceneData.playerActionsData = new PlayerActionsData(currentSceneData.levelData.worldNumber, currentSceneData.levelData.worldIndex);

        // A scene without that tag leaves levelSettings null and gets no level timer.
        GameObject levelSettingsObject = GameObject.FindGameObjectWithTag(TAGS.LEVEL_SETTINGS);
        currentSceneData.levelSettings = levelSettingsObject != null ? levelSettingsObject.GetComponent<LevelSettings>() : null;
        if (currentSceneData.levelSettings != null)
            currentSceneData.levelTimer = new Timer(currentSceneData.levelSettings.timerType, currentSceneData.levelSettings.levelTimeLimit, false);
        // Counts the active TimeSplit objects in the loaded scene; a scene without any gives 0.
        currentSceneData.timeSplitsOnLevelCount = FindObjectsOfType<TimeSplit>().Length;

        if (currentSceneData.levelSettings != null &&
            currentSceneData.levelSettings.playWithFriends &&
            currentSceneData.levelPlayMode != LevelPlayMode.DailyChallenge)
        {
            currentSceneData.playMode = PlayMode.WithFriends;
        }
    }

    IEnumerator Start()
    {
        // Sends LevelLoaded one frame after Start. For the first scene, lastSceneData is still
        // null at that point.
        yield return null;
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelLoaded, currentSceneData, lastSceneData));
    }

    public void WatchReplayOnCurrentLevel(PlayMode playMode = PlayMode.BestWithPlayer, 
        bool startEmptyRoute = true, 
        bool showTransitionScreen = true, 
        LevelPlayMode levelPlayMode = LevelPlayMode.Undefined)
    {
        // Reloads the level that is open now, like RestartCurrentLevel, differing only in the
        // default play mode.
        StartCoroutine(LoadLevel(new NewLevelRequest(NewScene.ThisLevel, playMode, startEmptyRoute, showTransitionScreen, levelPlayMode, RankScope.Global)));
    }

    public void WatchReplayOnCurrentArena(PlayMode playMode = PlayMode.ArenaReplay,
        bool startEmptyRoute = true,
        bool showTransitionScreen = true, 
        LevelPlayMode levelPlayMode = LevelPlayMode.Undefined)
    {
        // Loads the current arena's level by its world number and index, so it goes through the
        // SpecificLevel path of LoadLevel.
        LoadSpecificLevel(SingletonBase<AppStateManager>.Instance.GetCurrentArena().levelData.worldNumber,
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().levelData.worldIndex,
            playMode,
            startEmptyRoute,
            showTransitionScreen,
            levelPlayMode);
    }

    public void RestartCurrentLevel(PlayMode playMode = PlayMode.Solo, 
        bool startEmptyRoute = true, 
        bool showTransitionScreen = true, 
        LevelPlayMode levelPlayMode = LevelPlayMode.Undefined)
    {
        StartCoroutine(LoadLevel(new NewLevelRequest(NewScene.ThisLevel, playMode, startEmptyRoute, showTransitionScreen, levelPlayMode, RankScope.Global)));
    }

    public void NextLevel(bool startEmptyRoute = true, 
        bool showTransitionScreen = true, 
        LevelPlayMode levelPlayMode = LevelPlayMode.Undefined)
    {
        // Always asks for Solo. LoadLevel may still turn that into WithFriends when the next
        // level's settings ask for it.
        StartCoroutine(LoadLevel(new NewLevelRequest(NewScene.NextLevel, PlayMode.Solo, startEmptyRoute, showTransitionScreen, levelPlayMode, RankScope.Global)));
    }

    public void LoadSpecificLevel(int worldNumber, int worldIndex, 
        PlayMode inPlayMode = PlayMode.Solo, 
        bool startEmptyRoute = true, 
        bool showTransitionScreen = true, 
        LevelPlayMode levelPlayMode = LevelPlayMode.Undefined, 
        RankScope inReplayScope = RankScope.Global, 
        StateArena inArena = null)
    {
        StartCoroutine(LoadLevel(new NewLevelRequest(NewScene.SpecificLevel, worldNumber, worldIndex, inPlayMode, startEmptyRoute, showTransitionScreen, levelPlayMode, inReplayScope, inArena)));
    }

    public IEnumerator LoadLevel(NewLevelRequest req)
    {
        // Asking for the main menu while already in it returns before loadingScene is set, so no
        // events are sent.
        if (req.newScene == NewScene.MainMenu && LevelLifecycleManager.IsThisMainMenu())
        {
            Debug.LogError("wanted to load MainMenu, but already in Manemenu, so doing nothing");
            yield break;
        }

        // A load already in progress wins, and this request ends without effect.
        if (loadingScene)
            yield break;

        loadingScene = true;
        bool skipEmptyLevel = false;

        // A level gets a LevelExit event with the request and one frame to react. The main menu
        // gets none.
        if (!LevelLifecycleManager.IsThisMainMenu())
        {
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelExit, req));
            yield return null;
        }

        // Replays store null as the last played level. Other plays store the level being left.
        if (LevelLifecycleManager.IsReplay())
        {
            Data.SetLastLevelPlayedData(null);
        }
        else
        {
            Data.SetLastLevelPlayedData(currentSceneData.levelData);
        }
        
        LevelDataEntry nextLevelData = Data.GetLevelDataFromNewLevelRequest(req);
        if (nextLevelData == null)
        {
            nextLevelData = Data.GetEmptyLevelDataEntry(-1, -1);
        }

        // Reloading the same level outside a replay play mode skips the pass through the main menu
        // scene. A different level, or a replay, loads the main menu scene in between.
        if (currentSceneData.levelData.Equals(nextLevelData) && !LevelLifecycleManager.IsReplay(req.playMode))
        {
            skipEmptyLevel = true;
        }

        // From here on currentSceneData describes the target level. Init may hand on the same
        // PlayerActionsData when both levels share a world number and index.
        lastSceneData = currentSceneData;
        currentSceneData = SceneData.Init(req, nextLevelData, lastSceneData);

        if (req.showTransitionScreen)
        {
            // Waits for the transition screen to fade in before anything visible changes.
            yield return StartCoroutine(UITransitionCanvas.WaitForFadeIn());
        }

        SingletonBase<TimeManager>.Instance.ClearTimeScaleList();

        bool emptyRouteFlag = false;

        // The empty route runs only for targets other than the main menu. Loading stays at this
        // step until the route invokes the action that sets emptyRouteFlag.
        if (req.startEmptyRoute)
        {
            if (!nextLevelData.IsMainMenu())
            {
                EmptyRouteParam p = new EmptyRouteParam();
                p.action = () => emptyRouteFlag = true;
                SingletonBase<Router>.Instance.StartRouteInstant("EMPTY_ROUTE", p);
                yield return new WaitUntil(() => emptyRouteFlag);
            }
        }

        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.PreLevelLoad, currentSceneData, lastSceneData));

        string path = nextLevelData.GetNormalizedScenePath();

        // Switches to the main menu scene first, so the old level's objects are gone before the
        // target loads. Same-level reloads skip this.
        if (!skipEmptyLevel)
        {
            //to make sure we have only one manager timescallist
            yield return StartCoroutine(LoadEmptyLevel());
        }

        //TRICKY PART:
        MonoBehaviour.print("ASSETBUNDLELOADING: loading requested scene:" + path);
        // Scenes are matched by file name only. A build-settings scene and a bundle scene with the
        // same name resolve to the build-settings one.
        string sceneName = Path.GetFileNameWithoutExtension(path);

        if(editorLevels.Contains(sceneName))
        {
            Debug.LogWarning("loading from EDITOR SCENES");
            SceneManager.LoadScene(sceneName);
        }
        else
        {
            Debug.LogWarning("loading from asset bundle");
            AssetBundleManager.LoadLevel(sceneAssetBundle, sceneName, false);
        }

        // Waits one frame before reading the new scene; SceneManager.LoadScene completes at the
        // next frame.
        yield return null;
        System.GC.Collect();

        // Init leaves the level settings, timer and split count unset, so they are read here from
        // the newly loaded scene. Without tagged LevelSettings there is no timer.
        currentSceneData.timeSplitsOnLevelCount = FindObjectsOfType<TimeSplit>().Length;
        GameObject levelSettingsObject = GameObject.FindGameObjectWithTag(TAGS.LEVEL_SETTINGS);
        currentSceneData.levelSettings = levelSettingsObject != null ? levelSettingsObject.GetComponent<LevelSettings>() : null;
        if (currentSceneData.levelSettings != null)
            currentSceneData.levelTimer = new Timer(currentSceneData.levelSettings.timerType, currentSceneData.levelSettings.levelTimeLimit, false);

        // Play mode is adjusted in two steps. A Solo request on a RabbitRush level whose settings
        // have playWithFriends first becomes WithFriends and then falls back to Solo below. In any
        // level play mode other than DailyChallenge and RabbitRush, it stays WithFriends.
        if (currentSceneData.playMode == PlayMode.Solo &&
            currentSceneData.levelSettings != null &&
            currentSceneData.levelSettings.playWithFriends &&
            currentSceneData.levelPlayMode != LevelPlayMode.DailyChallenge)
        {
            currentSceneData.playMode = PlayMode.WithFriends;
        }

        if (currentSceneData.playMode == PlayMode.WithFriends)
        {
            if (currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge ||
                currentSceneData.levelPlayMode == LevelPlayMode.RabbitRush)
            {
                currentSceneData.playMode = PlayMode.Solo;
            }
        }

        Debug.Log("---sending LEVEL LOADED - levelplaymode:" + currentSceneData.levelPlayMode + " - playmode:" + currentSceneData.playMode);
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelLoaded, currentSceneData, lastSceneData));
        loadingScene = false;
    }

    void FillEditorLevels()
    {
        // Collects the file name, without extension, of each build-settings scene; duplicate names
        // are added as they come.
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            string p = SceneUtility.GetScenePathByBuildIndex(i);
            string foundName = Path.GetFileNameWithoutExtension(p);
            Debug.LogWarning("level in editor i:" + i + " foundName:" + foundName);
            editorLevels.Add(foundName);
        }
    }

    /// <summary>
    /// Loads the main menu scene as an in-between empty level. With tryWithExit, a level first gets
    /// a LevelExit event carrying no request and one frame to handle it.
    /// </summary>
    public IEnumerator LoadEmptyLevel(bool tryWithExit = false)
    {
        MonoBehaviour.print("loading EmptyScene");

        if (tryWithExit && !LevelLifecycleManager.IsThisMainMenu())
        {
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelExit, null));
            yield return null;
        }

        SceneManager.LoadScene(LevelLifecycleManager.mainMenuSceneName);
        yield return null;
    }

    /// <summary>
    /// is is the Same Level that was played last
    /// </summary>
    /// <returns>True, if current level is the same as the last one</returns>
    public static bool IsThisSameLevelAsLast()
    {
        // Returns false when no level data is set. Otherwise it returns whether that data equals
        // the level LoadLevel recorded as last played.
        if (LoadManager.Instance.currentSceneData.levelData == null)
            return false;

        if (LoadManager.Instance.currentSceneData.levelData.Equals(Data.GetLastLevelPlayedData()))
        {
            return true;
        }
        return false;
    }

    public static bool IsRushAndAllQuestsFinished()
    {
        // True only in RabbitRush mode, and there only when the level play has no stars or all of
        // them are finished. Any other mode gives false.
        if (LoadManager.Instance.currentSceneData == null)
            return false;

        LevelStars stars = null;

        if (LoadManager.Instance.currentSceneData.levelPlay != null)
        {
            stars = LoadManager.Instance.currentSceneData.levelPlay.GetLevelStars();
        }

        if (LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.RabbitRush)
        {
            if (stars == null || stars.AllFinished())
            {
                return true;
            }
        }

        return false;
    }
}
