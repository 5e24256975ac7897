/*
 * Variant of SpineAnimationController that takes its AnimationState from a SkeletonGraphic on the
 * same object. It reinitializes each time it is enabled, and exposes the graphic and its
 * timeScale.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class SpineAnimationControllerUI : SpineAnimationController
{
    //used for UI animations instead of animating the skeletonAnimation
    private SkeletonGraphic skeletonGraphic;

    /// <summary>
    /// OnEnable runs before Start, so the state is ready from the first enable and again after each
    /// re-enable.
    /// </summary>
    void OnEnable()
    {
        Initialize();
    }
    
    protected override void Initialize()
    {
        skeletonGraphic = GetComponent<SkeletonGraphic>();
        
        if (skeletonGraphic == null)
        {
            Debug.LogError("Missing SkeletonGraphic component for SpineAnimationControllerUI on object:" + name);
            return;
        }
        
        _animationState = skeletonGraphic.AnimationState;
        initialized = true;
    }

    public void SetTimescale(float value)
    {
        // Needs a SkeletonGraphic found by Initialize; without one, skeletonGraphic is null here.
        skeletonGraphic.timeScale = value;
    }

    public SkeletonGraphic GetSkeletonGraphic()
    {
        return skeletonGraphic;
    }
}
