/*
 * Process-wide static networking state: the current NETWORKSTATE, the online flag, and flags that
 * gate online re-checks and syncing. ServerCheckCaller waits on the three init flags and reads the
 * check flags, while BaseNetworkCaller marks the game offline on connectivity failures.
 */
using UnityEngine;

public static class RabbitNetwork {
    public static NETWORKSTATE networkState {get; private set;}
    public static bool isOnline = false;
    public static float lastTimeCheckedIfOnline = 0f;
    public static bool shouldCheckIfOnline = true;
    public static bool shouldSyncOnNextOnline = false;

    public static bool networkInit = false;
    public static bool gameCenterAuthFinished = false;
    public static bool facebookInitFinished = false;

    public static void Init(){
        networkState = NETWORKSTATE.INIT;
        lastTimeCheckedIfOnline = 0f;
    }

    public static void ChangeState(NETWORKSTATE newState){
        networkState = newState;
        Debug.Log(newState);
    }

    public static string hostName = "https://api.leaderboard.example/v1";

    /// <summary>
    /// The suffix is appended with no separator, so it needs its own leading slash.
    /// </summary>
    public static string GenerateURL(string suffix){
        return string.Format("{0}{1}", hostName, suffix);
    }

    /// <summary>
    /// Going offline always asks for a sync on the next online state; passing checkImmediately
    /// false defers the next probe until the five-second gap in ServerCheckCaller passes. Passing
    /// true leaves both flags unchanged.
    /// </summary>
    public static void SetOnlineStatus(bool status, bool checkImmediately = true){
        isOnline = status;
        if(status == false){
            shouldSyncOnNextOnline = true;
            shouldCheckIfOnline = checkImmediately;
        }
    }
}
