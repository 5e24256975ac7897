/*
 * Reports gameplay events to the server as body-less POST requests on "events/<name>?<query>"
 * endpoints and applies the server's reply to local state. Each public SendEvent overload builds a
 * coroutine that creates the request for one event family, waits for it, parses the JSON reply and
 * then calls the caller's callback with a success flag. Level, arena and daily events push every
 * returned currency into the inventory. The first-time reward returns the first granted box, and
 * the replay unlock writes its flag onto the given level play. Every request carries the API token
 * header before it is sent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ApiEvent : ApiBase
{
    /// <summary>
    /// Picks the endpoint name for an event; the SendEvent overload chosen by the arguments decides
    /// which request builder reads it.
    /// </summary>
    public enum EventType
    {
        LevelFinish,
        LevelFinishVideoWatch,
        DailyRewardVideoWatch,
        FirstTimeReward,
        ArenaRefundVideoWatch,
        ReplayUnlock,
    }

    string levelFinishString = "level-finish";
    string levelFinishVideoWatchString = "level-finish-video-watch";
    /// <summary>
    /// Query template shared by both level events: {0} is the endpoint name, {1} the level play id
    /// and {2} the coin count; the result fills the {0} of urlSuffix.
    /// </summary>
    string levelFinishEvent = "{0}?level_play_id={1}&coins={2}";

    string dailyRewardVideoWatchString = "daily-reward-video-watch";
    string dailyRewardEvent = "{0}?loot_id={1}";

    string firstTimeRewardString = "first-time-reward";
    string firstTimeRewardEvent = "{0}?reward_id={1}";

    string arenaRefundVideoWatchString = "arena-refund-video-watch";
    string arenaRefundVideoWatchEvent = "{0}?arena_play_id={1}&currency_type={2}";

    string levelReplayUnlockString = "unlock-level-replay";
    string levelReplayUnlockEvent = "{0}?level_play_id={1}";

    public ApiEvent() : base()
    {
        // Outer template; the event-specific path and query are nested into its {0}.
        this.urlSuffix = "events/{0}";
    }

    /// <summary>
    /// Builds the arena refund request. Example: arena play id 5 with currency string C gives
    /// "events/arena-refund-video-watch?arena_play_id=5&amp;currency_type=C", which GenerateApiUrl
    /// turns into the full URL.
    /// </summary>
    UnityWebRequest GetRequestObjectArenaRefund(ApiCallType callType, EventType type, StateArenaPlay arenaPlay, StateCurrencyType currencyType)
    {
        UnityWebRequest uwr;

        switch (type)
        {
            case EventType.ArenaRefundVideoWatch:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(arenaRefundVideoWatchEvent, arenaRefundVideoWatchString, arenaPlay.id, StateCurrency.GetStringFromType(currencyType))), versioned), string.Empty);
                    break;
                }

            default:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(arenaRefundVideoWatchEvent, arenaRefundVideoWatchString, arenaPlay.id, StateCurrency.GetStringFromType(currencyType))), versioned), string.Empty);
                    break;
                }
        }

        AddApiTokenHeader(uwr);

        return uwr;
    }

    /// <summary>
    /// Builds a level event request; only LevelFinishVideoWatch switches the endpoint name, and any
    /// other type posts to "level-finish". Example: play id 42 and 15 coins give
    /// "events/level-finish?level_play_id=42&amp;coins=15".
    /// </summary>
    UnityWebRequest GetRequestObjectLevel(ApiCallType callType, EventType type, StateLevelPlay levelPlay, int coinCount)
    {
        UnityWebRequest uwr;

        switch (type)
        {
            case EventType.LevelFinish:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(levelFinishEvent, levelFinishString, levelPlay.id, coinCount)), versioned), string.Empty);
                    break;
                }

            case EventType.LevelFinishVideoWatch:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(levelFinishEvent, levelFinishVideoWatchString, levelPlay.id, coinCount)), versioned), string.Empty);
                    break;
                }

            default:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(levelFinishEvent, levelFinishString, levelPlay.id, coinCount)), versioned), string.Empty);
                    break;
                }
        }

        AddApiTokenHeader(uwr);

        return uwr;
    }

    /// <summary>
    /// Builds the daily reward request from the loot id; for example, loot id 9 gives
    /// "events/daily-reward-video-watch?loot_id=9".
    /// </summary>
    UnityWebRequest GetRequestObjectDaily(ApiCallType callType, EventType type, ApiUserBox.BoxLoot loot)
    {
        UnityWebRequest uwr;

        switch (type)
        {
            case EventType.DailyRewardVideoWatch:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(dailyRewardEvent, dailyRewardVideoWatchString, loot.id)), versioned), string.Empty);
                    break;
                }

            default:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(dailyRewardEvent, dailyRewardVideoWatchString, loot.id)), versioned), string.Empty);
                    break;
                }
        }

        AddApiTokenHeader(uwr);

        return uwr;
    }

    UnityWebRequest GetRequestObjectFirstTime(ApiCallType callType, EventType type, StateBoxType boxType)
    {
        UnityWebRequest uwr;

        // Precondition: the app's reward list must hold a first-time reward with a matching box
        // type, because its id goes into the query and FirstOrDefault yields null otherwise.
        var reward = SingletonBase<AppStateManager>.Instance.GetRewardList().GetRewardsByRewardType(StateRewardType.FirstTimeReward).FirstOrDefault(r => r.boxType == boxType);

        switch (type)
        {
            case EventType.FirstTimeReward:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(firstTimeRewardEvent, firstTimeRewardString, reward.id)), versioned), string.Empty);
                    break;
                }

            default:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(firstTimeRewardEvent, firstTimeRewardString, reward.id)), versioned), string.Empty);
                    break;
                }
        }

        AddApiTokenHeader(uwr);

        return uwr;
    }

    UnityWebRequest GetRequestObjectReplayUnlock(ApiCallType callType, EventType type, StateLevelPlay levelPlay)
    {
        UnityWebRequest uwr;

        switch (type)
        {
            case EventType.ReplayUnlock:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(levelReplayUnlockEvent, levelReplayUnlockString, levelPlay.id)), versioned), string.Empty);
                    break;
                }

            default:
                {
                    uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix, string.Format(levelReplayUnlockEvent, levelReplayUnlockString, levelPlay.id)), versioned), string.Empty);
                    break;
                }
        }

        AddApiTokenHeader(uwr);

        return uwr;
    }

    /// <summary>
    /// Shared by the level, daily and arena events: each currency in the reply's reward block is
    /// passed to the inventory's SetCurrency, in reply order.
    /// </summary>
    void HandleRequestResponse(UnityWebRequest uwr)
    {
        var response = JsonUtility.FromJson<ApiStructures.EventRewardsResponse>(uwr.downloadHandler.text);
        
        foreach (var currency in response.rewards.currencies)
        {
            SingletonBase<AppStateManager>.Instance.GetInventory().SetCurrency(currency);
        }
    }

    /// <summary>
    /// Returns the first granted user box converted to local state, or null when the reply grants
    /// no boxes, so callers must handle a successful call with no box.
    /// </summary>
    StateUserBox HandleRequestResponseFirstTime(UnityWebRequest uwr)
    {
        var response = JsonUtility.FromJson<ApiStructures.EventRewardsResponse>(uwr.downloadHandler.text);

        if (response.rewards.user_boxes.Length > 0)
        {
            return StateUserBox.CreateFromUserBox(response.rewards.user_boxes.FirstOrDefault());
        }

        return null;
    }

    /// <summary>
    /// Mutates the caller's level play object in place, so the unlock state is visible to anyone
    /// holding that instance.
    /// </summary>
    void HandleRequestResponseReplayUnlock(UnityWebRequest uwr, StateLevelPlay levelPlay)
    {
        var response = JsonUtility.FromJson<ApiStructures.LevelPlay>(uwr.downloadHandler.text);

        levelPlay.replayUnlocked = response.replay_unlocked;
    }

    /// <summary>
    /// Each overload hands the coroutine to the network manager wrapped by HandleServerStatus; the
    /// delegate passed alongside it reports failure to the caller with false.
    /// </summary>
    public void SendEvent(System.Action<bool> response, EventType type, StateArenaPlay arenaPlay, StateCurrencyType currencyType)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestArenaRefund(ApiCallType.GET, response, type, arenaPlay, currencyType), delegate
        {
            response(false);
        }));
    }

    public void SendEvent(System.Action<bool> response, EventType type, StateLevelPlay levelPlay)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendrequestReplayUnlock(ApiCallType.GET, response, type, levelPlay), delegate
        {
            response(false);
        }));
    }

    public void SendEvent(System.Action<bool> response, EventType type, StateLevelPlay levelPlay, int coinCount)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestLevel(ApiCallType.GET, response, type, levelPlay, coinCount), delegate
        {
            response(false);
        }));
    }

    public void SendEvent(System.Action<bool> response, EventType type, ApiUserBox.BoxLoot loot)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestDaily(ApiCallType.GET, response, type, loot), delegate
        {
            response(false);
        }));
    }

    /// <summary>
    /// The failure delegate here reports a null box with false, matching the two-argument callback.
    /// </summary>
    public void SendEvent(System.Action<StateUserBox, bool> response, EventType type, StateBoxType boxType)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestFirstTime(ApiCallType.GET, response, type, boxType), delegate
        {
            response(null, false);
        }));
    }

    IEnumerator CSendRequestArenaRefund(ApiCallType callType, System.Action<bool> response, EventType type, StateArenaPlay arenaPlay, StateCurrencyType currencyType)
    {
        var uwr = GetRequestObjectArenaRefund(callType, type, arenaPlay, currencyType);

        // Suspends the coroutine until the request completes; the reply is read only after this
        // point.
        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // The inventory is updated before the callback fires, so the callback already sees the
            // new currencies.
            HandleRequestResponse(uwr);

            response(true);
        }
        else
        {
            // HandleFail runs before the callback, so the shared failure handling happens first.
            HandleFail();
            response(false);
        }
    }

    IEnumerator CSendRequestLevel(ApiCallType callType, System.Action<bool> response, EventType type, StateLevelPlay levelPlay, int coinCount)
    {
        var uwr = GetRequestObjectLevel(callType, type, levelPlay, coinCount);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            HandleRequestResponse(uwr);

            response(true);
        }
        else
        {
            HandleFail();
            response(false);
        }
    }

    IEnumerator CSendRequestDaily(ApiCallType callType, System.Action<bool> response, EventType type, ApiUserBox.BoxLoot loot)
    {
        var uwr = GetRequestObjectDaily(callType, type, loot);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            HandleRequestResponse(uwr);

            response(true);
        }
        else
        {
            HandleFail();
            response(false);
        }
    }

    IEnumerator CSendRequestFirstTime(ApiCallType callType, System.Action<StateUserBox, bool> response, EventType type, StateBoxType boxType)
    {
        var uwr = GetRequestObjectFirstTime(callType, type, boxType);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // The callback receives the parsed box, which can be null even with a true flag.
            response(HandleRequestResponseFirstTime(uwr), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }

    IEnumerator CSendrequestReplayUnlock(ApiCallType callType, System.Action<bool> response, EventType type, StateLevelPlay levelPlay)
    {
        var uwr = GetRequestObjectReplayUnlock(callType, type, levelPlay);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // The flag is written to levelPlay before the callback reports success.
            HandleRequestResponseReplayUnlock(uwr, levelPlay);

            response(true);
        }
        else
        {
            HandleFail();
            response(false);
        }
    }
}
