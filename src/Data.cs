/*
 * Keeps the game's player-side state in one static class. Settings, audio, skins, counters and
 * flags go to PlayerPrefs. Per-level progress (lock state, stars, best run record) is kept as one
 * JSON file per level under Application.persistentDataPath. The level catalogue comes from a JSON
 * asset in Resources. Short-lived values live only in static fields, such as the ghost run, the
 * last played level and the UI flag. Both level caches load lazily on first access: the
 * dynamic-data cache is built by walking the catalogue, so it always reflects GetLevelDataList.
 * Two methods sync that progress with the server, one in each direction. A "progress deleted" flag
 * switches every dynamic-data file name to an alternate set, so a reset can be undone by rereading
 * the original files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.IO;
using UnityEngine.SceneManagement;
using System.Linq;

public class Data
{
    #region ghostgame
    /// <summary>
    /// Private snapshot of the run used as the ghost; null means no ghost is set.
    /// </summary>
    private static NetworkLevelBase ghostGame = null;
    /// <summary>
    /// -1 is the "no win time recorded" sentinel that ClearCurrentGameWinTime restores, paired with
    /// an empty level name.
    /// </summary>
    public static float currentGameWinTime = -1;
    public static string currentGameWinTimeLevelName = string.Empty;

    /// <summary>
    /// Defaults that stay in effect until SetupReplayType or SetupRankScope loads a stored value.
    /// </summary>
    public static HighscoreType replayType = HighscoreType.world;
    public static RankScope rankScope = RankScope.Global;

    public static bool showPreload = true;

    public static void SetCurrentGameWinTime(float time, string name)    {
        Debug.Log("Current game win time: " + time);
        currentGameWinTime = time;
        currentGameWinTimeLevelName = name;
    }

    public static void ClearCurrentGameWinTime()    {
        Debug.Log("Current game win time deletion");
        currentGameWinTime = -1;
        currentGameWinTimeLevelName = string.Empty;
    }

    /// <summary>
    /// Compares by level name only, so after a clear, passing string.Empty returns true.
    /// </summary>
    public static bool IsCurrentGameWinTimeLevel(string name)   {
        return (currentGameWinTimeLevelName == name) ? true : false;
    }

    /// <summary>
    /// Builds a new NetworkLevel on every call from the stored snapshot, filling User from the
    /// current network player, which the snapshot itself does not hold; returns null when no ghost
    /// is set.
    /// </summary>
    public static NetworkLevel GetGhostGame()   {
        if (ghostGame == null)  {
            return null;
        }
        return new NetworkLevel()
        {
            actions = ghostGame.actions,
            id = ghostGame.id,
            name = ghostGame.name,
            star1 = ghostGame.star1,
            star2 = ghostGame.star2,
            star3 = ghostGame.star3,
            winCondition = ghostGame.winCondition,
            winTime = ghostGame.winTime,
            User = SingletonBase<RabbitNetworkManager>.Instance.player,
            check = ghostGame.check
        };

    }

    public static bool IsGhostGameForCurrentLevel(string levelName) {
        return (ghostGame != null && ghostGame.name == levelName);
    }

    /// <summary>
    /// Returns -1 when no ghost is set, the same sentinel the current win time uses.
    /// </summary>
    public static float GetGhostGameTime() {
        if(ghostGame == null)   {
            return -1f;
        }
        return ghostGame.winTime;
    }

    /// <summary>
    /// A null game or one with an empty name clears the ghost. Otherwise field values go into a new
    /// NetworkLevelBase, so reassigning fields on the caller's object later does not change the
    /// stored ghost.
    /// </summary>
    public static void SetGhostGame(NetworkLevelBase game)  {

        if(game == null || string.IsNullOrEmpty(game.name))    {
            Debug.Log("There is no game");
            ghostGame = null;
            return;
        }
        Debug.Log("Setting ghost game");
        Debug.Log(game.name);
        Debug.Log(game.winTime);
        ghostGame = new NetworkLevelBase() {
            actions = game.actions,
            id = game.id,
            name = game.name,
            star1 = game.star1,
            star2 = game.star2,
            star3 = game.star3,
            winCondition = game.winCondition,
            winTime = game.winTime,
            check = game.check
        };
    }

    /// <summary>
    /// On a first run the key is missing, so the current default is written to seed it; on later
    /// runs the stored int is cast back to the enum.
    /// </summary>
    public static void SetupReplayType()    {
        if (PlayerPrefs.HasKey("HighscoreActiveType"))    {
            replayType = (HighscoreType)PlayerPrefs.GetInt("HighscoreActiveType");
        }
        else {
            PlayerPrefs.SetInt("HighscoreActiveType", (int)replayType);
        }
    }

    /// <summary>
    /// Updates the field and PlayerPrefs together, then echoes the new value back to the caller.
    /// </summary>
    public static HighscoreType ChangeReplayType(HighscoreType type) {
        replayType = type;
        PlayerPrefs.SetInt("HighscoreActiveType", (int)replayType);
        return replayType;

    }

    /// <summary>
    /// Same read-or-seed pattern as SetupReplayType, under its own key.
    /// </summary>
    public static void SetupRankScope() {
        if (PlayerPrefs.HasKey("RankScope")) {
            rankScope = (RankScope)PlayerPrefs.GetInt("RankScope");
        }
        else {
            PlayerPrefs.SetInt("RankScope", (int)rankScope);
        }
    }

    public static void SetRankScope(RankScope scope) {
        rankScope = scope;
        PlayerPrefs.SetInt("RankScope", (int)rankScope);
    }
    #endregion

    #region settings

    /// <summary>
    /// In-memory copies of the settings. These initial values only matter until a PlayerPrefs key
    /// exists, because each getter reloads from the key.
    /// </summary>
    private static bool notificationsEnabled = false;
    private static bool facebookEnabled = false;
    private static bool wifiEnabled = true;

    /// <summary>
    /// Each getter both reads and seeds. With the key present, the field is overwritten from it
    /// (any nonzero int is true). With the key absent, the current field value (false here, true
    /// for wifi) is written as 1 or 0 and returned.
    /// </summary>
    public static bool GetNotificationsState() {
        if (PlayerPrefs.HasKey("SettingsNotifications")) {
            notificationsEnabled = Convert.ToBoolean(PlayerPrefs.GetInt("SettingsNotifications"));
        }
        else {
            PlayerPrefs.SetInt("SettingsNotifications", notificationsEnabled ? 1 : 0);
        }
        return notificationsEnabled;
    }

    public static bool GetFacebookState()
    {
        if (PlayerPrefs.HasKey("SettingsFacebook"))
        {
            facebookEnabled = Convert.ToBoolean(PlayerPrefs.GetInt("SettingsFacebook"));
        }
        else
        {
            PlayerPrefs.SetInt("SettingsFacebook", facebookEnabled ? 1 : 0);
        }
        return facebookEnabled;
    }

    public static bool GetWifiState()
    {
        if (PlayerPrefs.HasKey("SettingsWifi"))
        {
            wifiEnabled = Convert.ToBoolean(PlayerPrefs.GetInt("SettingsWifi"));
        }
        else
        {
            PlayerPrefs.SetInt("SettingsWifi", wifiEnabled ? 1 : 0);
        }
        return wifiEnabled;
    }

    /// <summary>
    /// Setters keep the field and its key in step, so the matching getter returns the new value
    /// either way.
    /// </summary>
    public static void SetNotificationsState(bool state)
    {
        notificationsEnabled = state;
        PlayerPrefs.SetInt("SettingsNotifications", notificationsEnabled ? 1 : 0);
    }

    public static void SetFacebookState(bool state)
    {
        facebookEnabled = state;
        PlayerPrefs.SetInt("SettingsFacebook", facebookEnabled ? 1 : 0);
    }

    public static void SetWifiState(bool state)
    {
        wifiEnabled = state;
        PlayerPrefs.SetInt("SettingsWifi", wifiEnabled ? 1 : 0);
    }

    #endregion

    #region cutscenes

    /// <summary>
    /// Cutscene level whose dynamic data carries a completion flag.
    /// </summary>
    private static readonly string MEHLevelName = "cut_reveal"; 

    /// <summary>
    /// Completion is read from the star1ParTime flag of that cutscene's level dynamic data.
    /// GetLevelDynamicData creates and writes an entry for it if none exists yet.
    /// </summary>
    public static bool GetMEHCutsceneFinished() {
        return GetLevelDynamicData(MEHLevelName).levelStars.star1ParTime;
    }
    #endregion

    #region skins

    // must use prefix because instead of skin names we use spine names, otherwise we may collide with other keys in player prefs...
    private static string skinKeyPrefix = "Skin.";
    /// <summary>
    /// Joined with the prefix this gives the key "Skin.Selected", kept apart from per-skin lock
    /// keys by the same prefix.
    /// </summary>
    private static string skinSelected = "Selected";
    /// <summary>
    /// Spine ID of the default skin; GetSkinLocked always reports it unlocked, and
    /// GetSelectedSkinID falls back to it.
    /// </summary>
    private static string defaultSkinID = "Kill Bill";

    /// <summary>
    /// Server-to-local direction. Each server skin's list number is mapped to a spine ID, and the
    /// skin is stored as unlocked (value 0) if it is still locked locally. Skins absent from the
    /// server list are left as they are, so this only ever unlocks.
    /// </summary>
    public static void UnlockSkinsWithSkinList(List<NetworkUserSkin> skins)
    {

        foreach (NetworkUserSkin s in skins)
        {
            string skinId = SingletonBase<GlobalSettings>.Instance.GetSkinSpineIDFromListNumber(s.skinId);
            if (GetSkinLocked(skinId))
            {
                Debug.Log("Unlocking skin from server: " + SingletonBase<GlobalSettings>.Instance.GetSkinDataFromSpineID(skinId).skinName);
                SetSkinLocked(skinId, 0);
            }
        }


    }
    
    /// <summary>
    /// Update user with unlocked skins that are not on the server
    /// </summary>
    public static void UpdateOnlineWithUnlockedSkins()
    {
        // Local-to-server direction. For each locally unlocked skin, if a player is logged in and
        // the player's Skins have no entry with the same list number, an UnlockSkin request is
        // sent. Requests are fired one after another without waiting, and the callback only logs,
        // leaving local state unchanged.
        List<SkinData> skins = SingletonBase<GlobalSettings>.Instance.GetSkinDataList();
        foreach(SkinData skin in skins)
        {
            if (!GetSkinLocked(skin.spineID))
            {
                int skinNumber = SingletonBase<GlobalSettings>.Instance.GetSkinListNumberFromSpineId(skin.spineID);
                if (SingletonBase<RabbitNetworkManager>.Instance.player != null)
                {
                    NetworkUserSkin foundSkin = SingletonBase<RabbitNetworkManager>.Instance.player.Skins.FirstOrDefault(s => s.skinId == skinNumber);
                    if (foundSkin == null)
                    {                     
                        Debug.Log("Haven't found skin online: " + skin.skinName);
                        SingletonBase<RabbitNetworkManager>.Instance.UnlockSkin(skinNumber, (err, res) =>
                        {
                            if (!string.IsNullOrEmpty(err))
                            {
                                Debug.Log(err);
                            }
                            else
                            {
                                Debug.Log("Unlocked skin online: " + skin.skinName);
                            }
                        });
                    }
                }        
            }
        }

    }

    /// <summary>
    /// spineID is used for key strings so that skin data is independent from the skin number in data
    /// </summary>
    public static bool GetSkinLocked(string spineID)
    {
        // The default skin reports unlocked before any key is read, whatever its stored value is.
        if (spineID == defaultSkinID)
        {
            SetSkinLocked(spineID);
            return false;
        }

        string key = skinKeyPrefix + spineID;
        // A missing key counts as locked; otherwise a stored 1 means locked and 0 means unlocked,
        // e.g. "Skin.X" = 0 gives false.
        if (!PlayerPrefs.HasKey(key))
            return true;
        return Convert.ToBoolean(PlayerPrefs.GetInt(key, 1));
    }

    /// <summary>
    /// The default value 1 locks and 0 unlocks; the write is saved straight away.
    /// </summary>
    public static void SetSkinLocked(string spineID, int value = 1)
    {
        string key = skinKeyPrefix + spineID;
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the default skin ID until a selection has been stored.
    /// </summary>
    public static string GetSelectedSkinID()
    {
        return PlayerPrefs.GetString(skinKeyPrefix + skinSelected, defaultSkinID);
    }

    public static void SetSelectedSkinID(string spineID)
    {
        PlayerPrefs.SetString(skinKeyPrefix + skinSelected, spineID);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes 1 for every skin in the global list; GetSkinLocked still reports the default skin
    /// unlocked afterwards.
    /// </summary>
    public static void LockAllSkins()
    {
        foreach (SkinData item in SingletonBase<GlobalSettings>.Instance.GetSkinDataList())
        {
            SetSkinLocked(item.spineID);
        }
    }

    /// <summary>
    /// Writes 0 for every skin in the global list.
    /// </summary>
    public static void UnLockAllSkins()
    {
        foreach (SkinData item in SingletonBase<GlobalSettings>.Instance.GetSkinDataList()) {
            SetSkinLocked(item.spineID,0);
        }
    }



    public static string GetDefaultSkinID()
    {
        return defaultSkinID;
    }

    #endregion

    #region ui

    /// <summary>
    /// Held only in this static field, so it starts at true each time the class is loaded.
    /// </summary>
    private static bool uiEnabled = true;

    public static bool UIEnabled()
    {
        return uiEnabled;
    }

    public static void SetUIEnabled(bool value)
    {
        uiEnabled = value;
    }

    #endregion

    #region screenshots

    private static readonly string DEFAULT_SCREENSHOT_PATH = "Screenshots/default";

    /// <summary>
    /// Looks for a sprite named after the level in the "screenshots" bundle. When that lookup gives
    /// null, the sprite at DEFAULT_SCREENSHOT_PATH in the same bundle is loaded instead.
    /// </summary>
    public static Sprite GetScreenShot(string levelName)
    {
        UnityEngine.Object obj = AssetBundles.AssetBundleManager.LoadAssetWithName("screenshots", levelName, typeof(Sprite));
        if(obj == null)
        {
            return (Sprite)AssetBundles.AssetBundleManager.LoadAssetWithName("screenshots", DEFAULT_SCREENSHOT_PATH, typeof(Sprite));
        }
        return (Sprite)obj;
    }

    /// <summary>
    /// A null entry is looked up under an empty name, which relies on GetScreenShot's default
    /// fallback when nothing matches.
    /// </summary>
    public static Sprite GetScreenshot(LevelDataEntry levelData)
    {
        if(levelData == null)
        {
            Debug.Log("levelData == nuLL");
            return GetScreenShot(string.Empty);
        }
        return GetScreenShot(levelData.levelName);
    }
    #endregion

    #region playerprefs

    /// <summary>
    /// PlayerPrefs key names; renaming one makes previously saved values unreachable.
    /// </summary>
    private static string MUSIC_FLAG = "Music";
    private static string MUSIC_FLAG_VOLUME = "MusicVolume";
    private static string SOUNDS_FLAG = "Sounds";
    private static string SOUNDS_FLAG_VOLUME = "SoundsVolume";
    private static string APP_STARTS_KEY = "AppStarts";
    private static string FIRST_TIME_SKIN_KEY = "FirstTimeSkinSelection";

    #region music

    /// <summary>
    /// A missing key reads as 1, so music and sounds start enabled; both volumes default to 0.5.
    /// </summary>
    public static bool GetMusicOnOff()
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt(MUSIC_FLAG, 1));
    }

    /// <summary>
    /// Convert.ToInt32 stores true as 1 and false as 0.
    /// </summary>
    public static void SetMusicOnOff(bool value)
    {
        PlayerPrefs.SetInt(MUSIC_FLAG, Convert.ToInt32(value));
        PlayerPrefs.Save();
    }

    public static float GetMusicVolume()
    {
        return PlayerPrefs.GetFloat(MUSIC_FLAG_VOLUME, 0.5f);
    }

    public static void SetMusicVolume(float value)
    {
        PlayerPrefs.SetFloat(MUSIC_FLAG_VOLUME, value);
        PlayerPrefs.Save();
    }

    #endregion //music

    #region sounds

    public static bool GetSoundsOnOff()
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt(SOUNDS_FLAG, 1));
    }

    public static void SetSoundsOnOff(bool value)
    {
        PlayerPrefs.SetInt(SOUNDS_FLAG, Convert.ToInt32(value));
        PlayerPrefs.Save();
    }

    public static float GetSoundsVolume()
    {
        return PlayerPrefs.GetFloat(SOUNDS_FLAG_VOLUME, 0.5f);
    }

    public static void SetSoundsVolume(float value)
    {
        PlayerPrefs.SetFloat(SOUNDS_FLAG_VOLUME, value);
        PlayerPrefs.Save();
    }

    #endregion

    #region app starts count

    public static int GetNumberOfAppStarts()
    {
        return PlayerPrefs.GetInt(APP_STARTS_KEY, 0);
    }

    /// <summary>
    /// Read-modify-write of the stored count. A negative value lowers it, e.g. a stored 3 with -1
    /// becomes 2.
    /// </summary>
    public static void IncreaseNumberOfAppStarts(int value = 1)
    {
        PlayerPrefs.SetInt(APP_STARTS_KEY, GetNumberOfAppStarts() + value);
        PlayerPrefs.Save();
    }

    public static void SetNumberOfAppStarts(int value)
    {
        PlayerPrefs.SetInt(APP_STARTS_KEY, value);
        PlayerPrefs.Save();
    }
    #endregion

    #region firsttimeskin
    /// <summary>
    /// An empty string means no first-time skin selection has been recorded.
    /// </summary>
    public static string GetFirstTimeSkinSelection()
    {
        return PlayerPrefs.GetString(FIRST_TIME_SKIN_KEY, string.Empty);
    }

    public static void SetFirstTimeSkinSelection(string value)
    {
        PlayerPrefs.SetString(FIRST_TIME_SKIN_KEY, value);
        PlayerPrefs.Save();
    }
    #endregion
    #endregion

    #region lasttimeplayedlevel

    /// <summary>
    /// Last level the player was in, kept only in memory; null means none recorded.
    /// </summary>
    private static LevelDataEntry lastLevelPlayedData = null;

    /// <summary>
    /// One-shot flag: the next SetLastLevelPlayedData call consumes it and resets it.
    /// </summary>
    private static bool overrideLastPlayedToNullOnce = false;

    public static LevelDataEntry GetLastLevelPlayedData()
    {
        return lastLevelPlayedData;
    }

    /// <summary>
    /// The override check runs first, so while the flag is set any argument is ignored, the stored
    /// level becomes null, and the flag clears. Next, a level whose dynamic data is marked
    /// isCutscene also stores null rather than itself. Only then is the argument stored. Looking up
    /// dynamic data here can create and write a file for a level that had none.
    /// </summary>
    public static void SetLastLevelPlayedData(LevelDataEntry levelData)
    {
        // case where the program is instructed to use levelData=null but must remember the last one instead
        if (overrideLastPlayedToNullOnce)
        {
            lastLevelPlayedData = null;
            overrideLastPlayedToNullOnce = false;
            return;
        }

        // case where the program tries to set a cutscene where the last played level was, those shouldn't be affected!
        if (levelData != null)
        {
            LevelDynamicData ldd = Data.GetLevelDynamicData(levelData);
            if (ldd != null)
            {
                if (ldd.isCutscene)
                {
                    Debug.Log("tried to save last played data, but on cutscene... setting to null");
                    lastLevelPlayedData = null;
                    return;
                }
            }
        }

        // apply
        lastLevelPlayedData = levelData;
    }

    /// <summary>
    /// Arms the one-shot override that SetLastLevelPlayedData consumes on its next call.
    /// </summary>
    public static void SetOverrideLastPlayedToNullOnce()
    {
        overrideLastPlayedToNullOnce = true;
    }

    #endregion

    #region lasttimeshownlevel
    private static LevelDataEntry lastLevelShownInLevelInfo = null;

    public static LevelDataEntry GetLastLevelShownInLevelInfo()
    {
        return lastLevelShownInLevelInfo;
    }

    public static void SetLastLevelShownInLevelInfo(LevelDataEntry levelData)
    {
        lastLevelShownInLevelInfo = levelData;
    }
    #endregion

    #region jerry

    private static readonly string JERRY_KEY = "JERRY";
    private static string arenaUnlockedShownKey = "ArenaUnlockedShown";

    /// <summary>
    /// The key is the current scene's level name plus ".JERRY", e.g. "forest_2.JERRY". Counts are
    /// therefore per level and depend on LoadManager's current scene data being set.
    /// </summary>
    private static string GetJerryLevelString()
    {
        return SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.levelName + "." + JERRY_KEY;
    }

    public static int GetJerryCount()
    {
        return PlayerPrefs.GetInt(GetJerryLevelString(), 0);
    }

    public static void SetJerryCount(int count)
    {
        PlayerPrefs.SetInt(GetJerryLevelString(), count);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Increments, saves, and returns the new count, e.g. a stored 4 becomes 5 and 5 is returned.
    /// </summary>
    public static int IncreaseJerryCount()
    {
        int current = GetJerryCount() + 1;
        PlayerPrefs.SetInt(GetJerryLevelString(), current);
        PlayerPrefs.Save();
        return current;
    }

    /// <summary>
    /// Only a stored 1 counts as shown; a missing key reads as 0.
    /// </summary>
    public static bool GetArenaUnlockedShown() {
        if (PlayerPrefs.GetInt(arenaUnlockedShownKey, 0) == 1) {
            return true;
        }
        return false;
    }

    public static void SetArenaUnlockedShown(bool value) {
        PlayerPrefs.SetInt(arenaUnlockedShownKey, (value) ? 1 : 0);
        PlayerPrefs.Save();
    }
    #endregion

    #region funfacts

    private static readonly string FACTS_FILENAME = "FactsCombined";
    /// <summary>
    /// Loaded on the first GetRandomFunFact call and kept for the rest of the session.
    /// </summary>
    private static List<FunFact> funFactList = null;

    /// <summary>
    /// JsonUtility handles objects, not a bare top-level array, so the facts array sits in this
    /// wrapper's field.
    /// </summary>
    [System.Serializable]
    public class FunFactSerialWrapper
    {
        public FunFactSerialWrapper(List<FunFact> list)
        {
            facts = list.ToArray();
        }

        public List<FunFact> GetList()
        {
            return new List<FunFact>(facts);
        }

        public FunFact[] facts;
    }


    /// <summary>
    /// A missing resource produces a one-element list holding a default FunFact, so
    /// GetRandomFunFact has an entry to return.
    /// </summary>
    private static void ReadFunFactList()
    {
        TextAsset textAsset = Resources.Load(FACTS_FILENAME) as TextAsset;
        if (textAsset == null) {
            funFactList = new List<FunFact>();
            funFactList.Add(new FunFact());
            return;
        }
        string dataAsJsonString = textAsset.text;
        FunFactSerialWrapper factWrapper = JsonUtility.FromJson<FunFactSerialWrapper>(dataAsJsonString);
        Data.funFactList = factWrapper.GetList();
    }

    public static FunFact GetRandomFunFact()
    {
        if(funFactList == null)
        {
            ReadFunFactList();
        }

        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Count - 1.
        return funFactList[UnityEngine.Random.Range(0, funFactList.Count)];
    }
    #endregion

    #region profile

     
    private static string firstTutorialKey = "FirstTutorial";


    /// <summary>
    /// Only a stored 1 counts as finished; a missing key means not finished.
    /// </summary>
    public static bool GetFirstTutorialFinished()
    {
        if (PlayerPrefs.GetInt(firstTutorialKey, 0) == 1)
        {
            return true;
        }
        return false;
    }

    public static void SetFirstTutorialFinished(bool value)
    {
        PlayerPrefs.SetInt(firstTutorialKey, (value) ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Profile counters, each read with a default of 0.
    /// </summary>
    private static readonly string CARROT_KEY = "PROF_CARROT";
    private static readonly string RESPAWN_KEY = "PROF_RESPAWN";
    private static readonly string DEATHS_KEY = "PROF_DEATH";

    public static int GetCarrots()
    {
        return PlayerPrefs.GetInt(CARROT_KEY, 0);
    }

    public static void SetCarrots(int value)
    {
        PlayerPrefs.SetInt(CARROT_KEY, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Read-modify-write through SetCarrots, which also saves; the respawn and death counters below
    /// follow the same pattern.
    /// </summary>
    public static void IncrementCarrots()
    {
        SetCarrots(GetCarrots() + 1);
    }

    public static int GetRespawn()
    {
        return PlayerPrefs.GetInt(RESPAWN_KEY, 0);
    }

    public static void SetRespawn(int value)
    {
        PlayerPrefs.SetInt(RESPAWN_KEY, value);
        PlayerPrefs.Save();
    }

    public static void IncrementRespawn()
    {
        SetRespawn(GetRespawn() + 1);
    }

    public static int GetDeaths()
    {
        return PlayerPrefs.GetInt(DEATHS_KEY, 0);
    }

    public static void SetDeaths(int value)
    {
        PlayerPrefs.SetInt(DEATHS_KEY, value);
        PlayerPrefs.Save();
    }

    public static void IncrementDeaths()
    {
        SetDeaths(GetDeaths() + 1);
    }
    #endregion


    #region dynamicdata


    /// <summary>
    /// Subfolder of Application.persistentDataPath holding one JSON file per level.
    /// </summary>
    private static readonly string DYNAMIC_DATA_FOLDER = "/LevelDynamicData/";
    private static List<LevelDynamicData> levelDynamicDataList = null;

    /// <summary>
    /// Levels in this list get isCutscene forced to true whenever their dynamic data is read or
    /// written.
    /// </summary>
    public static List<string> cutsceneNames = new List<string> { "cut_reveal", "cut_intro", "cut_outro", "0_tutorial" };

    public static string allLevelsBundleName = "alllevels.unity3d";


    // check if folder exists, if not create it
    private static void CacheLevelDynamicDataList()
    {
        // Runs on every call; Directory.CreateDirectory does nothing if the folder already exists.
        // The list itself is read only while the cache is null.
        SetupFolder(DYNAMIC_DATA_FOLDER);
        if (levelDynamicDataList == null)
        {
            ReadLevelDynamicDataList();
        }
    }

    private static void SetupFolder(string folderName)
    {
        string path = Application.persistentDataPath + folderName;
        Directory.CreateDirectory(path);
    }

    private static string GetDynamicFolder()
    {
        return Application.persistentDataPath + DYNAMIC_DATA_FOLDER;
    }

    /// <summary>
    /// Builds folder + levelName + ".json", or "(alt).json" while progress is deleted. For example,
    /// "castle_1" maps to ".../LevelDynamicData/castle_1(alt).json" after DeleteProgress, which
    /// keeps the reset data apart from the original files.
    /// </summary>
    private static string GetDynamicFileName(string levelName)
    {
        string str = ".json";
        if (GetProgressDeleted())
        {
            str = "(alt)" + str;
        }
        return GetDynamicFolder() + levelName + str;
    }

    /// <summary>
    /// Null entries and entries with empty names are skipped. Cutscene names get isCutscene set
    /// before serializing, and the whole file is overwritten.
    /// </summary>
    private static void WriteDynamicLevelData(LevelDynamicData inLevelDynamicData)
    {
        if (inLevelDynamicData == null || string.IsNullOrEmpty(inLevelDynamicData.levelName))
        {
            return;
        }

        if (cutsceneNames.Contains(inLevelDynamicData.levelName))
        {
            inLevelDynamicData.isCutscene = true;
        }

        string fileName = GetDynamicFileName(inLevelDynamicData.levelName);
        string dataAsJsonString = JsonUtility.ToJson(inLevelDynamicData);

        File.WriteAllText(fileName, dataAsJsonString);
    }

    /// <summary>
    /// Returns null when the file does not exist; otherwise the whole file is parsed as one
    /// LevelDynamicData.
    /// </summary>
    private static LevelDynamicData ReadLevelDynamicData(string fileName)
    {
        if (System.IO.File.Exists(fileName))
        {
            string jsonFileString = System.IO.File.ReadAllText(fileName);
            LevelDynamicData dynamicLevelDataEntry = JsonUtility.FromJson<LevelDynamicData>(jsonFileString);
            return dynamicLevelDataEntry;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Goes through GetLevelDynamicData, so levels without data get an entry created, then unlocked
    /// and written.
    /// </summary>
    public static void UnlockAllLevels()
    {
        foreach (LevelDataEntry levelDataEntry in Data.GetLevelDataList())
        {
            LevelDynamicData levelDynamicData = Data.GetLevelDynamicData(levelDataEntry);
            levelDynamicData.locked = false;

            UpdateDynamicData(levelDynamicData);
        }
    }

    /// <summary>
    /// Resets every listed level in place, then unlocks again the levels LevelNeedsBeUnlockedAlways
    /// names. Writes go to whichever file set GetProgressDeleted currently selects.
    /// </summary>
    public static void DeleteAllLevelData()
    {
        foreach (LevelDataEntry levelDataEntry in Data.GetLevelDataList())
        {
            LevelDynamicData levelDynamicData = Data.GetLevelDynamicData(levelDataEntry);

            levelDynamicData.ResetAllData();

            if (LevelNeedsBeUnlockedAlways(levelDataEntry))
            {
                levelDynamicData.locked = false;
            }

            UpdateDynamicData(levelDynamicData);
        }
    }

    /// <summary>
    /// Held only in this static field, so it starts false whenever the class loads and the normal
    /// file set is used.
    /// </summary>
    private static bool progressDeleted = false;

    private static void SetProgressDeleted(bool value)
    {
        progressDeleted = value;
    }

    public static bool GetProgressDeleted()
    {
        return progressDeleted;
    }

    /// <summary>
    /// The flag must be set before the reset, so that DeleteAllLevelData writes its cleared data to
    /// the "(alt)" files and leaves the original files intact for UndoProgressDeleted.
    /// </summary>
    public static void DeleteProgress()
    {
        SetProgressDeleted(true);
        DeleteAllLevelData();
    }

    /// <summary>
    /// Clears the flag first, then rebuilds the cache from the original files, discarding the
    /// in-memory reset state.
    /// </summary>
    public static void UndoProgressDeleted()
    {
        SetProgressDeleted(false);
        ReadLevelDynamicDataList();
    }

    /// <summary>
    /// The first two entries of world 0 (indices 0 and 1) are always unlocked.
    /// </summary>
    public static bool LevelNeedsBeUnlockedAlways(LevelDataEntry levelData)
    {
        if ((levelData.worldNumber == 0 && levelData.worldIndex == 0) || (levelData.worldNumber == 0 && levelData.worldIndex == 1))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the cache in catalogue order from GetLevelDataList, so only valid entries get
    /// dynamic data. An existing file is read, given the always-unlocked and cutscene flags where
    /// they apply, and rewritten. A missing file becomes a new entry with the same flags and is
    /// written immediately.
    /// </summary>
    private static void ReadLevelDynamicDataList()
    {
        levelDynamicDataList = new List<LevelDynamicData>();

        foreach (LevelDataEntry levelEntry in Data.GetLevelDataList())
        {
            string fileName = GetDynamicFileName(levelEntry.levelName);

            LevelDynamicData levelData = Data.ReadLevelDynamicData(fileName);

            if (levelData != null)
            {
                if (LevelNeedsBeUnlockedAlways(levelEntry))
                {
                    levelData.locked = false;
                    WriteDynamicLevelData(levelData);
                }

                if (Data.cutsceneNames.Contains(levelEntry.levelName))
                {
                    levelData.isCutscene = true;
                    WriteDynamicLevelData(levelData);
                }

                levelDynamicDataList.Add(levelData);
            }
            else
            {
                LevelDynamicData levelData2 = new LevelDynamicData(levelEntry.levelName);

                if (LevelNeedsBeUnlockedAlways(levelEntry))
                {
                    levelData2.locked = false;
                }

                if (Data.cutsceneNames.Contains(levelEntry.levelName))
                {
                    levelData2.isCutscene = true;
                }

                WriteDynamicLevelData(levelData2);


                levelDynamicDataList.Add(levelData2);
            }
        }
    }

    /// <summary>
    /// Merges the server player's levels into the local cache. The server run record replaces the
    /// local one when there is none locally or the server winTime is lower: local 12.5 vs server 10
    /// takes the server run, while local 9 vs server 10 keeps the local one. Stars are OR-merged
    /// per star, the level is unlocked, and the file is rewritten. Unknown names get a new entry,
    /// and afterLevelUpdates fires once at the end.
    /// </summary>
    public static void UpdateLevelDynamicDataListWithNetworkData(NetworkUser player)
    {
        CacheLevelDynamicDataList();

        foreach (NetworkLevelBase level in player.Levels)
        {

            LevelDynamicData foundLevel = levelDynamicDataList.FirstOrDefault(x => x.levelName == level.name);

            if (foundLevel != null)
            {
                if (foundLevel.networkLevelBase == null || string.IsNullOrEmpty(foundLevel.networkLevelBase.name) || foundLevel.networkLevelBase.winTime > level.winTime)
                {
                    foundLevel.networkLevelBase = level;
                }

                foundLevel.levelStars = new LevelStars(level.star1 || foundLevel.levelStars.star1ParTime, level.star2 || foundLevel.levelStars.star2Coins, level.star3 || foundLevel.levelStars.star3NoRespawn);
                foundLevel.locked = false;
                UpdateDynamicData(foundLevel);
            }
            else
            { // should never really happen but..
                foundLevel = new LevelDynamicData(level.name);
                foundLevel.networkLevelBase = level;
                foundLevel.levelStars = new LevelStars(level.star1, level.star2, level.star3);
                foundLevel.locked = false;
                UpdateDynamicData(foundLevel);
                levelDynamicDataList.Add(foundLevel);
            }
        }

        if (afterLevelUpdates != null)
        {
            afterLevelUpdates();
        }
    }

    /// <summary>
    /// Optional callback invoked once after each UpdateLevelDynamicDataListWithNetworkData pass.
    /// </summary>
    public static Action afterLevelUpdates;

    /// <summary>
    /// Progress counters for UpdateNetworkWithDynamicData. The first counts non-cutscene levels
    /// considered; the second counts levels settled, and it rises later as server callbacks arrive.
    /// </summary>
    public static int networkNumberOfUpdates = 0;
    public static int networkNumberOfUpdated = 0;

    /// <summary>
    /// Pushes local runs to the server, skipping cutscenes. A level is sent through CreateGame when
    /// the server has it and the local winTime is strictly lower, or when the server lacks it and a
    /// named local run exists. Every other level is counted as settled at once. Each CreateGame
    /// callback increments the settled count whether or not err is set.
    /// </summary>
    public static void UpdateNetworkWithDynamicData(NetworkUser player)
    {
        networkNumberOfUpdates = 0;
        networkNumberOfUpdated = 0;

        foreach (LevelDynamicData dynData in levelDynamicDataList)
        {
            if (dynData.isCutscene)
                continue;

            networkNumberOfUpdates++;
            NetworkLevelBase foundLevel = player.Levels.FirstOrDefault(x => x.name == dynData.levelName);
            if (foundLevel != null)
            {
                if (dynData.networkLevelBase != null && !string.IsNullOrEmpty(dynData.networkLevelBase.name))
                {
                    if (dynData.networkLevelBase.winTime < foundLevel.winTime)
                    {
                        Debug.Log("Faster offline with: " + dynData.levelName);
                        SingletonBase<RabbitNetworkManager>.Instance.CreateGame(dynData.networkLevelBase, (string err, object result) =>
                        {
                            Debug.Log("Saved " + dynData.levelName + " to server");
                            networkNumberOfUpdated++;
                        });
                    }
                    else
                    {
                        networkNumberOfUpdated++;
                    }
                }
                else
                {
                    networkNumberOfUpdated++;
                }

            }
            else
            {
                if (dynData.networkLevelBase != null && !string.IsNullOrEmpty(dynData.networkLevelBase.name))
                {
                    Debug.Log("Need to update online with: " + dynData.levelName);
                    SingletonBase<RabbitNetworkManager>.Instance.CreateGame(dynData.networkLevelBase, (string err, object result) =>
                    {
                        Debug.Log("Saved " + dynData.levelName + " to server");
                        networkNumberOfUpdated++;
                    });
                }
                else {
                    networkNumberOfUpdated++;
                }

            }
        }
        // With nothing to consider, both counters are set to 1 so the total is nonzero and already
        // matches the settled count.
        if (networkNumberOfUpdates == 0) {
            networkNumberOfUpdates = 1;
            networkNumberOfUpdated = 1;
        }
    }

    /// <summary>
    /// Makes sure the cache exists, then writes only the file. The entry is not added to the cache
    /// here, so callers normally pass an object obtained from GetLevelDynamicData.
    /// </summary>
    public static void UpdateDynamicData(LevelDynamicData entryToUpdate)
    {
        CacheLevelDynamicDataList();
        WriteDynamicLevelData(entryToUpdate);
    }

    /// <summary>
    /// Looks up the cached entry by name. An unknown name gets a new entry that is written to disk
    /// and added to the cache, so the result is never null.
    /// </summary>
    public static LevelDynamicData GetLevelDynamicData(string levelName)
    {
        CacheLevelDynamicDataList();
        LevelDynamicData found = levelDynamicDataList.FirstOrDefault(x => x.levelName == levelName);
        if (found == null)
        {
            found = new LevelDynamicData(levelName);
            UpdateDynamicData(found);
            levelDynamicDataList.Add(found);
        }
        return found;
    }

    /// <summary>
    /// A null entry is mapped to the empty-name record, which is created and written on first use
    /// like any other name.
    /// </summary>
    public static LevelDynamicData GetLevelDynamicData(LevelDataEntry levelData)
    {
        CacheLevelDynamicDataList();
        if (levelData == null)
        {
            return GetLevelDynamicData(string.Empty);
        }
        return GetLevelDynamicData(levelData.levelName);
    }
    #endregion

    #region leveldata

    // contains the levelList data, name, worldnumber, indexnumber

    private static readonly string LEVEL_DATA_FILENAME = "LevelDataList";

    /// <summary>
    /// JsonUtility wrapper for the level catalogue, since a bare list cannot be the JSON root.
    /// </summary>
    public class LevelDataListSerialWrapper
    {


        public LevelDataListSerialWrapper(List<LevelDataEntry> list)
        {
            levelSelectArray = list.ToArray();
        }

        public List<LevelDataEntry> GetList()
        {
            return new List<LevelDataEntry>(levelSelectArray);
        }

        public LevelDataEntry[] levelSelectArray;
    }

    public class LevelDynamicDataListSerialWrapper
    {
        public LevelDynamicDataListSerialWrapper(List<LevelDynamicData> list)
        {
            levelSelectArray = list.ToArray();
        }

        public List<LevelDynamicData> GetList()
        {
            return new List<LevelDynamicData>(levelSelectArray);
        }

        public LevelDynamicData[] levelSelectArray;
    }


    /// <summary>
    /// Catalogue cache, still including placeholder entries; null until first read.
    /// </summary>
    private static List<LevelDataEntry> levelDataList = null;

    /// <summary>
    /// Replaces the cache directly, then writes the JSON into the Resources folder under
    /// Application.dataPath, the same asset ReadLevelDataList later loads by name.
    /// </summary>
    public static void WriteLevelDataList(List<LevelDataEntry> inLevelSelectList)
    {
        levelDataList = inLevelSelectList;
        string dataAsJsonString = JsonUtility.ToJson(new LevelDataListSerialWrapper(inLevelSelectList));
        Debug.Log(LEVEL_DATA_FILENAME + " JSON written.");
        string fileName = Application.dataPath + "/Resources/" + LEVEL_DATA_FILENAME + ".json";
        File.WriteAllText(fileName, dataAsJsonString);
    }

    private static void CheckLevelDataList()
    {
        if (levelDataList == null)
        {
            ReadLevelDataList();
        }
    }

    /// <summary>
    /// A missing asset yields an empty catalogue rather than null.
    /// </summary>
    private static void ReadLevelDataList()
    {
        TextAsset textAsset = Resources.Load(LEVEL_DATA_FILENAME) as TextAsset;
        if (textAsset == null)
        {
            levelDataList = new List<LevelDataEntry>();
            return;
        }
        string dataAsJsonString = textAsset.text;
        LevelDataListSerialWrapper levelSelectList = JsonUtility.FromJson<LevelDataListSerialWrapper>(dataAsJsonString);
        Data.levelDataList = levelSelectList.GetList();
    }

    /// <summary>
    /// Returns a new list holding only entries with a name and with both world coordinates not -1.
    /// Callers can change the list without touching the cache.
    /// </summary>
    public static List<LevelDataEntry> GetLevelDataList()
    {
        CheckLevelDataList();
        return new List<LevelDataEntry>(levelDataList.Where(x => !string.IsNullOrEmpty(x.levelName) && x.worldNumber != -1 && x.worldIndex != -1));
    }

    /// <summary>
    /// Searches the unfiltered catalogue, so placeholder entries can match; null when none does.
    /// </summary>
    public static LevelDataEntry GetLevelDataEntry(int currentWorldNumber, int currentWorldIndex)
    {
        CheckLevelDataList();
        LevelDataEntry levelDataEntry = levelDataList.FirstOrDefault(x => x.worldNumber == currentWorldNumber && x.worldIndex == currentWorldIndex);
        return levelDataEntry;
    }

    public static LevelDataEntry GetLevelDataEntry(string levelName)
    {
        CheckLevelDataList();
        LevelDataEntry levelDataEntry = levelDataList.FirstOrDefault(x => x.levelName == levelName);
        return levelDataEntry;
    }

    /// <summary>
    /// Matches on scene path. With emptyIfNone, a miss returns an empty entry at (-1, -1) instead
    /// of null.
    /// </summary>
    public static LevelDataEntry GetLevelDataEntryFromPath(string inPath, bool emptyIfNone = false)
    {
        CheckLevelDataList();

        LevelDataEntry found = levelDataList.FirstOrDefault(x => x.scenePath == inPath);

        if (found == null)
        {
            if (emptyIfNone)
            {
                found = Data.GetEmptyLevelDataEntry(-1, -1);
            }
        }

        return found;
    }

    /// <summary>
    /// Counts distinct world numbers other than -1, e.g. worlds 0, 0, 1, 2, -1 give 3.
    /// </summary>
    public static int GetNumberOfWorlds()
    {
        CheckLevelDataList();
        int count = levelDataList.Where(x => x.worldNumber != -1).Select(x => x.worldNumber).Distinct().Count();
        return count;
    }

    /// <summary>
    /// Counts named entries in the world, whatever their index.
    /// </summary>
    public static int GetNumberOfLevelsInWorld(int worldNumber)
    {
        CheckLevelDataList();
        int count = levelDataList.Where(x => (x.worldNumber == worldNumber && x.levelName != string.Empty)).Count();
        return count;
    }

    /// <summary>
    /// Matches the active scene's path. On a miss, the preload scene gets an empty entry; any other
    /// scene logs an error and gets null.
    /// </summary>
    public static LevelDataEntry GetCurrentLevelData()
    {
        CheckLevelDataList();
        LevelDataEntry found = levelDataList.FirstOrDefault(x => x.scenePath == UnityEngine.SceneManagement.SceneManager.GetActiveScene().path);
        if (found == null)
        {
            if (LevelLifecycleManager.IsThisPreload())
            {
                return GetEmptyLevelDataEntry();
            }
            Debug.LogError("GetCurrentData did not find current data, returning empty LevelData");
        }
        return found;
    }

    /// <summary>
    /// The first entry of the raw catalogue, whether or not it is valid.
    /// </summary>
    public static LevelDataEntry GetMainMenuLevelData()
    {
        return levelDataList.FirstOrDefault();

    }

    /// <summary>
    /// Dispatches on the request's NewScene value: next level after the current one, the current
    /// one, the main menu entry, or an exact world/index match in the raw catalogue. Any other
    /// value yields null.
    /// </summary>
    public static LevelDataEntry GetLevelDataFromNewLevelRequest(NewLevelRequest req)
    {
        CheckLevelDataList();
        LevelDataEntry current = Data.GetCurrentLevelData();
        if (req.newScene == NewScene.NextLevel)
        {
            return Data.GetNextLevelData(current);
        }
        else if (req.newScene == NewScene.Current)
        {
            return current;
        }
        else if (req.newScene == NewScene.MainMenu)
        {
            return GetMainMenuLevelData();
        }
        else if (req.newScene == NewScene.SpecificLevel)
        {
            return levelDataList.FirstOrDefault(x => x.worldNumber == req.specificWorldNumber && x.worldIndex == req.specificWorldIndex);
        }
        return null; // should never happen
    }

    public static LevelDataEntry GetNextLevelData(LevelDataEntry inLevelData)
    {
        return GetNextLevelData(inLevelData.worldNumber, inLevelData.worldIndex);
    }

    /// <summary>
    /// Returns null when the coordinates are not in the catalogue. Otherwise it steps forward from
    /// the current index, wrapping modulo Count and skipping invalid entries. Example: for [A(0,0),
    /// placeholder, B(0,1)], starting at B (index 2) gives 3 % 3 = 0, so A is returned.
    /// </summary>
    public static LevelDataEntry GetNextLevelData(int currentWorldNumber, int currentWorldIndex)
    {


        CheckLevelDataList();
        LevelDataEntry currentLevelDataEntry = levelDataList.FirstOrDefault(x => x.worldNumber == currentWorldNumber && x.worldIndex == currentWorldIndex);


        if (currentLevelDataEntry == null)
        {
            return null;
        }
        int currentIndex = levelDataList.IndexOf(currentLevelDataEntry);

        while (true)
        {
            currentIndex++;

            if (IsLevelDataValid(levelDataList[currentIndex % levelDataList.Count]))
            {
                break;
            }
        }
        LevelDataEntry nextLevel = levelDataList[currentIndex % levelDataList.Count];
        return nextLevel;
    }

    public static LevelDataEntry GetPrevLevelData(LevelDataEntry inLevelData)
    {
        return GetPrevLevelData(inLevelData.worldNumber, inLevelData.worldIndex);
    }

    /// <summary>
    /// Mirror of GetNextLevelData, stepping backwards. Example: for [A(0,0), placeholder, B(0,1)],
    /// starting at A, index 0 + 3 = 3 drops to 2, B is valid, and it is returned.
    /// </summary>
    public static LevelDataEntry GetPrevLevelData(int currentWorldNumber, int currentWorldIndex)
    {


        CheckLevelDataList();
        LevelDataEntry currentLevelDataEntry = levelDataList.FirstOrDefault(x => x.worldNumber == currentWorldNumber && x.worldIndex == currentWorldIndex);


        if (currentLevelDataEntry == null)
        {
            return null;
        }

        // offset by the list count so the modulo never sees a negative index
        int currentIndex = levelDataList.IndexOf(currentLevelDataEntry) + levelDataList.Count;

        while (true)
        {
            currentIndex--;

            if (IsLevelDataValid(levelDataList[currentIndex % levelDataList.Count]))
            {
                break;
            }
        }
        LevelDataEntry prevLevelData = levelDataList[currentIndex % levelDataList.Count];
        return prevLevelData;
    }

    /// <summary>
    /// An entry is a placeholder if its name is empty or either world coordinate is -1.
    /// </summary>
    private static bool IsLevelDataValid(LevelDataEntry levelData)
    {
        if (levelData.levelName == string.Empty || levelData.worldNumber == -1 || levelData.worldIndex == -1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Builds an entry with empty strings and zeroed values at the given coordinates, (-1, -1) by
    /// default, which IsLevelDataValid treats as a placeholder.
    /// </summary>
    public static LevelDataEntry GetEmptyLevelDataEntry(int inWorldNumber = -1, int inWorldIndex = -1)
    {
        LevelDataEntry levelData = new LevelDataEntry(string.Empty, string.Empty, string.Empty, 0, false, WinCondition.CarrotPickup, "", true, inWorldNumber, inWorldIndex, false, false, 0f, 0f, null);
        return levelData;
    }

    /// <summary>
    /// Named entries of one world only; GetLevelsInWorldAll below also keeps the unnamed slots.
    /// </summary>
    public static List<LevelDataEntry> GetLevelsInWorldNoEmpty(int worldNumber)
    {
        CheckLevelDataList();
        IEnumerable<LevelDataEntry> levelList = levelDataList.Where(x => (x.worldNumber == worldNumber && x.levelName != string.Empty));
        return new List<LevelDataEntry>(levelList);
    }

    public static List<LevelDataEntry> GetLevelsInWorldAll(int worldNumber)
    {
        CheckLevelDataList();
        IEnumerable<LevelDataEntry> levelList = levelDataList.Where(x => (x.worldNumber == worldNumber));
        return new List<LevelDataEntry>(levelList);
    }

    /// <summary>
    /// Scans from the end of the catalogue for the entry whose wrap-around successor is world 0
    /// index 0. Index 0 itself is never tested: if nothing matches, the loop stops there and
    /// returns that entry.
    /// </summary>
    public static LevelDataEntry GetLastLevelData()
    {
        CheckLevelDataList();

        int idx = levelDataList.Count - 1;

        for (; idx > 0; idx--)
        {
            if (IsThisLastLevel(levelDataList[idx]))
            {
                break;
            }
        }

        return levelDataList[idx];
    }

    /// <summary>
    /// First entry at world 0 index 0, or null if the catalogue has none.
    /// </summary>
    public static LevelDataEntry GetFirstLevelData()
    {
        CheckLevelDataList();

        foreach (LevelDataEntry l in levelDataList) {
            if (IsThisFirstLevel(l)) {
                return l;
            }
        }

        return null;
    }

    /// <summary>
    /// The last level is defined as the one whose next valid level, after wrapping, is world 0
    /// index 0.
    /// </summary>
    public static bool IsThisLastLevel(LevelDataEntry levelData)
    {
        var result = GetNextLevelData(levelData);

        return IsThisFirstLevel(result);
    }

    public static bool IsThisFirstLevel(LevelDataEntry levelData)
    {
        if (levelData.worldIndex == 0 && levelData.worldNumber == 0)
        {
            return true;
        }
        return false;
    }

    public static bool IsNextLevelLocked(LevelDataEntry levelData)
    {
        return IsNextLevelLocked(levelData.worldNumber, levelData.worldIndex);
    }

    /// <summary>
    /// Unknown coordinates give a null next level, which reports as not locked. The lookup can
    /// create dynamic data for the next level.
    /// </summary>
    public static bool IsNextLevelLocked(int worldNumber, int worldIndex)
    {
        LevelDataEntry levelData = Data.GetNextLevelData(worldNumber, worldIndex);
        if (levelData == null)
        {
            return false; // HACKETY
        }
        LevelDynamicData levelDynamicData = Data.GetLevelDynamicData(levelData.levelName);
        return levelDynamicData.locked;
    }

    public static bool IsPrevLevelLocked(LevelDataEntry levelData)
    {
        return IsPrevLevelLocked(levelData.worldNumber, levelData.worldIndex);
    }

    /// <summary>
    /// Same as IsNextLevelLocked but for the previous valid level, with the same null handling.
    /// </summary>
    public static bool IsPrevLevelLocked(int worldNumber, int worldIndex)
    {
        LevelDataEntry levelData = Data.GetPrevLevelData(worldNumber, worldIndex);
        if (levelData == null)
        {
            return false; // HACKETY
        }
        LevelDynamicData levelDynamicData = Data.GetLevelDynamicData(levelData.levelName);
        return levelDynamicData.locked;
    }

    /// <summary>
    /// Numbers the valid levels in catalogue order, skipping cutscenes other than "0_tutorial".
    /// Cutscenes other than "0_tutorial" get -1 themselves, as does any entry not found by Equals
    /// in GetLevelDataList. Example: [cut_intro, 0_tutorial, L1, cut_reveal, L2] gives -1, 0, 1,
    /// -1, 2.
    /// </summary>
    public static int GetLevelOrdinalNumber(LevelDataEntry inLevel)
    {
        if (inLevel == null)
        {
            Debug.LogError("GetLeveOrdinalNumber got NULL, returning -1.");
            return -1;
        }

        List<LevelDataEntry> levelList = GetLevelDataList();
        int counter = -1;

        LevelDynamicData ldd = GetLevelDynamicData(inLevel);
        if (ldd != null && ldd.isCutscene && ldd.levelName != "0_tutorial") // messy, but makes tutorial get a -1 levelNumber level (off shop)
            return -1;

        foreach (LevelDataEntry currLevel in levelList)
        {
            // skip cutscenes in the middle because they have no ordinal number

            ldd = GetLevelDynamicData(currLevel);
            if (ldd != null && ldd.isCutscene && ldd.levelName != "0_tutorial") // messy, but makes tutorial get a -1 levelNumber level (off shop)
                continue;

            if (inLevel.Equals(currLevel))
            {
                return counter + 1;
            }

            counter++;
        }

        return -1;
    }

    #endregion

    #region playerdeaths

    /// <summary>
    /// These keys are separate from the PROF_DEATH profile counter, so two death counts are stored
    /// independently.
    /// </summary>
    private static readonly string playerDeathCountKey = "PlayerDeathsCount";
    private static readonly string playerDeathAchievedKey = "PlayerDeathsCountAchieved";

    public static void SetPlayerDeathCount(int newCount)
    {
        Debug.Log("setting new deathcount:" + newCount);
        PlayerPrefs.SetInt(playerDeathCountKey, newCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The delta may be negative; the sum is written back and saved.
    /// </summary>
    public static void ModifyPlayerDeathCount(int d)
    {
        SetPlayerDeathCount(GetPlayerDeathCount() + d);
    }

    public static int GetPlayerDeathCount()
    {
        return PlayerPrefs.GetInt(playerDeathCountKey, 0);
    }

    public static bool GetPlayerDeathAchieved()
    {
        // Stored as 0 or 1; a missing key reads as not achieved.
        return Convert.ToBoolean(PlayerPrefs.GetInt(playerDeathAchievedKey, 0));
    }

    public static void SetPlayerDeathAchieved(bool value)
    {
        PlayerPrefs.SetInt(playerDeathAchievedKey, (value) ? 1 : 0);
        PlayerPrefs.Save();
    }

    #endregion
}
