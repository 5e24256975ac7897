/*
 * Serializable DOTween settings for a float, Vector2 or Vector3 target, each with a delay, a
 * duration (default 0.2 s), an Ease (default OutElastic) and an overshoot (default 0.5), shown in
 * the inspector.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable]
public class TweenParameters
{
    public float value;
    public float delay;
    public float duration = 0.2f;
    public Ease ease = Ease.OutElastic;
    public float overshoot = 0.5f;
}
[Serializable]
public class TweenParametersVector2
{
    public float delay;
    public Vector2 value = Vector2.zero;
    public float duration = 0.2f;
    public Ease ease = Ease.OutElastic;
    public float overshoot = 0.5f;
}
[Serializable]
public class TweenParametersVector3
{
    public float delay;
    public Vector3 value = Vector3.zero;
    public float duration = 0.2f;
    public Ease ease = Ease.OutElastic;
    public float overshoot = 0.5f;
}
