/// <summary>
/// How a level is played: alone, against ghosts, watching best runs, or in the arena.
/// </summary>
public enum PlayMode
{
    None,
    Solo,
    WithFriends,
    BestWithPlayer,
    BestWithoutPlayer,
    RandomWithPlayer,
    Arena,
    ArenaReplay
}
