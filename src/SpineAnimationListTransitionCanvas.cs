/*
 * Plays an Open or Close transition from the configured animation names. Unlike the lists that
 * defer through Update, PlayAnim builds and starts the list within the same call. Start must run
 * first to set up the animation controller, and it leaves neither the list nor its last animation
 * looping.
 */
using Malee;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpineAnimationListTransitionCanvas : SpineAnimationList
{
    public enum Transitions
    {
        Open,
        Close
    }

    [Serializable]
    public class AnimationNameStatusLink
    {
        public SpineAnimationListTransitionCanvas.Transitions status;
        public List<string> animationNames = new List<string>();
    }

    /// <summary>
    /// Sized to the two transition names; each transition that is played needs a filled element
    /// with that status.
    /// </summary>
    public SpineAnimationListTransitionCanvas.AnimationNameStatusLink[] animationNames = new SpineAnimationListTransitionCanvas.AnimationNameStatusLink[Enum.GetNames(typeof(SpineAnimationListTransitionCanvas.Transitions)).Length];

    // Start is called before the first frame update
    protected override void Start()
    {
        SetupAnimationController();
        animationController.AddEventListener( new EventHandler<AnimationControllerEvent>(this.OnAnimationEvent) );
        availableAnimations = animationController.animationState.Data.SkeletonData.CombinedAnimations;
        loopTheList=false;
        loopLastAnimation=false;
    }

    public void PlayAnim(SpineAnimationListTransitionCanvas.Transitions choice)
    {
        List<AnimationListEntry> animationList = new List<AnimationListEntry>();

        switch (choice)
        {
            case SpineAnimationListTransitionCanvas.Transitions.Open:

                // Array.Find returns the first element with a matching status; later duplicates
                // are ignored.
                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListTransitionCanvas.Transitions.Open).animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                break;
            case SpineAnimationListTransitionCanvas.Transitions.Close:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListTransitionCanvas.Transitions.Close).animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                break; 
            default:
                // Only reached by values outside Open and Close, and it leaves the list empty.
                break;
        }

        // An empty list leaves whatever is currently playing untouched.
        if (animationList.Count > 0)
        {
            this.animationList = animationList;
            PlayTheList();
        }
    }


}
