/*
 * Counts down in fixed time: Start records Time.fixedTime, the duration and a callback, and Tick
 * calls the callback with true once fixedTime has advanced by the duration, while a paused tick
 * pushes the start forward by one fixed step.
 */
using System;
using UnityEngine;

[Serializable]
public class TimerFixedUpdate : CoroutineTimerParam
{
    float dur;
    float startTime;
    Action<bool> cb;
    public bool done = true;

    public TimerFixedUpdate()
    {

    }

    public void Start(float duration, Action<bool> callback)
    {
        // Restarting an unfinished timer first calls the old callback with false.
        if (!done && cb != null)
            cb(false);

        done = false;
        startTime = Time.fixedTime;
        dur = duration;
        cb = callback;
    }

    public void Tick(bool paused)
    {
        if (paused == true)
            startTime += Time.fixedDeltaTime;

        if (!isActive)
            return;

        if (!done && Time.fixedTime - startTime >= dur)
        {
            done = true;
            if (cb != null)
                cb(true);
        }
    }
}
