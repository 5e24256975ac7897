/*
 * Keeps the local game state in step with the game server and with Firebase push messaging. On
 * start it loads the saved app state; if a stored user exists, marking the user as registered
 * starts SyncInit, which fires every data request at once. Each request reports to
 * TryAndCheckRetrying, which retries a failure once and counts completions in syncCount.
 * CheckSyncComplete waits for 14 completions or a failure, then tells PreloaderManager the result.
 * Push tokens and incoming messages arrive on Firebase callbacks, which refresh the notification
 * list and record a notification the app was opened from.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Firebase.Messaging;
using System.Linq;

/*
	Main class that handles the API Calling.
*/

public class ZenririoNetworkManager : SingletonBase<ZenririoNetworkManager>
{
    /// <summary>
    /// One client object per server resource; the methods below call into these and put their
    /// results into AppStateManager.
    /// </summary>
    public ApiStatus apiStatus = new ApiStatus();
	public ApiRegistration apiRegistration = new ApiRegistration();
	public ApiUser apiUser = new ApiUser();
    public ApiDevice apiDevice = new ApiDevice();
    public ApiFriends apiFriends = new ApiFriends();
	public ApiLevelPlay apiLevelPlay = new ApiLevelPlay();
	public ApiLevelLeaderboard apiLevelLeaderboard = new ApiLevelLeaderboard();
	public ApiLevelPlayLeaderboard apiLevelPlayLeaderboard = new ApiLevelPlayLeaderboard();
	public ApiItem apiItem = new ApiItem();
	public ApiArena apiArena = new ApiArena();
	public ApiArenaPlay apiArenaPlay = new ApiArenaPlay();
	public ApiArenaLeaderboard apiArenaLeaderboard = new ApiArenaLeaderboard();
	public ApiAnalytic apiAnalytic = new ApiAnalytic();
    public ApiCurrency apiCurrency = new ApiCurrency();
	public ApiUserSkin apiUserSkin = new ApiUserSkin();
	public ApiProduct apiProduct = new ApiProduct();
	public ApiReward apiReward = new ApiReward();
	public ApiEvent apiEvent = new ApiEvent();
	public ApiPurchase apiPurchase = new ApiPurchase();
	public ApiExperience apiExperience = new ApiExperience();
	public ApiUserBox apiUserBox = new ApiUserBox();
	public ApiSettings apiSettings = new ApiSettings();
	public ApiUserChallenge apiUserChallenge = new ApiUserChallenge();
    public ApiLeaderboard apiLeaderboard = new ApiLeaderboard();
    public ApiOrder apiOrder = new ApiOrder();
	public ApiBox apiBox = new ApiBox();
    public ApiUserRestore apiUserRestore = new ApiUserRestore();
    public ApiNotification apiNotification = new ApiNotification();

	/// <summary>
	/// Completed sync steps since the last SyncInit; CheckSyncComplete compares it with
	/// maxSyncCount.
	/// </summary>
	int syncCount = 0;

	bool _registered = false;
	/// <summary>
	/// Setting this to true, even when it is already true, runs SyncInit again, so each assignment
	/// of true starts a full sync.
	/// </summary>
	private bool userRegistered
	{
		get {
			return _registered;
		}
		set {
			_registered = value;
			if(_registered)
				SyncInit ();
		}
	}

    /// <summary>
    /// Clears the retry counts and the failure flag before setting userRegistered, so the new sync
    /// starts with a fresh retry allowance for every key.
    /// </summary>
    public void RetrySync()
    {
        PreloaderManager.ResetCanContinue();
        retryCount.Clear();
        syncFailure = false;
        userRegistered = true;
    }

    public bool IsUserAvailable()
    {
        return userRegistered;
    }

	/// <summary>
	/// Lets code outside this MonoBehaviour run a coroutine on this long-lived singleton.
	/// </summary>
	public Coroutine SC(IEnumerator method)
	{
		return StartCoroutine (method);
	}

    /// <summary>
    /// Real-time seconds between batches of basic analytics events.
    /// </summary>
    float analyticsTimeBetween = 30f;

    /// <summary>
    /// Starts non-empty, so SetToken will send this value if no Firebase token has arrived yet.
    /// </summary>
    public string regToken = "test";

    private bool openingFromNotification = false;

