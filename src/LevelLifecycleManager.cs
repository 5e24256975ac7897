/*
 * Tracks whether a level is loaded by listening to level events while enabled, keeping a current
 * and a last snapshot of level state. Every handled event first rolls the snapshots: the current
 * one is shallow-copied into last, then stamped with time, frame and the load manager's current
 * level state. Only LevelLoaded and LevelExit go on to set more fields and broadcast both
 * snapshots as a level lifecycle event through the event manager. Static helpers answer scene and
 * play-mode questions without an instance.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLifecycleManager : MultipleObjectsOnSingleton<EventManager, LevelLifecycleManager>
{
    /// <summary>
    /// IsThisMainMenu matches the active scene's name against this, and IsThisPreload does the same
    /// with preloadSceneName.
    /// </summary>
    public static readonly string mainMenuSceneName = "MainMenu";
    private static readonly string preloadSceneName = "Preload";

    /// <summary>
    /// currentSnapshot is one object updated in place for the manager's lifetime, while
    /// lastSnapShot is replaced by a fresh shallow copy on every handled event.
    /// </summary>
    Snapshot currentSnapshot = new Snapshot();
    Snapshot lastSnapShot = new Snapshot();

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means level events are handled only while
    /// the component is enabled.
    /// </summary>
    void OnEnable() {
        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    void OnDisable() {
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    /// <summary>
    /// False until the first LevelLoaded, then true until LevelExit.
    /// </summary>
    public bool inLevel {
        get { return currentSnapshot.inLevel; }
    }

    void LevelEventRecieved(object sender, LevelEvent e) {
        switch (e.type) {
            case LevelEvent.Type.LevelLoaded:
                // Rolling happens before the new fields are written, so lastSnapShot still
                // describes the state before this load.
                PrepareSnapshots();
                currentSnapshot.inLevel = true;
                // e.obj must be a SceneData array with at least two entries: index 0 is the scene
                // being loaded and index 1 the previous one; anything else throws here.
                SceneData[] sceneData = (SceneData[])e.obj;
                currentSnapshot.currentSceneData = sceneData[0];
                currentSnapshot.lastSceneData = sceneData[1];
                // Both names come from the new scene's level data, so sceneData[0].levelData must
                // not be null.
                currentSnapshot.levelName = sceneData[0].levelData.levelName;
                currentSnapshot.displayName = sceneData[0].levelData.displayName;
                // Broadcasting only after every field is set gives listeners a complete current
                // snapshot.
                FinishSnapshot();
                break;
            case LevelEvent.Type.LevelExit:
                PrepareSnapshots();
                // Only inLevel changes; names and scene data stay from the last load, but ToString
                // hides them once inLevel is false.
                currentSnapshot.inLevel = false;
                FinishSnapshot();
                break;
            // These remaining types only roll the snapshots without broadcasting, yet they still
            // move lastSnapShot forward: after LevelLoaded, LevelWon, LevelExit, the exit event's
            // last snapshot is the copy made at LevelWon and carries LevelWon's time and frame,
            // not the load's.
            case LevelEvent.Type.LevelWon:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.LevelLost:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.ControlsEnabled:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.ControlsDisabled:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.ReplayStart:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.ReplayFinished:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.GameStart:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.TimeRanOut:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.OpponentsAddedToLevel:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.ScreenShotCapturingNextFrame:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.LevelReadyToStart:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.LevelPaused:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.LevelUnpaused:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.LevelStopped:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.StartStoryWidget:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.IntroPanelSkipped:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.PrepareToStart:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.StoryWidgetFinished:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.PrepareForLevelIntro:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.StartIntro:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.IntroCountdownStart:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.PreLevelLoad:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.StartTheGameRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.StopLevel:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.LevelEndCameraRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.LevelEndCameraFinished:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.StartReplayRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.StopReplayRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.FinishLevelRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.PauseRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.UnpauseRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.LevelPlayerFinished:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.CountdownWidgetStart:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.DisableControlsRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.EnableControlsRequest:
                PrepareSnapshots();
                break;
            case LevelEvent.Type.ReplayReadyToFinish:
                PrepareSnapshots();
                break;
            default:
                // Unlisted types throw only in the editor, naming the type; in builds they are
                // ignored without touching the snapshots.
                if (UnityEngine.Application.isEditor) {
                    throw new Exception("Uncaught level message in LevelLifecycle manager: " + e.type);
                }
                break;
        }
    }

    void PrepareSnapshots() {
        SetLastSnapshot();
        SetupCurrentSnapshot();
    }

    void FinishSnapshot() {
        // The event receives both snapshot objects, last first.
        SingletonBase<EventManager>.Instance.SendLevelLifecycleEvent(new LevelLifecycleEvent(lastSnapShot, currentSnapshot));
    }

    void SetLastSnapshot() {
        lastSnapShot = currentSnapshot.ShallowCopy();
    }

    void SetupCurrentSnapshot() {
        currentSnapshot.time = UnityEngine.Time.time;
        currentSnapshot.frameCount = UnityEngine.Time.frameCount;
        // LoadManager.Instance.currentSceneData must exist at every handled event, LevelExit
        // included, because levelState is read on each roll.
        currentSnapshot.levelState = LoadManager.Instance.currentSceneData.levelState;
    }

    /// <summary>
    /// With no level loaded now but one before, this reads "Current level snapshot:Not in
    /// level....Last level snapshot:In level:" followed by the earlier snapshot's fields.
    /// </summary>
    public string GetSnapshots() {
        StringBuilder sb = new StringBuilder();
        sb.Append("Current level snapshot:");
        sb.Append(currentSnapshot.ToString());
        sb.Append("...Last level snapshot:");
        sb.Append(lastSnapShot.ToString());
        return sb.ToString();
    }

    public static bool IsThisMainMenu() {
        if (SceneManager.GetActiveScene().name == mainMenuSceneName) {
            return true;
        } else {
            return false;
        }
    }

    public static bool IsThisPreload() {
        if (SceneManager.GetActiveScene().name == preloadSceneName) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Uses the play mode of the scene the load manager holds as current.
    /// </summary>
    public static bool IsReplay(){
        return IsReplay(LoadManager.Instance.currentSceneData.playMode);
    }

    /// <summary>
    /// Four modes count as replay; IsNonArenaReplay below accepts the same set minus ArenaReplay.
    /// </summary>
    public static bool IsReplay(PlayMode playMode) {
        if ((playMode == PlayMode.BestWithoutPlayer)
            || (playMode == PlayMode.RandomWithPlayer)
            || (playMode == PlayMode.BestWithPlayer)
            || (playMode == PlayMode.ArenaReplay)) {
            return true;
        } else {
            return false;
        }
    }
    public static bool IsNonArenaReplay(PlayMode playMode) {
        if ((playMode == PlayMode.BestWithoutPlayer)
            || (playMode == PlayMode.RandomWithPlayer)
            || (playMode == PlayMode.BestWithPlayer)) {
            return true;
        } else {
            return false;
        }
    }

    public class Snapshot
    {
        public bool inLevel;
        /// <summary>
        /// "N/A" shows until the first LevelLoaded sets real names.
        /// </summary>
        public string levelName = "N/A";
        public string displayName = "N/A";
        public SceneData currentSceneData;
        public SceneData lastSceneData;
        public LevelState levelState;

        public float time;
        public int frameCount;

        public Snapshot() {
        }

        public Snapshot ShallowCopy() {
            return (Snapshot)MemberwiseClone();
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            if (inLevel) {
                sb.Append("In level:");
                sb.Append(displayName);
                sb.Append("(");
                sb.Append(levelName);
                sb.Append("), state:");
                sb.Append(levelState);
                sb.Append(" @time:");
                sb.Append(time);
                sb.Append(" @frame:");
                sb.Append(frameCount);
            } else {
                sb.Append("Not in level.");
            }
            return sb.ToString();
        }
    }
}
