/*
 * Passes the activate value to the inherited All method once a game or replay starts, either at
 * once or after a random real-time delay, and then turns itself off. It listens to level events
 * only while enabled in play mode. Setting enabled to false runs OnDisable, which drops the
 * listener, so each enable yields at most one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStartActivator : ActivatorBase
{

    [Space(10)]
    [InfoLabel("Should components be activated or deactivated.")]
    public bool activate = true;

    [Space(10)]
    [InfoLabel("Random from x to y secs. (0,0) - no delay.")]
    public Vector2 delay = Vector2.zero;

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

    private void LevelEventRecieved(object sender, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.GameStart ||
            e.type == LevelEvent.Type.ReplayStart)
        {
            if (delay != Vector2.zero)
            {
                StartCoroutine(DelayedStart());
            }
            else
            {
                All(activate);
                enabled = false;
            }
        }
    }

    private IEnumerator DelayedStart()
    {
        // Real time, so a paused or slowed Time.timeScale does not stretch the wait; a delay of
        // (1, 3) waits between 1 and 3 real seconds.
        yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(delay.x, delay.y));
        All(activate);
        enabled = false;
    }
}
