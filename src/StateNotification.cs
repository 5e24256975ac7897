using System;
using System.Collections.Generic;
using Firebase.Messaging;

/// <summary>
/// A message to the player, from the inbox list or from a push. Opening it starts the screen its
/// type is about.
/// </summary>
public class StateNotification
{
    public int id;
    public StateNotificationType type;
    public bool read;
    public string title;
    public string message;
    public NotificationMetadata metadata;

    public StateNotification()
    {
        metadata = new NotificationMetadata();
    }

    /// <summary>
    /// A push carries the notification's id and type and the ids of the user, arena and level it
    /// is about, but no texts.
    /// </summary>
    public StateNotification(FirebaseMessage m) : this()
    {
        IDictionary<string, string> data = m.Data;
        id = GetId(data, "id");
        string inType;
        data.TryGetValue("type", out inType);
        type = GetTypeFromString(inType);
        metadata.FillFromIds(GetId(data, "user_id"), GetId(data, "arena_id"), GetId(data, "level_id"));
    }

    static int GetId(IDictionary<string, string> data, string key)
    {
        string value;
        int result = 0;
        if (data.TryGetValue(key, out value))
        {
            int.TryParse(value, out result);
        }
        return result;
    }

    /// <summary>
    /// Unknown strings, and a missing type, come back as Undefined.
    /// </summary>
    public static StateNotificationType GetTypeFromString(string type)
    {
        switch (type)
        {
            case "arena_rank_change": return StateNotificationType.ArenaRankChange;
            case "arena_end": return StateNotificationType.ArenaEnd;
            case "arena_start": return StateNotificationType.ArenaStart;
            case "arena_percentile_change": return StateNotificationType.ArenaPercentileChange;
            case "daily_challenge": return StateNotificationType.DailyChallenge;
            case "daily_reward": return StateNotificationType.DailyReward;
            case "level_rank_change": return StateNotificationType.LevelRankChange;
            default: return StateNotificationType.Undefined;
        }
    }

    public void Fill(ApiStructures.Notification n)
    {
        id = n.id;
        type = GetTypeFromString(n.type);
        read = n.read;
        title = n.title;
        message = n.message;
        metadata = new NotificationMetadata();
        metadata.Fill(n.metadata);
    }

    /// <summary>
    /// Marked read here at once and then on the server. With updateList the notification list
    /// tells its listeners once the server has answered.
    /// </summary>
    public void MarkAsRead(Action<bool> complete, bool updateList = false)
    {
        read = true;
        SingletonBase<ZenririoNetworkManager>.Instance.apiNotification.PutNotificationRead((success) =>
        {
            if (updateList)
            {
                SingletonBase<AppStateManager>.Instance.GetNotificationList().TriggerUpdateFromNotification(this);
            }
            if (complete != null)
            {
                complete(success);
            }
        }, id, true);
    }

    /// <summary>
    /// Starts the route this notification leads to: the arena for arena news, the arena results
    /// when an arena ended, the daily screens, or the level card on its leaderboard tab. False
    /// when nothing was started: an unknown type, no open arena, an unknown level, or, with
    /// whilePlaying set, a level or arena in progress, which is never interrupted.
    /// </summary>
    public bool OnNotificationAction(bool whilePlaying = false)
    {
        Router router = SingletonBase<Router>.Instance;
        if (whilePlaying)
        {
            RouteCall call = router.GetCurrentRouteCall();
            if (call != null && call.routeData != null && (call.routeData.tag == RouteTypeTag.LEVEL || call.routeData.tag == RouteTypeTag.ARENA))
            {
                return false;
            }
        }

        switch (type)
        {
            case StateNotificationType.ArenaStart:
            case StateNotificationType.ArenaRankChange:
            case StateNotificationType.ArenaPercentileChange:
                StateArenaDescriptor current = SingletonBase<AppStateManager>.Instance.GetCurrentArena();
                if (current == null || current.arena == null || current.arena.GetArenaState() != StateArenaState.Open)
                {
                    return false;
                }
                router.StartRoute(current.arena.playCount == 0 ? "ARENA_FIRST" : "ARENA_MAIN");
                return true;
            case StateNotificationType.ArenaEnd:
                router.StartRoute("ARENA_COMPLETED_PANEL");
                return true;
            case StateNotificationType.DailyChallenge:
                router.StartRoute("DAILY_CHALLENGES_PANEL");
                return true;
            case StateNotificationType.DailyReward:
                // The panel fetches the boxes first, since the reward may be newer than the list.
                router.StartRoute("DAILY_REWARD_PANEL", new DailyRewardParam("MAIN_MENU"));
                return true;
            case StateNotificationType.LevelRankChange:
                LevelDataEntry levelData = metadata.level == null ? null : Data.GetLevelDataEntry(metadata.level.name);
                if (levelData == null)
                {
                    return false;
                }
                ParamUILevelInfo param = new ParamUILevelInfo(levelData, FromPanel.LevelSelectPanel);
                param.fromNotification = true;
                router.StartRoute("LEVEL_INFO", param);
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Who, which arena and which level a notification is about; each is null when it is about
    /// none.
    /// </summary>
    public class NotificationMetadata
    {
        public StateUser user;
        public StateArena arena;
        public StateLevel level;

        public void Fill(ApiStructures.NotificationMeta m)
        {
            if (m.user.id != 0)
            {
                user = new StateUser();
                user.Fill(m.user);
            }
            if (m.arena.id != 0)
            {
                arena = StateArena.CreateFromArena(m.arena);
            }
            if (m.level.id != 0)
            {
                level = StateLevel.CreateFromLevel(m.level);
            }
        }

        /// <summary>
        /// The arena and level are taken from the local lists when they hold them.
        /// </summary>
        public void FillFromIds(int userId, int arenaId, int levelId)
        {
            if (userId != 0)
            {
                user = new StateUser();
                user.id = userId;
            }
            if (arenaId != 0)
            {
                arena = SingletonBase<AppStateManager>.Instance.GetArenaList().arenas.Find(a => a.id == arenaId);
                if (arena == null)
                {
                    arena = new StateArena();
                    arena.id = arenaId;
                }
            }
            if (levelId != 0)
            {
                StateLevelPlay play = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().levelPlays.Find(p => p.level.id == levelId);
                if (play != null)
                {
                    level = play.level;
                }
                else
                {
                    level = new StateLevel();
                    level.id = levelId;
                }
            }
        }
    }
}
