/*
 * Tracks the startup loading steps in static state shared across the app. Each Start method stores
 * a Time.unscaledTime stamp, and its matching Set method logs the elapsed seconds. canContinue and
 * hasFailed expose the outcome of server sync to code that waits on startup. ResetCanContinue
 * clears that outcome for another attempt.
 */
using UnityEngine;

public class PreloaderManager
{
    static bool offlineDataDone = false;
    static bool rankingsDone = false;
    static bool serverSyncDone = false;
    static bool _canContinue = false;
    static bool serverSyncFailed = false;

    static float gameCenterStartTime = 0f;
    static float loginStartTime = 0f;
    static float offlineStartTime = 0f;
    static float serverSyncStartTime = 0f;
    static float rankingStartTime = 0f;

    /// <summary>
    /// Recomputed on each read. It turns true once server sync is done and has not failed. It then
    /// stays true until ResetCanContinue, because CheckFlags never sets it back to false.
    /// </summary>
    public static bool canContinue
    {
        get
        {
            CheckFlags();
            return _canContinue;
        }
    }

    /// <summary>
    /// Only a finished server sync without a failure makes continuing possible.
    /// </summary>
    static void CheckFlags()
    {
        if (serverSyncDone && !serverSyncFailed)
        {
            _canContinue = true;
        }
    }

    public static bool hasFailed
    {
        get
        {
            return serverSyncFailed;
        }
    }

    public static void StartGameCenterLoading()
    {
        gameCenterStartTime = Time.unscaledTime;
        Debug.Log("Started game center loading - timestamp:" + gameCenterStartTime);
    }

    public static void SetGameCenterDone()
    {
        Debug.Log("Game center loaded in: " + (Time.unscaledTime - gameCenterStartTime));
    }

    public static void StartLoginLoading()
    {
        loginStartTime = Time.unscaledTime;
        Debug.Log("Started login loading - timestamp:" + loginStartTime);
    }

    static bool loginDone = false;

    public static void SetLoginDone()
    {
        Debug.Log("Login loaded in: " + (Time.unscaledTime - loginStartTime));
        loginDone = true;
        CheckFlags();
    }

    public static void StartOfflineDataLoading()
    {
        offlineStartTime = Time.unscaledTime;
        Debug.Log("Started offline data loading - timestamp:" + offlineStartTime);
    }

    public static void SetOfflineDataDone()
    {
        Debug.Log("Offline data loaded in: " + (Time.unscaledTime - offlineStartTime));
        offlineDataDone = true;
        CheckFlags();
    }

    public static void StartServerSyncLoading()
    {
        serverSyncStartTime = Time.unscaledTime;
        Debug.Log("Started server sync loading - timestamp:" + serverSyncStartTime);
    }

    public static void SetServerSyncDone()
    {
        Debug.Log("Server synced in: " + (Time.unscaledTime - serverSyncStartTime));
        serverSyncDone = true;
        CheckFlags();
    }

    /// <summary>
    /// Sets no done flag. hasFailed reports the failure, and canContinue stays false unless it was
    /// already true.
    /// </summary>
    public static void SetServerSyncFailed()
    {
        serverSyncFailed = true;
    }

    public static void StartRankingLoading()
    {
        rankingStartTime = Time.unscaledTime;
        Debug.Log("Started ranking loading - timestamp:" + rankingStartTime);
    }

    public static void SetRankingsDone()
    {
        Debug.Log("Ranking data loaded in: " + (Time.unscaledTime - rankingStartTime));
        rankingsDone = true;
        CheckFlags();
    }

    /// <summary>
    /// Clears only the server sync state and the continue flag. The other done flags and the start
    /// times keep their values.
    /// </summary>
    public static void ResetCanContinue()
    {
        serverSyncDone = false;
        _canContinue = false;
        serverSyncFailed = false;
    }
}
