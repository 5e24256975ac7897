/*
 * Spine animation subclass that carries a playback window, a start and an end time within the
 * clip, and keeps its duration equal to the window's length. Both constructors copy the base
 * fields and set the window to the whole clip, from zero to the original duration. Setting either
 * bound recomputes the duration once both are set, and a static lookup finds a clip by name in a
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine;

[Serializable]
public class RbtAnimation : Spine.Animation
{
    /// <summary>
    /// NegativeInfinity marks a bound as not yet set, and CheckDuration skips recalculation while
    /// either bound still holds it.
    /// </summary>
    public float _startTime = float.NegativeInfinity;
    public float _endTime = float.NegativeInfinity;

    public RbtAnimation(String name, ExposedList<Timeline> timelines, float duration) : base(name, timelines, duration)
    {
        this.name = name;
        this.timelines = timelines;
        this.duration = duration;

        // The start is assigned while the end is still unset, so the duration is untouched until
        // endTime is set, and then duration minus zero leaves it unchanged.
        startTime = 0;
        endTime = duration;
    }

    public RbtAnimation(Spine.Animation anim) : base(anim)
    {
        name = anim.name;
        timelines = anim.timelines;
        duration = anim.duration;

        startTime = 0;
        endTime = anim.duration;
    }

    public float startTime
    {
        get { return _startTime; }
        set
        {
            _startTime = value;
            CheckDuration();
        }
    }

    public float endTime
    {
        get { return _endTime; }
        set
        {
            _endTime = value;
            CheckDuration();
        }
    }

    void CheckDuration()
    {
        if (_startTime != float.NegativeInfinity && _endTime != float.NegativeInfinity)
        {
            // For example, start 0.5 and end 2.0 give a duration of 1.5.
            duration = endTime - startTime;
        }
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("RBTAnimation.Name:" + Name + " starttime:" + startTime + " endTime:" + endTime);
        return sb.ToString();
    }

    public static RbtAnimation GetAnimationFromName(List<RbtAnimation> availableAnimations, string name)
    {
        // LINQ First throws InvalidOperationException when no name matches, so callers must expect
        // an exception rather than null.
        return availableAnimations.First(x => x.name == name);
    }
}
