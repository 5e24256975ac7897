using System;

/// <summary>
/// One leaderboard entry of a level: the user, their best time and replay, and their rank.
/// </summary>
[Serializable]
public class StateLevelPlayRank
{
    /// <summary>
    /// The id of the level play the entry comes from.
    /// </summary>
    public int id;
    public int rank;
    public float time;
    public string replay;
    public StateLevel level;
    public StateUser user;

    public StateLevelPlayRank()
    {
    }

    public void FillWithUser(ApiStructures.LevelPlayLeaderboard l)
    {
        id = l.id;
        rank = l.rank;
        time = l.time;
        replay = l.replay;
        level = StateLevel.CreateFromLevel(l.level);
        user = new StateUser();
        user.Fill(l.user);
    }
}
