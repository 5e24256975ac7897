using System;

/// <summary>
/// Client copy of the player's play of one story level. stars holds the par time, coins and
/// no-respawn stars in that order, the same order as LevelStars.
/// </summary>
[Serializable]
public class StateLevelPlay
{
    public int id;
    public StateLevel level;
    public int sequence;
    public bool unlocked;
    public bool finished;
    public bool isCutscene;
    public bool levelInfoAnimationPlayed;
    public string replay;
    public bool replayUnlocked;
    public float time;
    public bool[] stars;
    public int playCount;

    public StateLevelPlay()
    {
    }

    /// <summary>
    /// Null when no stars are known yet.
    /// </summary>
    public LevelStars GetLevelStars()
    {
        if (stars == null || stars.Length < 3)
        {
            return null;
        }

        return new LevelStars(stars[0], stars[1], stars[2]);
    }

    public void SetLevelStars(LevelStars levelStars)
    {
        stars = new bool[] { levelStars.star1ParTime, levelStars.star2Coins, levelStars.star3NoRespawn };
    }

    /// <summary>
    /// Kept in the saved state, and carried over when the server list replaces this play.
    /// </summary>
    public void SetLevelInfoAnimationPlayed()
    {
        levelInfoAnimationPlayed = true;
        SingletonBase<AppStateManager>.Instance.SaveAppState();
    }

    /// <summary>
    /// A play counts as finished once the server holds a time for it.
    /// </summary>
    public void Fill(ApiStructures.LevelPlay lp)
    {
        id = lp.id;
        level = StateLevel.CreateFromLevel(lp.level);
        sequence = lp.sequence;
        unlocked = lp.unlocked;
        replay = lp.replay;
        time = lp.time;
        finished = lp.time > 0f;
        replayUnlocked = lp.replay_unlocked;
        stars = lp.stars;
        playCount = lp.play_count;
    }

    public ApiStructures.LevelPlay GetApiLevelPlay()
    {
        ApiStructures.LevelPlay lp = new ApiStructures.LevelPlay();
        lp.id = id;
        lp.level = level.GetApiLevel();
        lp.sequence = sequence;
        lp.unlocked = unlocked;
        lp.replay = replay;
        lp.time = time;
        lp.replay_unlocked = replayUnlocked;
        lp.stars = stars;
        lp.play_count = playCount;
        return lp;
    }

    public static StateLevelPlay CreateFromLevelPlay(ApiStructures.LevelPlay lp)
    {
        StateLevelPlay e = new StateLevelPlay();
        e.Fill(lp);
        return e;
    }

    /// <summary>
    /// Copies every field of from into to. The level is shared, the stars are copied.
    /// </summary>
    public static void Copy(StateLevelPlay from, StateLevelPlay to)
    {
        to.id = from.id;
        to.level = from.level;
        to.sequence = from.sequence;
        to.unlocked = from.unlocked;
        to.finished = from.finished;
        to.isCutscene = from.isCutscene;
        to.levelInfoAnimationPlayed = from.levelInfoAnimationPlayed;
        to.replay = from.replay;
        to.replayUnlocked = from.replayUnlocked;
        to.time = from.time;
        to.stars = from.stars == null ? null : (bool[])from.stars.Clone();
        to.playCount = from.playCount;
    }

    public StateLevelPlay GetCopy()
    {
        StateLevelPlay copy = new StateLevelPlay();
        Copy(this, copy);
        return copy;
    }
}
