/*
 * List variant that starts playback each time the object is enabled rather than in Start, and
 * unsubscribes from the controller when disabled, so handlers do not accumulate across enable
 * cycles.
 */
using UnityEngine;

//plays list of animations when game object is enabled
public class SpineAnimationListEnable : SpineAnimationList
{
    
    /// <summary>
    /// The empty override keeps the base Start from subscribing and playing a second time.
    /// </summary>
    protected override void Start()
    {
        
    }

    private void OnEnable()
    {
        SetupAnimationController();
        animationController.AddEventListener(OnAnimationEvent);
        availableAnimations = animationController.animationState.Data.SkeletonData.CombinedAnimations;
        
        PlayTheList();
    }

    private void OnDisable()
    {
        animationController.RemoveEventListener(OnAnimationEvent);
    }
}
