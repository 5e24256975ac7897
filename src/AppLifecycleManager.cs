/*
 * Keeps two app-level snapshots and rolls them forward on game events: the current one is
 * shallow-copied into the last one, then restamped with Unity's time and frame count. Nothing here
 * broadcasts them; GetSnapshots joins both into one string.
 */
using System;
using System.Text;

public class AppLifecycleManager : MultipleObjectsOnSingleton<EventManager, AppLifecycleManager>
{
    Snapshot currentSnapshot = new Snapshot();
    Snapshot lastSnapShot = new Snapshot();

    void OnEnable() {
    }

    void OnDisable() {
    }

    /// <summary>
    /// Achievement, skin-selected and skin-unlocked events each roll the snapshots; any other type
    /// throws in the editor and is ignored in builds.
    /// </summary>
    void GameEventRecieved(object sender, GameEvent e) {
        switch (e.type) {
            case GameEvent.Type.AchievementEvent:
                PrepareSnapshots();
                break;
            case GameEvent.Type.SkinSelected:
                PrepareSnapshots();
                break;
            case GameEvent.Type.SkinUnlocked:
                PrepareSnapshots();
                break;
            default:
                if (UnityEngine.Application.isEditor) {
                    throw new Exception("Uncaught game message in AppLifecycle manager.");
                }
                break;
        }
    }

    void PrepareSnapshots() {
        // Copying before restamping lets the last snapshot keep the previous event's time and
        // frame.
        SetLastSnapshot();
        SetupCurrentSnapshot();
    }

    void SetLastSnapshot() {
        lastSnapShot = currentSnapshot.ShallowCopy();
    }

    void SetupCurrentSnapshot() {
        currentSnapshot.time = UnityEngine.Time.time;
        currentSnapshot.frameCount = UnityEngine.Time.frameCount;
    }

    public string GetSnapshots() {
        StringBuilder sb = new StringBuilder();
        sb.Append("Current App snapshot:");
        sb.Append(currentSnapshot.ToString());
        sb.Append("...Last App snapshot:");
        sb.Append(lastSnapShot.ToString());
        return sb.ToString();
    }

    public class Snapshot
    {
        public bool paused;
        public bool inMainMenuScene = true;
        public bool inReplay;
        public bool uiPanelOtherThanPlayPanelShown = true;
        public string currentActiveRoute = string.Empty;
        public float timescale = 1.0f;

        /// <summary>
        /// -1 marks a snapshot that was never stamped; SetupCurrentSnapshot writes only these two
        /// fields, so the others keep their initial values.
        /// </summary>
        public float time = -1;
        public int frameCount = -1;

        public Snapshot() {
        }

        public Snapshot ShallowCopy() {
            return (Snapshot) MemberwiseClone();
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }
    }
}
