using System;

/// <summary>
/// One run in an arena. The player's own runs are saved with the arena and have no user;
/// leaderboard entries carry the user who made them.
/// </summary>
[Serializable]
public class StateArenaPlay
{
    public int id;
    /// <summary>
    /// Infinity marks a run that was started but not finished.
    /// </summary>
    public float time;
    public string replay;
    public int retries;
    public int playCount;
    public int rank;
    public int points;
    public ApiStructures.ArenaPlayMetadata metadata;
    public StateUser user;

    public StateArenaPlay()
    {
    }

    public void Fill(ApiStructures.ArenaPlay a)
    {
        id = a.id;
        time = a.time;
        replay = a.replay;
        retries = a.retries;
        playCount = a.play_count;
        rank = a.rank;
        points = a.points;
        metadata = a.metadata;
    }

    public void FillWithUser(ApiStructures.ArenaPlayLeaderboard a)
    {
        id = a.id;
        time = a.time;
        replay = a.replay;
        rank = a.rank;
        points = a.points;
        metadata = a.metadata;
        user = new StateUser();
        user.Fill(a.user);
    }

    public ApiStructures.ArenaPlay GetApiArenaPlay()
    {
        ApiStructures.ArenaPlay a = new ApiStructures.ArenaPlay();
        a.id = id;
        a.time = time;
        a.replay = replay;
        a.retries = retries;
        a.play_count = playCount;
        a.rank = rank;
        a.points = points;
        a.metadata = metadata;
        return a;
    }
}
