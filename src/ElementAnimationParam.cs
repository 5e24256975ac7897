using System;
using UnityEngine;

/// <summary>
/// One element of a panel that moves from startPosition to tween.value when the panel reaches the
/// trigger (UIPanelBase.DoAnimations).
/// </summary>
[Serializable]
public class ElementAnimationParam
{
    public enum Trigger
    {
        PreShow,
        GainFocus
    }

    public Trigger trigger;
    public RectTransform element;
    public Vector2 startPosition;
    public TweenParametersVector2 tween;
}
