/// <summary>
/// Leaderboard is the top of the list; Ranking is the list around the player plus the leaders.
/// </summary>
public enum ApiLeaderboardType
{
    Leaderboard,
    Ranking
}
