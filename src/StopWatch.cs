using UnityEngine;

/// <summary>
/// Counts a duration in game time from its creation. Remaining is the time past the end, so it is
/// negative until the duration has passed.
/// </summary>
public class StopWatch
{
    private float endTime;

    public StopWatch(float duration)
    {
        endTime = Time.time + duration;
    }

    public bool Passed()
    {
        return Time.time >= endTime;
    }

    public float Remaining()
    {
        return Time.time - endTime;
    }

    /// <summary>
    /// Moves the end by delta seconds; a negative delta shortens the duration.
    /// </summary>
    public void ModifyTime(float delta)
    {
        endTime += delta;
    }
}
