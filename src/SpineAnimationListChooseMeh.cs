/*
 * Animation list that plays one of three named sets chosen by status instead of a fixed list.
 * Start subscribes to the controller without playing anything, makes the last animation loop and
 * turns off restarting the list. PlayAnim only records the choice, and the next Update builds a
 * list from the matching set and plays it.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class SpineAnimationListChooseMeh : SpineAnimationList
{
    public enum SpineAnimationChooseMeh : int
    {
        Selected,
        NotSelected,
        OtherSelected
    }

    [System.Serializable]
    public class AnimationNameStatusLink
    {
        public SpineAnimationChooseMeh status;

        [SpineAnimation]
        public List<string> animationNames = new List<string>();
    }

    /// <summary>
    /// Sized to the enum's member count, three, one slot per status.
    /// </summary>
    public AnimationNameStatusLink[] animationNames = new AnimationNameStatusLink[
        System.Enum.GetNames(typeof(SpineAnimationChooseMeh)).Length];

    protected override void Start()
    {
        SetupAnimationController();

        animationController.AddEventListener(OnAnimationEvent);
        availableAnimations = animationController.animationState.Data.SkeletonData.CombinedAnimations;

        // Set after subscribing, which overrides any inspector values.
        loopLastAnimation = true;
        loopTheList = false;
    }

    //Doing it this way ensures that the panel animation will happen first, then the object will animate.
    SpineAnimationChooseMeh? unprocessedCall;

    void Update()
    {
        CheckUnprocessedCall();
    }

    void CheckUnprocessedCall()
    {
        if (unprocessedCall != null)
        {
            _PlayAnim(unprocessedCall.Value);
            // Cleared after playing, so each request plays once. A second PlayAnim before the next
            // Update overwrites the first.
            unprocessedCall = null;
        }
    }

    public void PlayAnim(SpineAnimationChooseMeh choice)
    {
        unprocessedCall = choice;
    }

    public void _PlayAnim(SpineAnimationChooseMeh choice)
    {
        List<AnimationListEntry> newList = new List<AnimationListEntry>();

        switch (choice)
        {
            case SpineAnimationChooseMeh.Selected:
                // Array.Find returns the first link with this status, so every status needs a
                // link. New entries keep the defaults of timescale 1 and repeat range 0 to 1, so
                // each plays once.
                foreach (var anim in System.Array.Find(animationNames, x => x.status == choice).animationNames)
                {
                    newList.Add(new AnimationListEntry() {displayName = anim});
                }

                break;
            case SpineAnimationChooseMeh.NotSelected:
                foreach (var anim in System.Array.Find(animationNames, x => x.status == choice).animationNames)
                {
                    newList.Add(new AnimationListEntry() {displayName = anim});
                }

                break;

            case SpineAnimationChooseMeh.OtherSelected:
                foreach (var anim in System.Array.Find(animationNames, x => x.status == choice).animationNames)
                {
                    newList.Add(new AnimationListEntry() {displayName = anim});
                }

                break;
        }

        // An empty set leaves the current list and playback untouched.
        if (newList.Count > 0)
        {
            animationList = newList;
            PlayTheList();
        }
    }
}
