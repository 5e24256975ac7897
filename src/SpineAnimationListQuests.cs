/*
 * Plays one of three quest states by looking up the configured animation names and handing them to
 * the base PlayTheList. PlayAnim only stores the latest state, and Update plays it on the next
 * frame, so only the last request made before an Update takes effect. Start must run first to set
 * up the controller. It also makes the last animation loop and applies the setup pose when a list
 * starts.
 */
using Spine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpineAnimationListQuests : SpineAnimationList
{
    public enum SpineAnimationQuests
    {
        StaticFinished,
        StaticUnfinished,
        FinishAnimation
    }

    [Serializable]
    public class AnimationNameStatusLink
    {
        public SpineAnimationListQuests.SpineAnimationQuests status;
        public List<string> animationNames = new List<string>();
    }

    /// <summary>
    /// Sized to the enum's three names; each state that is played needs a filled element with that
    /// status.
    /// </summary>
    public SpineAnimationListQuests.AnimationNameStatusLink[] animationNames = new SpineAnimationListQuests.AnimationNameStatusLink[Enum.GetNames(typeof(SpineAnimationListQuests.SpineAnimationQuests)).Length];

    /// <summary>
    /// Null means no request is pending; a newer PlayAnim call replaces an older unplayed one.
    /// </summary>
    SpineAnimationListQuests.SpineAnimationQuests? unprocessedCall;

    // Start is called before the first frame update
    protected override void Start()
    {
        SetupAnimationController();
        animationController.AddEventListener( new EventHandler<AnimationControllerEvent>(this.OnAnimationEvent) );
        availableAnimations = animationController.animationState.Data.SkeletonData.CombinedAnimations;
        // The list plays once, and its final animation keeps looping afterwards.
        loopLastAnimation=true;
        loopTheList = false;
        setupPoseOnListStart = true;
    }

    private void Update()
    {
        CheckUnprocessedCall();
    }

    void CheckUnprocessedCall()
    {
        if (unprocessedCall != null)
        {
            _PlayAnim((SpineAnimationQuests)unprocessedCall);
            unprocessedCall = null;
        }
    }

    public void PlayAnim(SpineAnimationQuests choice)
    {
        unprocessedCall = choice;
    }

    /// <summary>
    /// Public, so a direct call plays at once and skips the deferral through Update.
    /// </summary>
    public void _PlayAnim(SpineAnimationQuests choice)
    {
        List<AnimationListEntry> animationList = new List<AnimationListEntry>();

        switch (choice)
        {
            case SpineAnimationListQuests.SpineAnimationQuests.StaticFinished:
                // Array.Find returns the first element whose status matches; later duplicates are
                // ignored.
                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListQuests.SpineAnimationQuests.StaticFinished).animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }
                break;
            case SpineAnimationListQuests.SpineAnimationQuests.StaticUnfinished:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListQuests.SpineAnimationQuests.StaticUnfinished).animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                break;
            case SpineAnimationListQuests.SpineAnimationQuests.FinishAnimation:

                foreach (var stringd in Array.Find(animationNames,x=> x.status == SpineAnimationListQuests.SpineAnimationQuests.FinishAnimation).animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                break;
            default:
                // Only reached by values outside the three named members, and it leaves the list
                // empty.
                break;
        }

        // With no names, the current list keeps playing unchanged.
        if (animationList.Count > 0)
        {
            this.animationList = animationList;
            PlayTheList();
        }
    }

}
