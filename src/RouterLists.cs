/*
 * Maps each UI route name to a coroutine and a route-type tag, and lets Route components attach
 * themselves to those entries by id. Every entry runs UIRootAction. UIRootAction waits for the
 * scene's UIRoot and resolves the named panel entry. Only when that entry's tag differs from the
 * last tag loaded does it tear down the non-always panels, optionally fade and load an empty
 * level, and then build the panels for the new tag. MainMenuAction instead blocks until a Route
 * has been registered for the name, so AddRoute must run for that id before it can finish.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public static class RouterLists
{
    /// <summary>
    /// Keys are the only ids AddRoute accepts, so a Route whose id is missing here is never
    /// attached. Every entry shares UIRootAction and differs only in its RouteTypeTag.
    /// </summary>
    public static Dictionary<string, RouteData> staticRoutes = new Dictionary<string, RouteData>
    {
        {"INPUT_PANEL",   new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU )},
        {"MAIN_MENU",     new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU )},
        {"LEVEL_SELECT",  new RouteData(UIRootAction, RouteTypeTag.LEVEL_MENU)},
        {"HELP",          new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU )},
        {"USERNAME_DIALOG", new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"DEBUG_PANEL",   new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU )},
        {"SHOP_PANEL",    new RouteData(UIRootAction, RouteTypeTag.SHOP_MENU)},
        {"WIN_PANEL",     new RouteData(UIRootAction, RouteTypeTag.LEVEL )},
        {"REPLAY_PANEL",  new RouteData(UIRootAction, RouteTypeTag.LEVEL )},
        {"PAUSE_PANEL",   new RouteData(UIRootAction, RouteTypeTag.LEVEL )},
        {"DEATH_PANEL",   new RouteData(UIRootAction, RouteTypeTag.LEVEL )},
        {"DEATH_PANEL_ALTERNATE",   new RouteData(UIRootAction, RouteTypeTag.LEVEL )},
        {"LEVEL_INFO",    new RouteData(UIRootAction, RouteTypeTag.LEVEL_MENU)},
        {"LEVEL_INFO_D",  new RouteData(UIRootAction, RouteTypeTag.LEVEL_MENU)},
        {"PLAY_PANEL",    new RouteData(UIRootAction, RouteTypeTag.LEVEL )},
        {"INTRO_PANEL",   new RouteData(UIRootAction, RouteTypeTag.LEVEL )},
        {"NOTIFICATIONS_DIALOG", new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU )},
        {"ARENA_FIRST",          new RouteData(UIRootAction, RouteTypeTag.ARENA_MENU)},
        {"ARENA_MAIN",         new RouteData(UIRootAction, RouteTypeTag.ARENA_MENU) },
        {"ARENA_SUMMARY",         new RouteData(UIRootAction, RouteTypeTag.ARENA_MENU)},
        {"HELP_DIALOG",          new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"EMPTY_ROUTE",   new RouteData(UIRootAction, RouteTypeTag.LEVEL )},
        {"ARENA_DEATH_PANEL",   new RouteData(UIRootAction, RouteTypeTag.ARENA )},
        {"ARENA_INTRO_PANEL",   new RouteData(UIRootAction, RouteTypeTag.ARENA )},
        {"ARENA_PAUSE_PANEL",   new RouteData(UIRootAction, RouteTypeTag.ARENA )},
        {"ARENA_PLAY_PANEL",    new RouteData(UIRootAction, RouteTypeTag.ARENA )},
        {"ARENA_REPLAY_PANEL",  new RouteData(UIRootAction, RouteTypeTag.ARENA )},
        {"ARENA_BETWEEN_PANEL",  new RouteData(UIRootAction, RouteTypeTag.ARENA )},
        {"ARENA_PAY_DIALOG",          new RouteData(UIRootAction, RouteTypeTag.ARENA_MENU )},
        {"GOLD_RECIEVED",    new RouteData(UIRootAction, RouteTypeTag.LEVEL)},
        {"LOOTBOX_RECIEVED",    new RouteData(UIRootAction, RouteTypeTag.LEVEL)},
        {"PROFILE_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"LOOTBOX_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"DAILY_CHALLENGES_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"DAILY_REWARD_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"SETTINGS_PANEL_NEW",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"MESSAGES_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"DAILY_CHALLENGE_PAUSE_PANEL",    new RouteData(UIRootAction, RouteTypeTag.LEVEL)},
        {"DAILY_CHALLENGE_FAIL_PANEL",    new RouteData(UIRootAction, RouteTypeTag.LEVEL)},
        {"NOT_TALL_ENOUGH_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"ARENA_UNLOCKED",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"CHOOSE_MEH_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"ARENA_COMPLETED_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"ARENA_HELP_PANEL",    new RouteData(UIRootAction, RouteTypeTag.ARENA_MENU)},
        {"EXIT_LEVEL_DIALOG",    new RouteData(UIRootAction, RouteTypeTag.LEVEL)},
        {"FIRST_TIME",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"FIRST_TIME_AFTER",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"RABBIT_RUSH_LOCKED",    new RouteData(UIRootAction, RouteTypeTag.LEVEL_MENU)},
        {"REPLAY_AFTER",    new RouteData(UIRootAction, RouteTypeTag.LEVEL)},
        {"LOADING_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"FAILURE_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"CONNECT_FACEBOOK_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"ARENA_LOOTBOX_PANEL",    new RouteData(UIRootAction, RouteTypeTag.ARENA_MENU)},
        {"USER_DETECTED_PANEL",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
        {"EXIT_GAME",    new RouteData(UIRootAction, RouteTypeTag.MAIN_MENU)},
    };


    /// <summary>
    /// UIRootAction treats tags absent from this map as false, so outside preload only MainMenu
    /// forces the empty-level load.
    /// </summary>
    public static Dictionary<UIPanelTags, bool> loadEmptySceneOnTag = new Dictionary<UIPanelTags, bool>
    {
        { UIPanelTags.MainMenu, true},
        { UIPanelTags.PlayMode, false},
    };

    public static void AddRoute(Route route)
    {
        // Registration replaces any Route already stored for the id, so the last caller wins.
        if (staticRoutes.ContainsKey(route.id))
        {
            staticRoutes[route.id].route = route;
        }
        else
        {
            Debug.LogError("Route " + route.id + " does not exist in the Router static list.");
        }
    }

    public static IEnumerator UIRootAction(string routeName)
    {
        if(SceneSingletonBase<UIRoot>.Instance == null)
        {
            // UIRoot may not exist yet when a route fires during scene startup, so WaitWhile
            // re-checks every frame until it appears.
            yield return new WaitWhile(() => SceneSingletonBase<UIRoot>.Instance == null);
        }

        UIPanelEntry entry = SceneSingletonBase<UIRoot>.Instance.FindEntry(routeName);

        // Routing to a panel whose tag is already loaded does nothing, and the existing panels
        // stay in place.
        if(entry.tag != SceneSingletonBase<UIRoot>.Instance.GetLastTagLoaded())
        {
            var showTransition = true;
            // During preload the fade is skipped, but the empty level is still loaded below.
            if(LevelLifecycleManager.IsThisPreload())
            {
                showTransition = false;
            }

            SceneSingletonBase<UIRoot>.Instance.DestroyNonAlwaysPanels();

            // The empty level loads either during preload or when the map marks the entry's tag
            // true, for example MainMenu but not PlayMode.
            if(LevelLifecycleManager.IsThisPreload() || (loadEmptySceneOnTag.ContainsKey(entry.tag) && loadEmptySceneOnTag[entry.tag]))
            {
                if(showTransition)
                {
                    // The coroutine is started on the transition canvas because a static class
                    // cannot own one, and yielding it holds the switch until the fade-in
                    // completes.
                    yield return SceneSingletonBase<UITransitionCanvas>.Instance.StartCoroutine(UITransitionCanvas.WaitForFadeIn(null, -1f, UITransitionCanvas.FadeType.FadeIn));
                }
                // Unused assets are released after the old panels are destroyed and before the
                // empty level loads.
                Resources.UnloadUnusedAssets();
                // Panels for the new tag are built only after this load coroutine returns.
                yield return SingletonBase<LoadManager>.Instance.StartCoroutine(SingletonBase<LoadManager>.Instance.LoadEmptyLevel(true));
            }
            SceneSingletonBase<UIRoot>.Instance.InstantiatePanelsWithTag(entry.tag);
        }
    }

    public static IEnumerator MainMenuAction(string routeName)
    {
        if (routeName == null)
        {
            Debug.LogError("routeName is null!");
            yield break;
        }
        else
        {
            while (true)
            {
                // Polls once per frame until AddRoute has set a Route for this name. A name
                // missing from staticRoutes makes the indexer throw KeyNotFoundException.
                if (staticRoutes[routeName].route != null)
                {
                    break;
                }
                yield return null;
            }
        }
    }
}
