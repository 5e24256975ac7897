/*
 * Routes five kinds of event (player, network, game, menu lifecycle and level lifecycle) from
 * senders to subscribers through one shared instance. Listeners register with the static Add and
 * Remove methods, which reach the private events through the singleton Instance. Senders call the
 * matching Send method, which runs the subscribed handlers synchronously, in subscription order,
 * with this hub as sender. If a handler throws, the remaining handlers are skipped and the
 * exception reaches the sender. Menu analytics are not routed here; they are forwarded to
 * MenuLifecycleManager.
 */
using System;

public class EventManager : SingletonBase<EventManager>
{
    event EventHandler<PlayerEvent> playerEvents;
    event EventHandler<NetworkEvent> networkEvents;
    event EventHandler<GameEvent> gameEvents;
    event EventHandler<MenuLifecycleEvent> menuLifecycleEvents;
    event EventHandler<LevelLifecycleEvent> levelLifecycleEvents;

    public void SendMenuLifecycleEvent(MenuLifecycleEvent e)
    {
        // Copying the delegate to a local before the null check means a listener removed between
        // the check and the call cannot turn the call into a null invocation. With no listeners,
        // the event is silently dropped.
        EventHandler<MenuLifecycleEvent> handler = menuLifecycleEvents;
        if (handler != null)
            handler(this, e);
    }

    public void SendLevelLifecycleEvent(LevelLifecycleEvent e)
    {
        EventHandler<LevelLifecycleEvent> handler = levelLifecycleEvents;
        if (handler != null)
            handler(this, e);
    }

    public void SendPlayerEvent(PlayerEvent e)
    {
        EventHandler<PlayerEvent> handler = playerEvents;
        if (handler != null)
            handler(this, e);
    }

    public void SendNetworkEvent(NetworkEvent e)
    {
        EventHandler<NetworkEvent> handler = networkEvents;
        if (handler != null)
            handler(this, e);
    }

    public void SendGameMessage(GameEvent e)
    {
        EventHandler<GameEvent> handler = gameEvents;
        if (handler != null)
            handler(this, e);
    }

    /// <summary>
    /// This raises no event on this hub; it only passes the three values on to the
    /// MenuLifecycleManager instance.
    /// </summary>
    public void SendAnalyticMenuEvent(string routeId, object param, string tabId)
    {
        MenuLifecycleManager.Instance.SendAnalyticMenuEvent(routeId, param, tabId);
    }

    public static void AddMenuLifecycleEventListener(EventHandler<MenuLifecycleEvent> listener)
    {
        // When no instance exists, the call returns without storing the listener, so it is never
        // called, even after an instance appears. The same guard is on every Add and Remove
        // method.
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.menuLifecycleEvents += listener;
    }
    public static void RemoveMenuLifecycleEventEventListener(EventHandler<MenuLifecycleEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        // Removing a delegate that was never added leaves the event unchanged. A delegate added
        // twice must be removed twice.
        EventManager.Instance.menuLifecycleEvents -= listener;
    }

    public static void AddLevelLifecycleEventListener(EventHandler<LevelLifecycleEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.levelLifecycleEvents += listener;
    }
    public static void RemoveLevelLifecycleEventEventListener(EventHandler<LevelLifecycleEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.levelLifecycleEvents -= listener;
    }

    public static void AddPlayerEventListener(EventHandler<PlayerEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.playerEvents += listener;
    }
    public static void RemovePlayerEventListener(EventHandler<PlayerEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.playerEvents -= listener;
    }

    public static void AddNetworkListener(EventHandler<NetworkEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.networkEvents += listener;
    }
    public static void RemoveNetworkListener(EventHandler<NetworkEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.networkEvents -= listener;
    }

    public static void RemoveGameEventsListener(EventHandler<GameEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.gameEvents -= listener;
    }
    public static void AddGameEventsListener(EventHandler<GameEvent> listener)
    {
        if (EventManager.Instance == null)
            return;
        EventManager.Instance.gameEvents += listener;
    }
}
