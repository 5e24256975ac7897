/// <summary>
/// Tag names set on scene objects and compared in code.
/// </summary>
public static class TAGS
{
    /// <summary>
    /// Player and Untagged are Unity's built-in tags; each other value here must also exist in the
    /// project's Tag Manager for objects to carry it.
    /// </summary>
    public const string PLAYER = "Player";
    public const string OPPONENT = "Opponent";
    public const string BOX = "Box";
    public const string WALL = "Wall";
    /// <summary>
    /// Tag comparisons are exact and case-sensitive, so each value must match the tag's spelling in
    /// the Tag Manager.
    /// </summary>
    public const string FLOOR = "Floor";
    public const string STICKYWALL = "StickyWall";
    public const string BOUNCYWALL = "BouncyWall";
    public const string GRAPPLE_POINT = "GrapplePoint";
    public const string MOVING_PLATFORM = "MovingPlatform";
    public const string MOVING_PLATFORM_GRAPPLE_POINT = "MovingPlatformGrapplePoint";
    public const string KILL = "Kill";
    public const string WIN = "Win";
    public const string COIN = "Coin";
    public const string SHOORIKEN = "Shooriken";
    public const string LEVEL_SETTINGS = "LevelSettings";
    public const string PRELOAD_STUFF = "PreloadStuff";
    public const string START_POSITION = "StartPosition";
    public const string TIME_SPLIT = "TimeSplit";
    /// <summary>
    /// Unity's default tag, held by any object not given another.
    /// </summary>
    public const string UNTAGGED = "Untagged";
    public const string FOR_DUMMIES_TRIGGER = "ForDummiesTrigger";
    public const string FOR_DUMMIES_RESET = "ForDummiesReset";
    public const string FOR_DUMMIES_TAP = "ForDummiesTap";
}
