/*
 * Variant of SpineAnimationController that takes its AnimationState from a
 * SkeletonGraphicMultiObject on the same object. When none is present it logs an error and stays
 * uninitialized.
 */
using Spine.Unity.Modules;
using UnityEngine;

public class SpineAnimationControllerUIMulti : SpineAnimationController
{
    //used for UI animations instead of animating the skeletonAnimation
    private SkeletonGraphicMultiObject skeletonGraphic;
    
    protected override void Initialize()
    {
        skeletonGraphic = GetComponent<SkeletonGraphicMultiObject>();
        
        if (skeletonGraphic == null)
        {
            Debug.LogError("Missing SkeletonGraphicMultiObject component for SpineAnimationControllerUIMulti on object:" + name);
            return;
        }
        
        // initialized is set only after a state is found, so later calls retry.
        _animationState = skeletonGraphic.AnimationState;
        initialized = true;
    }
}
