/*
 * Builds and checks a dictionary of named time ranges inside a Spine animation, taken from its
 * event keys. FillDict scans the event timelines, using each event's ToString as the key. An
 * intValue of 0 sets the start time and 1 sets the end time. CheckDict then confirms that every
 * entry received both.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine;

public class SpineUtils
{
    public static void FillDict(System.Collections.Generic.Dictionary<string, RbtAnimation> animationDict, Spine.Animation animation)
    {
        foreach (var timeline in animation.Timelines)
        {
            if (timeline is Spine.EventTimeline)
            {
                var eTimeline = (Spine.EventTimeline)timeline;
                foreach (var e in eTimeline.Events)
                {
                    var animationName = e.ToString();
                    if (!animationDict.ContainsKey(animationName))
                    {
                        // The NegativeInfinity passed here is the value CheckDict treats as unset.
                        animationDict[animationName] = new RbtAnimation(animationName, animation.timelines, float.NegativeInfinity);
                    }
                    var r = animationDict[animationName];
                    // Other intValues are ignored, and a repeated marker overwrites the earlier
                    // one. Example: events with the same name at 0.5 (intValue 0) and 1.2
                    // (intValue 1) give a range from 0.5 to 1.2.
                    if (e.intValue == 0)
                    {
                        r.startTime = e.time;
                    }
                    else if (e.intValue == 1)
                    {
                        r.endTime = e.time;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops at the first entry that is missing a start or end time, logs it and returns false. An
    /// empty dictionary returns true.
    /// </summary>
    public static bool CheckDict(System.Collections.Generic.Dictionary<string, RbtAnimation> dict)
    {
        foreach (var entry in dict.Values)
        {
            if (entry.startTime == float.NegativeInfinity)
            {
                UnityEngine.Debug.LogError("Missing value startTime for:" + entry.Name);
                return false;
            }
            if (entry.endTime == float.NegativeInfinity)
            {
                UnityEngine.Debug.LogError("Missing value endTime for:" + entry.Name);
                return false;
            }
        }

        return true;
    }
}
