/*
 * Shows a trophy in one of four states, each with its own animation names and skin name. PlayAnim
 * only stores the latest choice, and Update plays it on the next frame through _PlayAnim.
 * _PlayAnim sets the skin through the SpineSkinController on the same object, then starts the list
 * with the base PlayTheList. Start turns loopLastAnimation on and leaves loopTheList and
 * setupPoseOnListStart at whatever the base class holds.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpineAnimationListTrophies : SpineAnimationList
{
    public enum SpineAnimationTrophy
    {
        Unfinished,
        FinishedCommon,
        FinishedRare,
        FinishedEpic
    }

    [Serializable]
    public class AnimationNameStatusLink
    {
        public SpineAnimationListTrophies.SpineAnimationTrophy status;
        public List<string> animationNames = new List<string>();
        /// <summary>
        /// Passed to SpineSkinController.SetSkin whenever this state is played.
        /// </summary>
        public string skinName;
    }

    /// <summary>
    /// Sized to the four trophy states; each state that is played needs a filled element with that
    /// status.
    /// </summary>
    public SpineAnimationListTrophies.AnimationNameStatusLink[] animationNames = new SpineAnimationListTrophies.AnimationNameStatusLink[Enum.GetNames(typeof(SpineAnimationListTrophies.SpineAnimationTrophy)).Length];

    /// <summary>
    /// Null means nothing is pending; a second PlayAnim call before Update replaces the first.
    /// </summary>
    SpineAnimationListTrophies.SpineAnimationTrophy? unprocessedCall;

    // Start is called before the first frame update
    protected override void Start()
    {
        SetupAnimationController();
        animationController.AddEventListener( new EventHandler<AnimationControllerEvent>(this.OnAnimationEvent) );
        availableAnimations = animationController.animationState.Data.SkeletonData.CombinedAnimations;
        loopLastAnimation=true;
    }

    private void Update()
    {
        CheckUnprocessedCall();
    }

    void CheckUnprocessedCall()
    {
        if (unprocessedCall != null)
        {
            _PlayAnim((SpineAnimationTrophy)unprocessedCall);
            unprocessedCall = null;
        }
    }

    public void PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy choice)
    {
        unprocessedCall = choice;
    }

    private void _PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy choice)
    {
        List<AnimationListEntry> animationList = new List<AnimationListEntry>();

        // Fetched on every call, and read by every named case below, so a SpineSkinController must
        // sit on this object.
        var sc = GetComponent<SpineSkinController>();

        switch (choice)
        {
            case SpineAnimationListTrophies.SpineAnimationTrophy.Unfinished:

                var und = Array.Find(animationNames, x => x.status == SpineAnimationListTrophies.SpineAnimationTrophy.Unfinished);

                foreach (var stringd in und.animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }
                // The skin is set before the list starts and even when no animation names were
                // found.
                sc.SetSkin(und.skinName);
                break;
            case SpineAnimationListTrophies.SpineAnimationTrophy.FinishedCommon:

                var fcd = Array.Find(animationNames, x => x.status == SpineAnimationListTrophies.SpineAnimationTrophy.FinishedCommon);

                foreach (var stringd in fcd.animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }
                sc.SetSkin(fcd.skinName);
                break;
            case SpineAnimationListTrophies.SpineAnimationTrophy.FinishedRare:

                var frd = Array.Find(animationNames, x => x.status == SpineAnimationListTrophies.SpineAnimationTrophy.FinishedRare);
                foreach (var stringd in frd.animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }
                sc.SetSkin(frd.skinName);
                break;
            case SpineAnimationListTrophies.SpineAnimationTrophy.FinishedEpic:

                var fed = Array.Find(animationNames, x => x.status == SpineAnimationListTrophies.SpineAnimationTrophy.FinishedEpic);

                foreach (var stringd in fed.animationNames)
                {
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }
                sc.SetSkin(fed.skinName);
                break;
            default:
                break;
        }

        // With no names, only the skin changes and the current animations keep playing.
        if (animationList.Count > 0)
        {
            this.animationList = animationList;
            PlayTheList();
        }
    }

}
