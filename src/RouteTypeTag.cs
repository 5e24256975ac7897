/// <summary>
/// Kinds of route; notification actions never interrupt LEVEL or ARENA routes.
/// </summary>
public enum RouteTypeTag
{
    DEFAULT,
    MAIN_MENU,
    LEVEL,
    LEVEL_MENU,
    ARENA,
    ARENA_MENU,
    SHOP_MENU
}