    private FirebaseMessage openedMessage;

    private bool gettingNotifications = false;

	void Start()
    {
		// A user id of 0 means no user is saved; the preloader is then released at once, because
		// no sync will run until Register succeeds.
		SingletonBase<AppStateManager>.Instance.LoadAppState ();
		if(SingletonBase<AppStateManager>.Instance.GetUser().id != 0)
			userRegistered = true;
		else PreloaderManager.SetServerSyncDone();

        StartCoroutine(SendBasicAnalytics());

        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    /// <summary>
    /// Starts a new copy of itself after each pass instead of looping, so it repeats every 30
    /// seconds for the life of this object. Events are sent only if nothing else sent basic events
    /// within the last 30 seconds.
    /// </summary>
    IEnumerator SendBasicAnalytics()
    {
        yield return new WaitForSecondsRealtime(analyticsTimeBetween);

        Debug.Log("Sending basic events");

        if(Time.realtimeSinceStartup - apiAnalytic.lastBasicCalledTime > analyticsTimeBetween)
            apiAnalytic.SendBasicEvents ((string s, bool r) => { });
        
        StartCoroutine (SendBasicAnalytics());
    }

    /// <summary>
    /// A token that arrives before registration is only stored; SetToken sends it later, when
    /// CheckSyncComplete finishes a sync.
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("Received Registration Token: " + token.Token);
        regToken = token.Token;
        if(userRegistered)
            SetToken();
    }

    public bool DidOpenFromNotification()
    {
        return openingFromNotification;
    }

    public FirebaseMessage GetOpenNotification()
    {
        return openedMessage;
    }

    /// <summary>
    /// Clears what OnMessageReceived recorded, so the same opened notification is not handled
    /// twice.
    /// </summary>
    public void ConsumeNotifiactionOpening()
    {
        openingFromNotification = false;
        openedMessage = null;
    }

    /// <summary>
    /// Every message schedules a refresh of the notification list. If the message opened the app,
    /// it is recorded for DidOpenFromNotification and GetOpenNotification and logged as an
    /// analytics event. When PreloaderManager.canContinue is already true, the notification action
    /// runs at once. A failed action logs a separate event with the current panel, and a successful
    /// one marks the notification as read.
    /// </summary>
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        StartCoroutine(WaitToGetNotificationsList());

        if (e.Message.NotificationOpened)
        {
            openingFromNotification = true;
            openedMessage = e.Message;
            ApiAnalytic.AnalyticEventBasic eb = new ApiAnalytic.AnalyticEventBasic();
            if (e.Message.Data.ContainsKey("id"))
            {
                eb.parameters.product_id = e.Message.Data["id"];
            }
            apiAnalytic.AddBasicEvent("notification_open", eb, true);
            if (PreloaderManager.canContinue)
            {
                Debug.Log("FCMNTF: I'm in a notification, but i'm in the background");
                StateNotification state = new StateNotification(e.Message);
                bool success = state.OnNotificationAction(true);
                if (!success)
                {
                    ApiAnalytic.AnalyticEventBasic ebb = new ApiAnalytic.AnalyticEventBasic();
                    if (e.Message.Data.ContainsKey("id"))
                    {
                        ebb.parameters.product_id = e.Message.Data["id"];
                    }
                    if (SingletonBase<Router>.Instance.GetCurrentRouteCall() != null)
                        ebb.parameters.panel_name = SingletonBase<Router>.Instance.GetCurrentRouteCall().routeId;
                    apiAnalytic.AddBasicEvent("notification_open_failed", ebb, true);
                } else
                {
                    state.MarkAsRead(
                    s => { }, true
                    );
                }
            }
        }

        if(e.Message != null && e.Message.From != null)
        Debug.Log("Receisved a new message from: " + e.Message.From);
        else
        {
            Debug.LogError("Receisved a new message from: (something is null)" + e);
        }

