/*
 * Describes how a UI panel animates in or out: a direction, a DOTween duration and ease, and
 * callback lists for the start and end. Static helpers build the matching reverse animation and an
 * instant one. Copies are shallow, so a copy shares the callback lists unless they are replaced.
 */
using System.Collections.Generic;
using System;
using DG.Tweening;



[Serializable]
public class PanelAnimationParam
{
    public PanelAnimationDirection direction = PanelAnimationDirection.SlideDown;
    public float duration = 0.4f;
    public Ease ease = Ease.OutBack;
    public float easeOvershoot = 1.05f;

    /// <summary>
    /// Both lists are plain references, so MemberwiseClone copies share them; GetInverseParam
    /// either replaces them or keeps the shared instances on purpose.
    /// </summary>
    public List<Action> animationStart = new List<Action>();
    public List<Action> animationEnd = new List<Action>();

    // defines whether this animation is the same at out time and like when this one animation started, or should it find other animation.
    public bool syncHideAnimation = true;

    public PanelAnimationParam(PanelAnimationDirection inDirection)
    {
        direction = inDirection;
    }

    /// <summary>
    /// Pairs each slide with its opposite and each fade with the other, e.g. SlideLeft gives
    /// SlideRight; Instant and any value without a case map to Instant.
    /// </summary>
    public static PanelAnimationDirection InverseDirection(PanelAnimationDirection direction)
    {
        switch (direction)
        {
            case PanelAnimationDirection.Instant: return PanelAnimationDirection.Instant;
            case PanelAnimationDirection.SlideDown: return PanelAnimationDirection.SlideUp;
            case PanelAnimationDirection.SlideUp: return PanelAnimationDirection.SlideDown;
            case PanelAnimationDirection.SlideLeft: return PanelAnimationDirection.SlideRight;
            case PanelAnimationDirection.SlideRight: return PanelAnimationDirection.SlideLeft;
            case PanelAnimationDirection.FadeIn: return PanelAnimationDirection.FadeOut;
            case PanelAnimationDirection.FadeOut: return PanelAnimationDirection.FadeIn;
            default: return PanelAnimationDirection.Instant;
        }
    }

    public override string ToString()
    {
        return "direction:" + direction + " duration:" + duration + " sync:" + syncHideAnimation;
    }

    public PanelAnimationParam ShallowCopy()
    {
        return (PanelAnimationParam)MemberwiseClone();
    }

    /// <summary>
    /// Returns null for null input. With clearActions false, the inverse keeps the very same list
    /// objects, so a callback added to either param runs for both.
    /// </summary>
    public static PanelAnimationParam GetInverseParam(PanelAnimationParam param, bool clearActions = true)
    {
        if (param == null) return null;

        PanelAnimationParam p = param.ShallowCopy();
        p.direction = InverseDirection(param.direction);

        if (clearActions)
        {
            p.animationStart = new List<Action>();
            p.animationEnd = new List<Action>();
        }
        else
        {
            p.animationStart = param.animationStart;
            p.animationEnd = param.animationEnd;
        }

        return p;
    }

    /// <summary>
    /// Sets duration to 0 as well as the Instant direction, overriding the 0.4 default.
    /// </summary>
    public static PanelAnimationParam GetInstant()
    {
        PanelAnimationParam param = new PanelAnimationParam(PanelAnimationDirection.Instant);
        param.duration = 0;

        return param;
    }
}
