/*
 * Pairs a float time with an integer id, both public and set by the constructor.
 */
using UnityEngine;

public class TimeSplitEntry
{
    public TimeSplitEntry(float inTime, int inId)
    {
        time = inTime;
        id = inId;
    }
    public int id;
    public float time;
}
