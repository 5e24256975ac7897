/*
 * Keeps one arena's data: its time window, retry budget, the plays recorded on this device and the
 * ranking lists fetched from the server. Fill and CreateFromArena build it from API data, and
 * GetApiArena converts it back. ReInit rebuilds the best and last play after the list has been
 * loaded from a save. StartArenaPlay spends a retry and marks the play as started. EndArenaPlay,
 * or CheckStartedArenaPlays for a play that never finished, records the result, uploads it through
 * the network manager and saves the app state. ArenaPlayerNameAndTime turns a play, or no play,
 * into a name and time pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class StateArena {

    /// <summary>
    /// GetTypeFromString turns any unknown type string into Undefined, so this default only lasts
    /// until Fill runs.
    /// </summary>
    public StateArenaType type = StateArenaType.Speedrun;
    public int id;
    public StateLevel level;
    /// <summary>
    /// Both timestamps are stored as DateTime.ToBinary longs so they serialize as plain numbers.
    /// Read and write them through startsAt and endsAt.
    /// </summary>
    public long _startsAt;
    public long _endsAt;
    /// <summary>
    /// StartArenaPlay lowers retries, and UpdateArena sets both retries and maxRetries from the
    /// server play.
    /// </summary>
    public int retries;
    public int maxRetries;
    public int playCount;
    public int rank;
    public List<StateArenaPlay> arenaPlays;
    public int sequence;

    public StateCurrencyType currencyType; 
    
    /// <summary>
    /// These fields are not saved. ReInit rebuilds bestArenaPlay and lastArenaPlay from arenaPlays,
    /// and the rankingLists setter fills the three best rank plays.
    /// </summary>
    [NonSerialized]
    public StateArenaPlay bestArenaPlay;
    [NonSerialized]
    public StateArenaPlay lastArenaPlay;
    [NonSerialized]
    public StateArenaPlay serverPlay;
    [NonSerialized]
    public StateArenaPlayRankLists _rankingLists;
    [NonSerialized]
    public StateArenaPlay bestRankPlay;
    [NonSerialized]
    public StateArenaPlay bestCountryRankPlay;
    [NonSerialized]
    public StateArenaPlay bestFriendRankPlay;

    /// <summary>
    /// -1 means no count has arrived yet. UpdateCounts overwrites each scope that the server
    /// reports.
    /// </summary>
    public int currentGlobalCount = -1;
    public int currentCountryCount = -1;
    public int currentFriendsCount = -1;

    /// <summary>
    /// Saved so that a play started but never ended survives a restart. CheckStartedArenaPlays then
    /// closes it as unfinished.
    /// </summary>
    public StateArenaPlay lastStartedArenaPlay;

    public StateArena() {
        Init();
    }

    public DateTime startsAt {
        // FromBinary reverses ToBinary, so the DateTimeKind is kept as well.
        get { return DateTime.FromBinary(this._startsAt); }
        set { this._startsAt = value.ToBinary(); }
    }
    public DateTime endsAt {
        get { return DateTime.FromBinary(this._endsAt); }
        set { this._endsAt = value.ToBinary(); }
    }

    /// <summary>
    /// The setter reads value.global, country and friends with no null checks, so all three must be
    /// non-null. For each scope it keeps the first entry, in list order, that does not belong to
    /// the current user.
    /// </summary>
    public StateArenaPlayRankLists rankingLists {
        get => _rankingLists;
        set {
            _rankingLists = value;
            List<StateArenaPlay> bestRank = _rankingLists.global.FindAll(_ => _.user.id != SingletonBase<AppStateManager>.Instance.GetUser().id);
            bestRankPlay = bestRank.FirstOrDefault();

            List<StateArenaPlay> bestCountryRank = _rankingLists.country.FindAll(_ => _.user.id != SingletonBase<AppStateManager>.Instance.GetUser().id);
            bestCountryRankPlay = bestCountryRank.FirstOrDefault();

            List<StateArenaPlay> bestFriendRank = _rankingLists.friends.FindAll(_ => _.user.id != SingletonBase<AppStateManager>.Instance.GetUser().id);
            bestFriendRankPlay = bestFriendRank.FirstOrDefault();
        }
    }

    /// <summary>
    /// Gives the first three global entries that are not the player's, or fewer if the list is
    /// short. For example, [A, player, B, C, D] gives [A, B, C]. Returns null when no global list
    /// exists.
    /// </summary>
    public List<StateArenaPlay> GetRankingsForGraphWithoutPlayer() {
        
        if (_rankingLists == null || _rankingLists.global == null)
            return null;

        return _rankingLists.global.FindAll(_ => _.user.id != SingletonBase<AppStateManager>.Instance.GetUser().id).Take(3).ToList();
    }

    /// <summary>
    /// Returns the current user's own entry in the chosen list, or null when the list is missing or
    /// has no entry for the user. An unknown scope falls back to the global list.
    /// </summary>
    public StateArenaPlay GetArenaRankForScope(RankScope scope) {

        if (_rankingLists == null)
            return null;

        var rankingList = new List<StateArenaPlay>();
        switch (scope) {
            case RankScope.Global:
                if (_rankingLists.global == null)
                    return null;
                rankingList = _rankingLists.global;
                break;
            case RankScope.Country:
                if (_rankingLists.country == null)
                    return null;
                rankingList = _rankingLists.country;
                break;
            case RankScope.Friends:
                if (_rankingLists.friends == null)
                    return null;
                rankingList = _rankingLists.friends;
                break;
            default:
                if (_rankingLists.global == null)
                    return null;
                rankingList = _rankingLists.global;
                break;
        }

        var playerRank = rankingList.FirstOrDefault(_ => _.user.id == SingletonBase<AppStateManager>.Instance.GetUser().id);

        if (playerRank != null) {
            return playerRank;
        } else {
            return null;
        }
    }

    /// <summary>
    /// Finds a neighbouring entry for display. With [A, B, player, C] it returns B, the entry just
    /// before the player. When the player is first, as in [player, A], it returns A. If the player
    /// is missing from the list, the first entry stands in, so [A, B] gives B. A single-entry list
    /// or an empty list gives null.
    /// </summary>
    public StateArenaPlay GetRankingClosestToPlayer(RankScope scope) {

        if (_rankingLists == null)
            return null;

        var rankingList = new List<StateArenaPlay>();
        switch (scope) {
            case RankScope.Global:
                if (_rankingLists.global == null) 
                    return null;
                rankingList = _rankingLists.global;
                break;
            case RankScope.Country:
                if (_rankingLists.country == null)
                    return null;
                rankingList = _rankingLists.country;
                break;
            case RankScope.Friends:
                if (_rankingLists.friends == null)
                    return null;
                rankingList = _rankingLists.friends;
                break;
            default:
                if (_rankingLists.global == null)
                    return null;
                rankingList = _rankingLists.global;
                break;
        }

        var playerRank = rankingList.FirstOrDefault(_ => _.user.id == SingletonBase<AppStateManager>.Instance.GetUser().id);

        if (playerRank == null) {
            playerRank = rankingList.FirstOrDefault();
        }

        if (playerRank == null)
            return null;

        // The predicate compares references, so this finds the same object that was matched above.
        int indexOfPlayer = rankingList.FindIndex(_ => _ == playerRank);

        if (indexOfPlayer == 0) {
            if (rankingList.Count > 1) {
                return rankingList[indexOfPlayer + 1];
            }
            return null;
        }

        return rankingList[indexOfPlayer - 1];
    }

    /// <summary>
    /// Only Speedrun has a string. Every other type gives an empty string, which GetTypeFromString
    /// maps back to Undefined.
    /// </summary>
    public static string GetStringFromType(StateArenaType type) {
        switch (type) {
            case StateArenaType.Speedrun: return "speedrun";
        }
        return string.Empty;
    }
    public static StateArenaType GetTypeFromString(string type) {
        switch (type) {
            case "speedrun": return StateArenaType.Speedrun;
            default: return StateArenaType.Undefined;
        }
    }

    /// <summary>
    /// Runs from the constructor, so a new instance always has a non-null arenaPlays. DebugInit has
    /// an empty body.
    /// </summary>
    private void Init() {
        this.arenaPlays = new List<StateArenaPlay>();

        if (AppStateManager.DEBUG_MODE) {
            DebugInit();
        }
    }

    /// <summary>
    /// Meant for instances loaded from a save, where arenaPlays can be null. Plays with a time of
    /// zero or less are dropped. Unfinished plays stored as positive infinity are kept, because
    /// they are greater than zero.
    /// </summary>
    public void ReInit() {

        if (this.arenaPlays == null) {
            this.arenaPlays = new List<StateArenaPlay>();
        }

        arenaPlays.RemoveAll(_ => _.time <= 0f);

        this.bestArenaPlay = this.arenaPlays.OrderBy(ap => ap.time).FirstOrDefault();
        this.lastArenaPlay = this.arenaPlays.LastOrDefault();

        // The ordering is ascending, so an infinite best means every play left is unfinished. In
        // that case there is no best play.
        if (this.bestArenaPlay != null && float.IsInfinity(this.bestArenaPlay.time)) {
            this.bestArenaPlay = null;
        }
    }

    public static StateArena CreateFromArena(ApiStructures.Arena a) {
        StateArena l = new StateArena();
        l.Fill(a);
        return l;
    }

    private void DebugInit() {
    }

    /// <summary>
    /// Both retries and maxRetries take play.retries, and the state is then saved.
    /// </summary>
    public void UpdateArena(StateArenaPlay play) {
        retries = play.retries;
        maxRetries = play.retries;
        playCount = play.playCount;
        SingletonBase<AppStateManager>.Instance.SaveAppState();
    }

    /// <summary>
    /// When no retries are left it returns false and changes nothing. Otherwise the play is added
    /// and marked as started before saving, so an interrupted session can be detected later.
    /// </summary>
    public bool StartArenaPlay(StateArenaPlay inPlay) {

        if (retries > 0) {
            retries -= 1;
            arenaPlays.Add(inPlay);
            lastStartedArenaPlay = inPlay;
            SingletonBase<AppStateManager>.Instance.SaveAppState(); //SAVES BECAUSE OF SERIALIZATION 

            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// A marker that is still set means EndArenaPlay never ran for that play. The play is recorded
    /// with an infinite time, uploaded as hidden from leaderboards and becomes the last play.
    /// </summary>
    public void CheckStartedArenaPlays() {
        if (lastStartedArenaPlay != null) {
            lastStartedArenaPlay.time = float.PositiveInfinity;
            SingletonBase<ZenririoNetworkManager>.Instance.SaveArenaPlay(lastStartedArenaPlay, false, null);
            lastArenaPlay = lastStartedArenaPlay;
            lastStartedArenaPlay = null;
            SingletonBase<AppStateManager>.Instance.SaveAppState();
        }
    }

    /// <summary>
    /// Removes every play stored as unfinished (positive infinity) and saves.
    /// </summary>
    public void ClearUselessArenaPlays() {
        arenaPlays.RemoveAll(_ => _.time == float.PositiveInfinity);
        SingletonBase<AppStateManager>.Instance.SaveAppState();
    }

    /// <summary>
    /// Times that are invalid or infinite are normalised to positive infinity first. Exactly one
    /// upload is made on each call.
    /// </summary>
    public void EndArenaPlay(StateArenaPlay inPlay) {

        bool shouldUploadPlay = false;

        if (float.IsInfinity(inPlay.time) || inPlay.time <= 0f) {
            inPlay.time = float.PositiveInfinity;
        }

        if (bestArenaPlay == null) {
            bestArenaPlay = inPlay;
            shouldUploadPlay = true;
        } else {
            // The check uses >=, so a tie replaces the best. With a best of 30.5 and a new play of
            // 30.5, the new play becomes best and is uploaded again. An infinite play also
            // replaces an infinite best.
            if (bestArenaPlay.time >= inPlay.time) {
                bestArenaPlay = inPlay;
                shouldUploadPlay = true;
            }
        }

        SingletonBase<AppStateManager>.Instance.GetArenaList().SetLastPlayedArena(this);
        lastArenaPlay = inPlay;
        // This is cleared so that CheckStartedArenaPlays does not later treat a finished play as
        // abandoned.
        lastStartedArenaPlay = null;

        if (shouldUploadPlay) {
            if (float.IsInfinity(bestArenaPlay.time)) {
                SingletonBase<ZenririoNetworkManager>.Instance.SaveArenaPlay(bestArenaPlay, false, null); //Do not show on leaderboards, play not finished
            } else {
                SingletonBase<ZenririoNetworkManager>.Instance.SaveArenaPlay(bestArenaPlay, true, null); //Show on leaderboards
            }
        } else {
            SingletonBase<ZenririoNetworkManager>.Instance.SaveArenaPlay(lastArenaPlay, false, null); //Do not show on leaderboards, did not beat the score
        }


        SingletonBase<AppStateManager>.Instance.SaveAppState(); //SAVES BECAUSE OF SERIALIZATION 
    }

    /// <summary>
    /// Runs asynchronously. onComplete runs only when the request succeeds and reports at least one
    /// player count, never on failure. Scope strings other than global, country and friends are
    /// ignored.
    /// </summary>
    public void UpdateCounts(Action onComplete = null) {
        SingletonBase<ZenririoNetworkManager>.Instance.apiArena.GetArena((a, s) => {
            if (s) {
                if (a.meta.players.Length > 0) {

                    foreach (var player in a.meta.players) {
                        switch (player.scope) {
                            case "global":
                                currentGlobalCount = player.count;
                                break;
                            case "country":
                                currentCountryCount = player.count;
                                break;
                            case "friends":
                                currentFriendsCount = player.count;
                                break;
                        }
                    }

                    if (onComplete != null) {
                        onComplete();
                    }
                }
            }
        }, this);
    }
    
    /// <summary>
    /// The start is inclusive and the end exclusive. At the exact end instant the arena is Closed,
    /// and before startsAt it is NotStarted.
    /// </summary>
    public StateArenaState GetArenaState() {
        if (DateTime.UtcNow >= startsAt.ToUniversalTime()) {
            if (DateTime.UtcNow >= endsAt.ToUniversalTime()) {
                return StateArenaState.Closed;
            } else {
                return StateArenaState.Open;
            }
        } else {
            return StateArenaState.NotStarted;
        }
    }

    /// <summary>
    /// The result is negative once the start has passed, and TimeUntillEnd is negative after the
    /// end.
    /// </summary>
    public TimeSpan TimeUntillStart() {
        return startsAt.ToUniversalTime() - DateTime.UtcNow;
    }

    public TimeSpan TimeUntillEnd() {
        return endsAt.ToUniversalTime() - DateTime.UtcNow;
    }

    /// <summary>
    /// DateTime.Parse throws on strings it cannot read. Retries, plays and rankings are left
    /// unchanged.
    /// </summary>
    public void Fill(ApiStructures.Arena a) {
        this.id = a.id;
        this.startsAt = DateTime.Parse(a.start_at);
        this.endsAt = DateTime.Parse(a.end_at);
        this.level = StateLevel.CreateFromLevel(a.level);
        this.type = GetTypeFromString(a.type);
        this.sequence = a.sequence;
    }

    public ApiStructures.Arena GetApiArena() {
        // The "o" round-trip format keeps the full date, time and offset or kind for the API.
        return new ApiStructures.Arena {
            id = this.id,
            start_at = this.startsAt.ToString("o"),
            end_at = this.endsAt.ToString("o"),
            level = this.level.GetApiLevel(),
            type = GetStringFromType(this.type),
            sequence = sequence
        };
    }
}

/// <summary>
/// Pairs a play with an ArenaTimeType and has no logic of its own.
/// </summary>
public class ArenaTimingHolder {
    public StateArenaPlay arenaPlay;
    public ArenaTimeType type;
    public ArenaTimingHolder(StateArenaPlay inArenaPlay, ArenaTimeType inType) {
        arenaPlay = inArenaPlay;
        type = inType;
    }
}

public class ArenaPlayerNameAndTime {
    /// <summary>
    /// These defaults, "No ranking" with an infinite time, represent the absence of a play.
    /// </summary>
    public string name = "No ranking";
    public float time = float.PositiveInfinity; 

    public ArenaPlayerNameAndTime() {
    }

    public ArenaPlayerNameAndTime(string inName, float inTime) {
        name = inName;
        time = inTime;
    }

    /// <summary>
    /// A null play gives the defaults. A play whose user or name is missing still gives its time,
    /// paired with an empty name.
    /// </summary>
    public static ArenaPlayerNameAndTime SetNameAndTime(StateArenaPlay play) {
        if(play != null) {
            if (play.user != null && play.user.name != null) {
                return new ArenaPlayerNameAndTime(play.user.name, play.time);
            } else {
                return new ArenaPlayerNameAndTime(string.Empty, play.time);
            }
        } else {
            return new ArenaPlayerNameAndTime();
        }
    }

}
