/*
 * Passes one activate value to the inherited All method whenever a level ends in any of five ways,
 * each gated by its own flag. The listener is registered only in play mode while the component is
 * enabled. Other event types, and listed ones whose flag is false, do nothing.
 */
using UnityEngine;
using System;

public class LevelEndActivator : ActivatorBase {

    public bool activate;

    public bool levelExitEvent = true;
    public bool levelWon = true;
    public bool levelLost = true;
    public bool replayFinished = true;
    public bool levelStopped = true;

    void OnEnable()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    /// <summary>
    /// Every branch passes the same value; the flags only choose which end events count, so
    /// clearing levelWon ignores wins while losses still fire.
    /// </summary>
    private void LevelEventRecieved(object sender, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.LevelExit && levelExitEvent)
        {
            All(activate);
        }
        else if (e.type == LevelEvent.Type.LevelLost && levelLost)
        {
            All(activate);
        }
        else if (e.type == LevelEvent.Type.LevelWon && levelWon)
        {
            All(activate);
        }
        else if (e.type == LevelEvent.Type.ReplayFinished && replayFinished)
        {
            All(activate);
        }
        else if (e.type == LevelEvent.Type.LevelStopped && levelStopped)
        {
            All(activate);
        }
    }
}
