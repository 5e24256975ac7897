using System;

/// <summary>
/// Carries the menu state before and after a route change, so listeners can react to particular
/// transitions.
/// </summary>
public class MenuLifecycleEvent : EventArgs
{
    public MenuLifecycleManager.Snapshot oldSnapshot;
    public MenuLifecycleManager.Snapshot newSnapshot;
    public MenuLifecycleEvent(MenuLifecycleManager.Snapshot inOldSnapshot, MenuLifecycleManager.Snapshot inNewSnapshot)
    {
        oldSnapshot = inOldSnapshot;
        newSnapshot = inNewSnapshot;
    }
}
