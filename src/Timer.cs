using UnityEngine;

/// <summary>
/// Level timer in game time. CountUp reports the time since Start, CountDown the time left of the
/// limit; only a countdown can run out. Stop freezes the reading until the next Start.
/// </summary>
public class Timer
{
    private TimerType type;
    private float limit;
    private float startTime;
    private float stoppedTime;
    private bool running;

    public Timer(TimerType inType, float inLimit, bool startNow)
    {
        type = inType;
        limit = inLimit;
        if (startNow)
        {
            Start();
        }
    }

    public void Start()
    {
        startTime = Time.time;
        running = true;
    }

    public void Stop()
    {
        if (running)
        {
            stoppedTime = Time.time - startTime;
            running = false;
        }
    }

    private float GetElapsed()
    {
        return running ? Time.time - startTime : stoppedTime;
    }

    public float GetTime()
    {
        if (type == TimerType.CountDown)
        {
            return Mathf.Max(0f, limit - GetElapsed());
        }
        return GetElapsed();
    }

    public bool DidTimerRanOut()
    {
        return type == TimerType.CountDown && GetElapsed() >= limit;
    }
}