        if(e.Message.Data != null)
        {
            if (e.Message.Data.ContainsKey("user_id"))
                Debug.Log("FCMNTF: user: " + e.Message.Data["user_id"]);
            else Debug.Log("FCMNTF: No user in payload");
            if (e.Message.Data.ContainsKey("arena_id"))
                Debug.Log("FCMNTF: arena: " + e.Message.Data["arena_id"]);
            else Debug.Log("FCMNTF: No arena in payload");
            if (e.Message.Data.ContainsKey("level_id"))
                Debug.Log("FCMNTF: level: " + e.Message.Data["level_id"]);
            else Debug.Log("FCMNTF: No level in payload");
            if (e.Message.Data.ContainsKey("id"))
                Debug.Log("FCMNTF: id: " + e.Message.Data["id"]);
            else Debug.Log("FCMNTF: No notification_id in payload");
            if (e.Message.Data.ContainsKey("type"))
                Debug.Log("FCMNTF: type: " + e.Message.Data["type"]);
            else Debug.Log("FCMNTF: No notification type in payload");
        }
    }

    /// <summary>
    /// The flag allows only one waiting refresh at a time; extra messages that arrive while it
    /// waits return at once. It waits until the current route is known and is not an arena, a level
    /// or the messages panel, then reloads the list from the first page.
    /// </summary>
    IEnumerator WaitToGetNotificationsList()
    {
        if (gettingNotifications)
            yield break;
        gettingNotifications = true;
        yield return new WaitUntil(() =>
        {
            RouteCall call = SingletonBase<Router>.Instance.GetCurrentRouteCall();
            if (call == null || call.routeData == null)
                return false;
            if (call.routeData.tag == RouteTypeTag.ARENA || call.routeData.tag == RouteTypeTag.LEVEL
                || call.routeId == "MESSAGES_PANEL")
                return false;
            return true;
        });
        GetUserNotifications(reinitialize:true);
        gettingNotifications = false;
    }

    /// <summary>
    /// Waits three real-time seconds and then releases the preloader, without contacting the
    /// server.
    /// </summary>
    IEnumerator ServerSyncFake()
    {
        yield return new WaitForSecondsRealtime(3);

        PreloaderManager.SetServerSyncDone();
    }

	/// <summary>
	/// Registers only when the player has a non-empty name and no user is registered yet.
	/// </summary>
	public void CheckRegistration()
	{
		if (SingletonBase<RabbitNetworkManager>.Instance.player != null && 
			!string.IsNullOrEmpty (SingletonBase<RabbitNetworkManager>.Instance.player.name)
		    && !userRegistered) {
			Register (SingletonBase<RabbitNetworkManager>.Instance.player.name);
		}
	}

	/// <summary>
	/// On success the user is stored before userRegistered is set, because setting it starts
	/// SyncInit, which reads that user. The attribution, analytics and touch calls follow, and
	/// complete runs last. On failure only failed runs.
	/// </summary>
	public void Register(string name, Action complete = null, Action failed = null)
	{
		apiRegistration.RegisterUser (
			(user, success) => 
			{
				if(success)
				{
					SingletonBase<AppStateManager>.Instance.SetNewUser(user);
					userRegistered = true;

                    AdjustManager.UpdateInitialAttrInfo();
                    apiAnalytic.AddUserEvent();
                    AdjustManager.TrackRegistration();

                    ZenririoNetworkManager.Instance.apiUser.TouchUser((s) => { Debug.Log("touched user: " + s); }, SingletonBase<AppStateManager>.Instance.GetUser());
                    
					if(complete!=null)
						complete();
				} else
				{
					if(failed!=null)
						failed();
				}
			}, name
		);
	}

	/// <summary>
	/// Matches the sync steps SyncInit starts: 13 requests that report through TryAndCheckRetrying,
	/// plus the level-list check, which counts either directly or through UpdateLevelPlayList.
	/// </summary>
	int maxSyncCount = 14;

    Dictionary<string, int> retryCount = new Dictionary<string, int>();
    /// <summary>
    /// Keys whose second failure still counts as a completed step instead of failing the whole
    /// sync.
    /// </summary>
    List<string> nonBreakingRetries = new List<string>() { "arenalist", "challenges", "usernotifications" };

    /// <summary>
    /// Set by the level-list and settings callbacks, on success or failure; _CheckLevelPlayList
    /// waits for both.
    /// </summary>
    bool gotLevelPlayList = false, gotSettings = false;

    bool syncFailure = false;

    /// <summary>
    /// Success adds one to syncCount and forgets the key. The first failure records 1 and calls
    /// retryAction. A second failure does not retry again: it adds one to syncCount for keys in
    /// nonBreakingRetries, and otherwise sets syncFailure. For example, "products" fails twice and
    /// stops the sync, while "challenges" fails twice and still counts as done.
    /// </summary>
    private void TryAndCheckRetrying(bool success, string key, Action retryAction)
    {
        if (success)
        {
            syncCount++;
            if (retryCount.ContainsKey(key))
                retryCount.Remove(key);
        }
        else if (retryCount.ContainsKey(key))
        {
            retryCount[key]++;
            if(nonBreakingRetries.Contains(key))
                syncCount++;
            else syncFailure = true;
        } else
        {
            retryCount[key] = 1;
            Debug.LogWarning("Retrying! type: " + key);
            retryAction();
        }
    }

	public void GetUser(Action complete = null)
	{
		apiUser.GetUser (
			(user, success) => 
			{
				if(success)
				{
					SingletonBase<AppStateManager>.Instance.UpdateUser(user);

					if(complete != null)
						complete();
				}
                // The retry passes complete again, so a successful retry still runs it.
                TryAndCheckRetrying(success, "user", () => GetUser(complete));
			}, SingletonBase<AppStateManager>.Instance.GetUser()
		);
	}

	public void GetLevelPlayList(Action complete = null)
	{
		if(userRegistered)
		{
			apiLevelPlay.GetLevelPlayAll(
				(levels, success)=>
				{
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.SetLevelPlayList(levels, false);
						if(Data.afterLevelUpdates != null)
						{
							Data.afterLevelUpdates();
						}
					}
					// Set before the retry check, so _CheckLevelPlayList can go on even when this
					// fetch failed.
					gotLevelPlayList = true;
                    TryAndCheckRetrying(success, "levelplaylist", () => GetLevelPlayList(complete));
				}
			);
		}
	}

	/// <summary>
	/// On failure the callback still runs, with empty global, country and friends lists, so callers
	/// always get three lists.
	/// </summary>
	public void GetLevelLeaderboard(StateLevel level, Action<StateLevelPlayRankLists> complete = null)
	{
        if (userRegistered)
        {
            apiLevelLeaderboard.GetLeaderboard((ranks, success) =>
            {
                if (success)
                    complete(ranks);
                else
                {
                    StateLevelPlayRankLists list = new StateLevelPlayRankLists();
                    list.global = new List<StateLevelPlayRank>();
                    list.country = new List<StateLevelPlayRank>();
                    list.friends = new List<StateLevelPlayRank>();
                    complete(list);
                }
            }, level, false, RankScope.Global);
        }
	}

    public void GetLevelPlayLeaderboard(StateLevelPlay level, Action<StateLevelPlayRankLists> complete = null)
    {
        if (userRegistered)
        {
            apiLevelPlayLeaderboard.GetLevelLeaderboard((ranks, success) =>
            {
                if (success)
                    complete(ranks);
                else
                {
                    StateLevelPlayRankLists list = new StateLevelPlayRankLists();
                    list.global = new List<StateLevelPlayRank>();
                    list.country = new List<StateLevelPlayRank>();
                    list.friends = new List<StateLevelPlayRank>();
                    complete(list);
                }
            }, level, false);
        }
    }

    public void GetArenaList(Action complete = null)
	{
		if(userRegistered)
		{
			apiArena.GetArenas(
				(arenas, success) =>
				{
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.SetArenas(arenas);
					}
                    TryAndCheckRetrying(success, "arenalist", () => GetArenaList(complete));
				}
			);
		}
	}

	/// <summary>
	/// The reply is stored as the current arena's serverPlay whatever the success flag says. The
	/// request gets the inverse of isBest.
	/// </summary>
	public void SaveArenaPlay(StateArenaPlay play, bool isBest = false, Action complete = null)
	{
		if(userRegistered)
		{
			StateArena arena = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena;
			apiArenaPlay.PutArenaPlay(
				(storedPlay, success) =>
				{
					SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.serverPlay = storedPlay;
				}, arena, play, !isBest
			);
		}
	}

    /// <summary>
    /// The rank of the previous serverPlay, if there is one, is copied onto the new play before it
    /// replaces that play.
    /// </summary>
    public void CreateArenaPlay(StateArenaPlay play, Action complete = null)
    {
        if (userRegistered)
        {
            StateArena arena = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena;
            apiArenaPlay.PostArenaPlay(
                (storedPlay, success) =>
                {
                    if(SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.serverPlay != null)
                    storedPlay.rank = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.serverPlay.rank;
                    SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.serverPlay = storedPlay;
                }, arena, play
            );
        }
    }

	/// <summary>
	/// The arena is taken when the request is made, so the result goes to that arena even if the
	/// current arena changes before the reply. response runs only on success.
	/// </summary>
	public void GetArenaLeaderboard(Action<StateArenaPlayRankLists> response)
	{
        if (userRegistered)
        {
            StateArena curArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena;
            apiArenaLeaderboard.GetLeaderboard(
                (l, success) =>
                {
                    if (success)
                    {
                        curArena.rankingLists = l;
                        response(l);
                    }
                }, curArena, false, RankScope.Global
            );
        }
	}

	/// <summary>
	/// Same flow as GetArenaLeaderboard, through the ranking request, and it also writes to
	/// rankingLists.
	/// </summary>
	public void GetArenaRanking(Action<StateArenaPlayRankLists> response)
	{
        if (userRegistered)
        {
            StateArena curArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena;
            apiArenaLeaderboard.GetRanking(
                (l, success) =>
                {
                    if (success)
                    {
                        curArena.rankingLists = l;
                        response(l);
                    }
                }, curArena, false, RankScope.Global
            );
        }
	}

	public void GetCurrencies(Action complete = null)
	{
		if(userRegistered)
		{
			apiCurrency.GetCurrencies(
                (c, success) => 
				{
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.SetCurrencies(c);
					}
                    TryAndCheckRetrying(success, "currencies", () => GetCurrencies(complete));
				}
			);
		}
	}

	public void GetUserSkins(Action complete = null)
	{
		if(userRegistered)
		{
			apiUserSkin.GetUserSkins(
				(skins, success) =>
                {
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.SetSkins(skins);
						if(complete != null)
							complete();
					}
                    TryAndCheckRetrying(success, "userskins", () => GetUserSkins(complete));
				}
			);
		}
	}

	/// <summary>
	/// failure runs on every failed attempt, but the retry passes only complete.
	/// </summary>
	public void GetUserBoxes(Action complete = null, Action failure = null)
	{
		if(userRegistered)
		{
			apiUserBox.GetUserBoxes(
				(boxes, success) =>
				{
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.SetBoxes(boxes);

						if(complete != null)
							complete();
					} else {
						if(failure != null)
							failure();
					}
                    TryAndCheckRetrying(success, "userboxes", () => GetUserBoxes(complete));
                }
			);
		}
	}

	public void GetProducts()
    {
        if (userRegistered)
        {
            apiProduct.GetProducts(
                (products, success) =>
                {
                    if (success)
                    {
                        SingletonBase<AppStateManager>.Instance.GetProductList().SetProducts(products);
                    }
                    TryAndCheckRetrying(success, "products", () => GetProducts());
                });
        }
    }

	public void GetRewards()
	{
		if(userRegistered)
		{
			apiReward.GetRewards(
				(rewards, success) =>
				{
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.GetRewardList().SetRewards(rewards);
					}
                    TryAndCheckRetrying(success, "rewards", () => GetRewards());
                });
		}
	}

	public void GetChallenges()
	{
		if(userRegistered)
		{
			apiUserChallenge.GetUserChallenges(
				(challenges, success) =>
				{
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.GetChallengeList().SetChallenges(challenges);
					}
                    TryAndCheckRetrying(success, "challenges", () => GetChallenges());
                });
		}
	}

	public void GetExperiences()
	{
		if(userRegistered)
		{
			apiExperience.GetExperience(
				(experiences, success) => 
				{
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.GetExperienceList().SetExperiences(experiences);
					}
                    TryAndCheckRetrying(success, "experiences", () => GetExperiences());
                }
        	);
		}
	}

	public void GetSettings()
	{
		if (userRegistered)
		{
			apiSettings.GetSettings(
				(settings, success) =>
				{
					if(success)
					{
						SingletonBase<AppStateManager>.Instance.GetSettingsList().SetSettings(settings);
					}
					gotSettings = true;
                    TryAndCheckRetrying(success, "settings", () => GetSettings());
                });
		}
	}

	/// <summary>
	/// Turns a skin name into the matching first-time box type; any other name gets FirstYellow.
	/// The server returns a box, which is opened; its reward is applied, and the first skin in the
	/// reward is selected. onComplete runs only if the event, the box opening and the skin
	/// selection all succeed.
	/// </summary>
	public void FirstTimeSelectSkin(string skinId, System.Action onComplete)
	{
		StateBoxType boxType = StateBoxType.FirstYellow;
		switch (skinId)
		{
			case "Kill Bill": boxType = StateBoxType.FirstYellow; break;
			case "Blood Baron": boxType = StateBoxType.FirstRed; break;
			case "Green Menace": boxType = StateBoxType.FirstGreen; break;
			case "Blue Thunder": boxType = StateBoxType.FirstBlue; break;
			default: boxType = StateBoxType.FirstYellow; break;
		}

		ZenririoNetworkManager.Instance.apiEvent.SendEvent
		(
			(box, success) =>
			{
				if (success)
				{
					box.Open(
						(res, success1) => 
						{
							if (success1)
							{
								res.ApplyReward();
								StateUserSkin skin = res.rewards.userSkins.FirstOrDefault();
								// SKIN SELECT TYPE
								SingletonBase<AppStateManager>.Instance.GetSkinList().SelectSkin
								(
									SingletonBase<AppStateManager>.Instance.GetSkinList().GetSkin(skin.skin.name), 
									() => 
									{
										Debug.Log("Skin unlocked!");
										onComplete();
									}
								);
							}
						}
					);
				}
			}, ApiEvent.EventType.FirstTimeReward, boxType
		);
	}

    public void CheckLevelPlayList()
    {
        StartCoroutine(_CheckLevelPlayList());
    }

    /// <summary>
    /// Counts as the level-list sync step only on success. A failure is retried once, and a second
    /// failure marks the sync as failed.
    /// </summary>
    public void UpdateLevelPlayList()
    {
        apiLevelPlay.RegenerateLevelPlays(
            (levels, success) =>
            {
                if (success)
                {
                    SingletonBase<AppStateManager>.Instance.SetLevelPlayList(levels, true);
                    if (Data.afterLevelUpdates != null)
                    {
                        Data.afterLevelUpdates();
                    }
                }
                // Uses its own key, so its retry count is separate from the initial level-list
                // fetch.
                TryAndCheckRetrying(success, "levelplayregenerate", () => UpdateLevelPlayList());
            }
        );
    }

    /// <summary>
    /// Compares the local and server level id lists by length and then position by position. For
    /// example, [1,2,3] against [1,3,2] differs at index 1 and starts regeneration. When the lists
    /// match, this adds the sync step itself; after a mismatch, the regeneration's success adds it
    /// instead.
    /// </summary>
    IEnumerator _CheckLevelPlayList()
    {
        yield return new WaitUntil(() => gotLevelPlayList && gotSettings);

        int[] myList = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelList();
        int[] serverList = SingletonBase<AppStateManager>.Instance.GetSettingsList().GetLevelList();

        Debug.Log("Checking");

        if (myList.Length != serverList.Length)
        {
            Debug.Log("different list lengths");
            UpdateLevelPlayList();
            yield break;
        }

        for (int i = 0; i < myList.Length; i++)
        {
            if (myList[i] != serverList[i])
            {
                Debug.Log("different id lists");
                UpdateLevelPlayList();
                yield break;
            }
        }

        syncCount++;
    }

	/// <summary>
	/// Sends the push token and saves the ExpTest experience only after a full sync. On failure
	/// only the preloader is told, and RetrySync can start the sync again.
	/// </summary>
	IEnumerator CheckSyncComplete()
    {
        Debug.Log(syncCount);
        yield return new WaitUntil(() => syncCount >= maxSyncCount || syncFailure);
        if (syncFailure)
        {
            PreloaderManager.SetServerSyncFailed();
        }
        else
        {
            SetToken();
            Debug.Log(syncCount);
            SingletonBase<ZenririoNetworkManager>.Instance.apiExperience.PutExperience((b) => { Debug.Log("Experience saved"); },
                new List<StateExperience>() { SingletonBase<AppStateManager>.Instance.GetExperienceList().GetExperienceByType(StateExperienceType.ExpTest) }, false);
            PreloaderManager.SetServerSyncDone();
        }
    }

	public void GetBoxes()
	{
        if (userRegistered)
        {
            apiBox.GetBoxes(
                (boxes, success) =>
                {
                    if (success)
                    {
                        SingletonBase<AppStateManager>.Instance.CalculateBoxRewardChances(boxes);
                     }
                    TryAndCheckRetrying(success, "boxes", () => GetBoxes());
                });
        }
	}

	/// <summary>
	/// Needs a registered user and a non-empty token. The stored user's device is changed in place,
	/// and the app state is saved only after the server accepts the device.
	/// </summary>
	public void SetToken()
	{
        Debug.Log(regToken);

		if (userRegistered && !string.IsNullOrEmpty(regToken))
		{
			StateDevice device = SingletonBase<AppStateManager>.Instance.GetUser().device;
			device.notificationsEnabled = true;
            device.pushToken = regToken;

			apiDevice.PutDevice(
				(d, success) => {
					if (success)
					{
						SingletonBase<AppStateManager>.Instance.SaveAppState();
					}
				}, device
			);
		}
	}

	/// <summary>
	/// Resets only the step counter, then starts every request without waiting between them. Retry
	/// counts and the failure flag are reset by RetrySync, not here.
	/// </summary>
	public void SyncInit()
	{
		syncCount = 0;

		PreloaderManager.StartServerSyncLoading();
		GetUser();
		GetArenaList();
		GetLevelPlayList();
		GetCurrencies();
		GetUserSkins();
		GetUserBoxes();
		GetProducts();
		GetRewards();
        GetExperiences();
        GetChallenges();
        GetSettings();
        CheckLevelPlayList();
		GetBoxes();

        GetUserNotifications(reinitialize: true);

        StartCoroutine (CheckSyncComplete ());
	}

    /// <summary>
    /// The caller gets the info object, fills in the play and the coin count, and sets both filled
    /// flags; the event is sent only when both flags are true.
    /// </summary>
    public LevelFinishInformation StartLevelFinishCoroutine()
    {
        LevelFinishInformation lfInf = new LevelFinishInformation();

        this.levelFinishInfo = lfInf;

        finishCoroutine = StartCoroutine(SendLevelFinishEvent(lfInf));

        return lfInf;
    }

    Coroutine finishCoroutine;

    /// <summary>
    /// Cancels a pending level-finish send, so the event is not sent if the info is never filled
    /// in.
    /// </summary>
    public void StopLevelFinish()
    {
        if (finishCoroutine != null)
            StopCoroutine(finishCoroutine);
        finishCoroutine = null;
    }

    public LevelFinishInformation levelFinishInfo;

    public class LevelFinishInformation
    {
        public StateLevelPlay levelPlay;
        public bool filledLevelPlay;

        public int coinCount;
        public ApiEvent.EventType type;
        public bool filledCoinCount;

    }

    IEnumerator SendLevelFinishEvent(LevelFinishInformation lfInf)
    {
        yield return new WaitUntil(() => { return lfInf.filledLevelPlay && lfInf.filledCoinCount; });
        apiEvent.SendEvent((bool success) =>
        {
            Debug.Log(success);
        }, lfInf.type, lfInf.levelPlay, lfInf.coinCount);
    }

    /// <summary>
    /// Loads the first page at the default page size.
    /// </summary>
    public void GetUserNotifications(System.Action complete = null, bool reinitialize = false)
    {
        GetUserNotifications(complete, StateNotificationList.defPageSize, 1, reinitialize);
    }

    public void GetUserNotifications(System.Action complete, int pageSize, int pageNumber, bool reinitialize = false)
    {
        if (userRegistered)
        {
            apiNotification.GetNotificationList(
                (notificationList, success) =>
                {
                    if (success)
                    {
                        SingletonBase<AppStateManager>.Instance.SetNotificationList(notificationList, reinitialize);
                        if (complete != null)
                        {
                            complete();
                        }
                    }
                    // The retry asks for the same page but with reinitialize false, and it reuses
                    // the same retry key as every other notification fetch.
                    TryAndCheckRetrying(success, "usernotifications", () => GetUserNotifications(complete, pageSize, pageNumber, false));
                }, pageSize, pageNumber 
            );
        }
    }

}
