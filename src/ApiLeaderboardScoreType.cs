/// <summary>
/// Which point total a leaderboard ranks: arena points, level points or best times.
/// </summary>
public enum ApiLeaderboardScoreType
{
    Arena,
    Level,
    Best
}
