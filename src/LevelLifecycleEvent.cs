/*
 * Carries the level lifecycle snapshot from before and after a change, both set by the single
 * constructor.
 */
using System;

public class LevelLifecycleEvent : EventArgs
{
    public LevelLifecycleManager.Snapshot oldSnapshot;
    public LevelLifecycleManager.Snapshot newSnapshot;
    public LevelLifecycleEvent(LevelLifecycleManager.Snapshot inOldSnapshot, LevelLifecycleManager.Snapshot inNewSnapshot)
    {
        oldSnapshot = inOldSnapshot;
        newSnapshot = inNewSnapshot;
    }
}
