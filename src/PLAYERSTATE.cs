/// <summary>
/// Player states. Replays store them as bytes (state times 2, plus 1 when facing left), so the
/// order must not change.
/// </summary>
public enum PLAYERSTATE
{
    BASE,
    IDLE,
    FLY,
    WIND_UP,
    WALL_SLIDING,
    WALL_SLIDING_WIND_UP,
    WALL_JUMPING,
    GRAPPLED,
    SHOOTING,
    CARROT,
    DEAD
}
