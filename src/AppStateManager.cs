/*
 * Holds the app's in-memory game state in one singleton: inventory, levels, level plays, arenas,
 * user, skins, rewards, products, experience, challenges, settings and notifications. Init builds
 * fresh parts, and LoadAppState then swaps in the user, level plays, inventory, arenas and skins
 * read from a binary file. Each Set method that changes one of those persisted parts writes the
 * file again through SaveAppState. Update polls once per second of real time and raises the static
 * arena-start, arena-end and daily events from a cached descriptor of the current arena. It also
 * turns loot box weights from the server into per-box reward chances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppStateManager : SingletonBase<AppStateManager>
{
    /// <summary>
    /// Written into each saved file. LoadAppState deletes any file whose stored version differs, so
    /// raising this number discards saved state from older builds.
    /// </summary>
    private static int APP_STATE_VERSION = 13;
    private StateInventory inventory;
    private StateLevelList levels;
    private StateLevelPlayList levelPlayList;
    private StateArenaList arenas;
    private StateUser user;
    private StateUserSkinList skinList;
    private StateTemporary stateTemporary;
    private StateRewardList rewardList;
    private StateExperienceList experienceList;
    private StateProductList productList;
    private StateUserChallengeList challengeList;
    private StateSettingsList settingsList;
    private StateNotificationList notificationList;

    /// <summary>
    /// Last box response passed to CalculateBoxRewardChances.
    /// </summary>
    public ApiStructures.BoxResponse boxResponse;

    public List<BoxRewardChances> boxChances = new List<BoxRewardChances>();

    /// <summary>
    /// For one box type, the largest share of loot weight that goes to each reward kind, as a
    /// fraction between 0 and 1, plus the box's item count.
    /// </summary>
    public class BoxRewardChances
    {
        public StateBoxType boxType;
        public float heliumChance;
        public float ticketChance;
        public float goldChance;
        public float shardChance;
        public int itemCount;
    }

    /// <summary>
    /// Stores the response and appends one chance record per box to boxChances, then logs every
    /// record in the list, including records added by earlier calls.
    /// </summary>
    public void CalculateBoxRewardChances(ApiStructures.BoxResponse inBoxes)
    {
        boxResponse = inBoxes;

        // calculate chances for each box type
        if (boxResponse.boxes.Length > 0)
        {
            foreach (ApiStructures.LootBox box in boxResponse.boxes)
            {
                CalculateBoxChance(box);
            }
        }

        // log it
        foreach (BoxRewardChances chance in boxChances)
        {
            Debug.Log(string.Format("box_chance: {0} - h: {1}, g: {2}, s: {3}, t: {4}", chance.boxType, chance.heliumChance, chance.goldChance, chance.shardChance, chance.ticketChance));
        }
    }

    /// <summary>
    /// For each item slot of the box, each chance is that item's weight for the reward kind divided
    /// by the item's total weight, and the record keeps the highest value over all items. Example:
    /// item 1 has gold 30 and skin 70 (gold 0.3), item 2 has gold 50 and helium 50 (gold 0.5), so
    /// goldChance ends at 0.5.
    /// </summary>
    private void CalculateBoxChance(ApiStructures.LootBox box)
    {
        // create BoxRewardChances record
        BoxRewardChances chances = new BoxRewardChances();

        // fill box type
        chances.boxType = StateUserBox.GetTypeFromString(box.type);
        chances.itemCount = box.item_count;

        // for each item keys
        // fill weights
        foreach (ApiStructures.LootBoxItem item in box.box_items)
        {
            int total = 0;
            int skin = 0;
            int helium = 0;
            int gold = 0;
            int ticket = 0;

            // for each loot, sum the weight
            foreach (ApiStructures.LootBoxItemsLoot loot in item.loots)
            {
                // sum total
                total += loot.weight;

                // sum total rewardables
                StateCurrencyType type = StateCurrency.GetTypeFromString(loot.rewarded_currency_type);
                // Currency type takes precedence. A loot counts as a skin shard only when its
                // currency matches none of the three cases and it names a skin id above zero; any
                // other loot adds only to the total.
                bool isSkin = loot.rewarded_skin_id > 0;
                switch (type)
                {
                    case StateCurrencyType.ArenaTicket:
                        ticket += loot.weight;
                        break;
                    case StateCurrencyType.Hard:
                        helium += loot.weight;
                        break;
                    case StateCurrencyType.Soft:
                        gold += loot.weight;
                        break;
                    default:
                        if (isSkin)
                        {
                            skin += loot.weight;
                        }
                        break;
                }
            }

            // fill chance record
            chances.goldChance = Mathf.Max(chances.goldChance, (float)gold / (float)total);
            chances.heliumChance = Mathf.Max(chances.heliumChance, (float)helium / (float)total);
            chances.ticketChance = Mathf.Max(chances.ticketChance, (float)ticket / (float)total);
            chances.shardChance = Mathf.Max(chances.shardChance, (float)skin / (float)total);

        }

        // add to list
        boxChances.Add(chances);
    }


    ///
    /// APP STATE
    /// PERSISTENT
    ///

    private string appStateFilePath
    {
        // Picks the file by server flags, with production checked first, so each server keeps a
        // separate saved state. The setter ignores assignments.
        get
        {
            if (ZenririoNetwork.PRODUCTION_SERVER)
            {
                return Application.persistentDataPath + "/appstate.prod.sris";
            }
            else if (ZenririoNetwork.EDGE_SERVER)
            {
                return Application.persistentDataPath + "/appstate.edge.sris";
            }
            else
            {
                return Application.persistentDataPath + "/appstate.sris";
            }
        }
        set { }
    }

    /// events
    public static event Action<StateArena> OnArenaStart;
    public static event Action<StateArena> OnArenaEnd;
    public static event Action OnDaily;

    /// <summary>
    /// Also gates the debug helpers here and in the state list classes.
    /// </summary>
    public static bool DEBUG_MODE = false;

    /// <summary>
    /// Creates every state part and calls Init on each one except the user. LoadAppState only
    /// replaces the parts present in the file, so it relies on these objects already existing.
    /// </summary>
    public void Init()
    {
        inventory = new StateInventory();
        levels = new StateLevelList();
        levelPlayList = new StateLevelPlayList();
        arenas = new StateArenaList();
        user = new StateUser();
        skinList = new StateUserSkinList();
        stateTemporary = new StateTemporary();
        rewardList = new StateRewardList();
        productList = new StateProductList();
        experienceList = new StateExperienceList();
        challengeList = new StateUserChallengeList();
        settingsList = new StateSettingsList();
        notificationList = new StateNotificationList();

        inventory.Init();
        levels.Init();
        levelPlayList.Init();
        arenas.Init();
        skinList.Init();
        stateTemporary.Init();
        rewardList.Init();
        productList.Init();
        experienceList.Init();
        challengeList.Init();
        settingsList.Init();
        notificationList.Init();
    }

    public string GetApiToken()
    {
        return user.device.apiToken;
    }

    public StateInventory GetInventory()
    {
        return inventory;
    }

    /// <summary>
    /// ARENAS
    /// </summary>
    private StateArenaDescriptor sar;

    /// <summary>
    /// TIME STUFF
    /// </summary>
    private DateTime currentTime;

    float lastChecked;
    bool firstTimeCheck;
    float lastDailyChecked;

    /// <summary>
    /// Id of the arena that sar was built for. The value -1 means no descriptor has been built yet,
    /// which forces the first build.
    /// </summary>
    private int lastArenaId = -1;

    /// <summary>
    /// Rebuilds the cached descriptor only when the list's current arena has a different id from
    /// the last one. The rebuild joins the arena with its level, the static level data found by
    /// level name, and the matching play record. When the list has no current arena, it returns the
    /// previous descriptor, which may be null.
    /// </summary>
    public StateArenaDescriptor GetCurrentArena()
    {
        if (arenas.GetCurrentArena() != null)
        {
            if (lastArenaId == -1 || arenas.GetCurrentArena().id != lastArenaId)
            {
                StateArena arena = arenas.GetCurrentArena();
                lastArenaId = arena.id;

                StateLevel level = arena.level;
                LevelDataEntry levelData = Data.GetLevelDataEntry(level.name);
                StateLevelPlay levelPlay = levelPlayList.GetLevelPlayByName(level.name);

                sar = new StateArenaDescriptor(arena, level, levelData, levelPlay);
            }
        }

        return sar;
    }

    /// <summary>
    /// Seconds of real time between state checks in Update.
    /// </summary>
    float checkEvery = 1f;

    /// <summary>
    /// Does nothing until a current arena exists. The first pass after sar is found runs at once;
    /// later passes run only when at least checkEvery seconds of realtimeSinceStartup have gone by.
    /// Update rebuilds sar here only while it is null; otherwise sar changes only when
    /// GetCurrentArena is called elsewhere.
    /// </summary>
    void Update()
    {
        if (sar == null)
        {
            GetCurrentArena();

            if (sar == null)
            {
                return;
            }
            else
            {
                firstTimeCheck = true;
            }
        }


        if (firstTimeCheck || (Time.realtimeSinceStartup - lastChecked) >= checkEvery)
        {
            firstTimeCheck = false;
            lastChecked = Time.realtimeSinceStartup;
        }
        else
        {
            return;
        }

        // One shared timestamp, so the start and end checks judge the same instant.
        currentTime = DateTime.UtcNow;
        CheckArenaStart();
        CheckArenaEnd();
        CheckDailies();
    }

    /// <summary>
    /// Fetches user boxes, and once the fetch calls back, raises OnDaily. This happens whenever the
    /// value from TimeTillNextUTCHour is larger than the one stored at the previous check. Example:
    /// stored 2 and now 3600 triggers; stored 3600 and now 3599 does not. lastDailyChecked starts
    /// at 0, so the first check triggers for any positive value.
    /// </summary>
    void CheckDailies()
    {
        if (lastDailyChecked < RabbitUtils.TimeTillNextUTCHour(Instance.GetSettingsList().GetDailyRewardHours()))
        {
            Debug.Log("Checking for new boxes");
            ZenririoNetworkManager.Instance.GetUserBoxes(() =>
            {
                dailyEventHandler = OnDaily;
                if (dailyEventHandler != null)
                {
                    dailyEventHandler();
                }
            }, null);
        }

        lastDailyChecked = RabbitUtils.TimeTillNextUTCHour(Instance.GetSettingsList().GetDailyRewardHours());
    }

    private Action dailyEventHandler;
    private Action<StateArena> arenaEventHandler;
    private bool arenaStarted = false;

    /// <summary>
    /// Fires once per arena window. When now is at or after startsAt and before endsAt,
    /// arenaStarted is set so later polls skip. The list's current arena is then recomputed, and
    /// OnArenaStart listeners receive the arena.
    /// </summary>
    void CheckArenaStart()
    {
        if (sar.arena != null && arenaStarted == false)
        {
            if (currentTime >= sar.arena.startsAt.ToUniversalTime())
            {
                if (currentTime < sar.arena.endsAt.ToUniversalTime())
                {
                    arenaStarted = true;
                    arenaEventHandler = OnArenaStart;

                    arenas.SetCurrent();
                    if (arenaEventHandler != null)
                    {
                        arenaEventHandler(sar.arena);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs only after a start was seen. Once now reaches endsAt, it clears arenaStarted,
    /// recomputes the current arena and invokes the OnArenaEnd listeners with the ended arena. It
    /// also requests a fresh arena list, whose callback recomputes the current arena and invokes
    /// the stored handler with sar.arena.
    /// </summary>
    void CheckArenaEnd()
    {
        if (sar.arena != null && arenaStarted == true)
        {
            if (currentTime >= sar.arena.endsAt.ToUniversalTime())
            {
                arenaStarted = false;
                arenaEventHandler = OnArenaEnd;

                arenas.SetCurrent();
                ZenririoNetworkManager.Instance.GetArenaList(() =>
                {
                    arenas.SetCurrent();
                    if (arenaEventHandler != null)
                    {
                        arenaEventHandler(sar.arena);
                    }
                });

                if (arenaEventHandler != null)
                {
                    arenaEventHandler(sar.arena);
                }
            }
        }
    }

    /// <summary>
    /// Debug-only: sets the current arena's retries and retry cap to 6 and counts one more play.
    /// </summary>
    public void DebugBuyArenaPlay()
    {
        if (AppStateManager.DEBUG_MODE)
        {
            arenas.GetCurrentArena().maxRetries = 6;
            arenas.GetCurrentArena().retries = 6;
            arenas.GetCurrentArena().playCount += 1;
        }
    }

    /// <summary>
    /// These methods only wrap the static events, so a listener stays subscribed until it is
    /// removed, independent of any instance.
    /// </summary>
    public void AddArenaStartListener(Action<StateArena> listener)
    {
        AppStateManager.OnArenaStart += listener;
    }

    public void RemoveArenaStartListener(Action<StateArena> listener)
    {
        AppStateManager.OnArenaStart -= listener;
    }

    public void AddArenaEndListener(Action<StateArena> listener)
    {
        AppStateManager.OnArenaEnd += listener;
    }

    public void RemoveArenaEndListener(Action<StateArena> listener)
    {
        AppStateManager.OnArenaEnd -= listener;
    }

    public void AddDailyListener(Action listener)
    {
        AppStateManager.OnDaily += listener;
    }

    public void RemoveDailyListener(Action listener)
    {
        AppStateManager.OnDaily -= listener;
    }

    public StateTemporary GetStateTemporary()
    {
        return stateTemporary;
    }

    public StateUser GetUser()
    {
        return user;
    }

    public StateLevelPlayList GetLevelPlayList()
    {
        return levelPlayList;
    }

    /// <summary>
    /// Replaces the user, tags crash reports with its id and writes the file.
    /// </summary>
    public void SetNewUser(StateUser newUser)
    {
        user = newUser;
        Fabric.Crashlytics.Crashlytics.SetUserIdentifier(newUser.id.ToString());
        SaveAppState();
    }

    /// <summary>
    /// Merges the new values into the existing user object rather than replacing it.
    /// </summary>
    public void UpdateUser(StateUser updatedUser)
    {
        user.UpdateUser(updatedUser);
        Fabric.Crashlytics.Crashlytics.SetUserIdentifier(updatedUser.id.ToString());
        SaveAppState();
    }

    public void SetFriends(List<StateFriend> friends)
    {
        user.friends = friends;
        SaveAppState();
    }

    public void SetLevelPlayList(List<StateLevelPlay> levelPlays, bool forceUpdate = false)
    {
        levelPlayList.SetList(levelPlays, forceUpdate);
        SaveAppState();
    }

    /// <summary>
    /// No save follows, because notifications are not part of the saved state.
    /// </summary>
    public void SetNotificationList(StateNotificationList inNotificationList, bool reinitilaize)
    {
        notificationList.UpdateNotificationList(inNotificationList, reinitilaize);
    }

    public StateNotificationList GetNotificationList()
    {
        return this.notificationList;
    }

    public void SetItemsOnInventory(List<StateItem> items)
    {
        inventory.AddItemList(items);
        SaveAppState();
    }

    public void SetCurrencies(ApiStructures.CurrencyResponse currencies)
    {
        inventory.SetCurrencies(currencies);
        SaveAppState();
    }

    public StateArenaList GetArenaList()
    {
        return arenas;
    }

    public void SetArenas(List<StateArena> ars)
    {
        arenas.SetArenas(ars);
        SaveAppState();
    }

    public void SetSkins(List<StateUserSkin> skins)
    {
        skinList.SetSkins(skins);
        SaveAppState();
    }

    public void SetBoxes(List<StateUserBox> boxes)
    {
        inventory.SetBoxes(boxes);
        SaveAppState();
    }

    public StateUserSkinList GetSkinList()
    {
        return skinList;
    }

    public StateRewardList GetRewardList()
    {
        return rewardList;
    }

    public StateProductList GetProductList()
    {
        return productList;
    }

    public StateExperienceList GetExperienceList()
    {
        return experienceList;
    }

    public StateUserChallengeList GetChallengeList()
    {
        return challengeList;
    }

    public StateSettingsList GetSettingsList()
    {
        return settingsList;
    }

    /// <summary>
    /// Deletes the saved file, keeping a copy with an .old suffix, clears temporary state and
    /// rebuilds every part with Init.
    /// </summary>
    public void Restore()
    {
        AppStateSerializer.RemoveBinaryFile(appStateFilePath);
        stateTemporary.Restore();
        Init();
    }

    /// <summary>
    /// Only the user, level plays, inventory, arenas and skins go into the file, stamped with
    /// APP_STATE_VERSION. The file is overwritten on each call.
    /// </summary>
    public void SaveAppState()
    {
        AppState appState = new AppState(user, levelPlayList, inventory, arenas, skinList);
        appState.version = AppStateManager.APP_STATE_VERSION;
        AppStateSerializer.WriteToBinaryFile<AppState>(appStateFilePath, appState);
    }

    /// <summary>
    /// Returns true only when a file of the current version was read. A version mismatch or any
    /// exception, such as a missing or unreadable file, removes the file and returns false. Parts
    /// saved as null keep their current objects, and loaded parts get ReInit to rebuild what the
    /// file does not hold.
    /// </summary>
    public bool LoadAppState()
    {
        try
        {
            AppState appState = AppStateSerializer.ReadFromBinaryFile<AppState>(appStateFilePath);
            if (appState.version != AppStateManager.APP_STATE_VERSION)
            {
                AppStateSerializer.RemoveBinaryFile(appStateFilePath);
                return false;
            }

            if (appState.user != null)
            {
                user = appState.user;
            }

            if (appState.levelPlayList != null)
            {
                levelPlayList = appState.levelPlayList;
                levelPlayList.ReInit();
            }

            if (appState.inventory != null)
            {
                inventory = appState.inventory;
                inventory.ReInit();
            }

            if (appState.arenas != null)
            {
                arenas = appState.arenas;
                arenas.ReInit();
            }

            if (appState.skinList != null)
            {
                skinList = appState.skinList;
                skinList.ReInit();
            }

            return true;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            AppStateSerializer.RemoveBinaryFile(appStateFilePath);
        }

        return false;
    }

}
