/*
 * Drives skin-box states, where each state has a skin and a list of animations with their own
 * timescales. PlayAnim adds the request to a first-in-first-out queue. Update dequeues one request
 * only while readyForAnotherCall is true; dequeuing clears the flag, and OnListEvent sets it again
 * when the base list reports AnimationFinished. Before a list plays, _PlayAnim switches the skin
 * through the SpineSkinController found on the same object in Start.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SpineAnimationListSkinBox;

/// <summary>
/// Plays skin-box animations with a skin per state. Requests are queued and each waits for the
/// previous list's AnimationFinished event.
/// </summary>
public class SpineAnimationListSkinBox : SpineAnimationList
{
    public enum SpineAnimationSkinBox
    {
        Locked,
        Unlock,
        UnlockedSelect,
        UnlockedDeselect,
        UnlockedUnselectedStatic,
        UnlockedSelectedStatic,
    }


    [Serializable]
    public class AnimationEntry
    {
        [SpineAnimation()]
        public string animationName;
        /// <summary>
        /// Copied into each list entry, so each animation in a state can run at its own speed; it
        /// defaults to normal speed.
        /// </summary>
        public float timescale = 1;
    }

    [Serializable]
    public class AnimationNameStatusLinkSkinBox
    {
        public SpineAnimationListSkinBox.SpineAnimationSkinBox status;
        [SpineSkin]
        public string skin;
        public List<SpineAnimationListSkinBox.AnimationEntry> animations = new List<SpineAnimationListSkinBox.AnimationEntry>();
    }


    /// <summary>
    /// Sized to the six state names. Each state that is played needs a filled element, since the
    /// lookup reads status and then animations and skin from the match.
    /// </summary>
    public SpineAnimationListSkinBox.AnimationNameStatusLinkSkinBox[] animationName = new SpineAnimationListSkinBox.AnimationNameStatusLinkSkinBox[Enum.GetNames(typeof(SpineAnimationListSkinBox.SpineAnimationSkinBox)).Length];

    private SpineSkinController skinController;

    Queue<SpineAnimationSkinBox> unprocessedCall = new Queue<SpineAnimationSkinBox>();
    /// <summary>
    /// Starts true, so the first queued request plays on the next Update without waiting for an
    /// event.
    /// </summary>
    bool readyForAnotherCall = true;

    // Start is called before the first frame update
    protected override void Start()
    {
        skinController = this.GetComponent<SpineSkinController>();
        SetupAnimationController();
        animationController.AddEventListener( new EventHandler<AnimationControllerEvent>(this.OnAnimationEvent) );
        availableAnimations = animationController.animationState.Data.SkeletonData.CombinedAnimations;
        loopLastAnimation = false;
        loopTheList = false;
        setupPoseOnListStart = true;
    }

    private void OnEnable()
    {
        // The listener is attached only while enabled, and OnListEvent also returns early when the
        // component is disabled.
        AddListener(OnListEvent);
    }

    private void OnDisable()
    {
        RemoveListener(OnListEvent);
    }

    private void Update()
    {
        CheckUnprocessedCall();
    }

    void CheckUnprocessedCall()
    {
        // Only one request is dequeued per frame and only after AnimationFinished. If it never
        // arrives, the queue stalls.
        if (unprocessedCall.Count > 0 && readyForAnotherCall)
        {
            _PlayAnim(unprocessedCall.Dequeue());
            readyForAnotherCall = false;
        }
    }

    /// <summary>
    /// Virtual, so subclasses can react to other list events; any override must still set
    /// readyForAnotherCall on AnimationFinished, or the queue stops advancing.
    /// </summary>
    protected virtual void OnListEvent(object sender, AnimationListEvent e)      
    {
        if (!this.enabled)
        { return; }

        switch (e.type)
        {
            case AnimationListEventType.AnimationFinished:
                readyForAnotherCall = true;
                break;
            default:
                break;
        }
    }

    public void PlayAnim(SpineAnimationSkinBox choice)
    {
        unprocessedCall.Enqueue(choice);
    }

    private void _PlayAnim(SpineAnimationSkinBox choice)
    {
        List<AnimationListEntry> animationList = new List<AnimationListEntry>();

        // Array.Find gives the first element with this status; later duplicates are ignored.
        var linkElement = Array.Find(animationName, x => x.status == choice);

        foreach (var a in linkElement.animations)
        {
            animationList.Add(new AnimationListEntry { displayName = a.animationName, timescale = a.timescale });
        }

        // The skin changes even when the state has no animations. In that case this method starts
        // no list, so the readiness flag set false in CheckUnprocessedCall has to be restored by
        // an AnimationFinished event from elsewhere.
        skinController.SetSkin(linkElement.skin);

        if (animationList.Count > 0)
        {
            this.animationList = animationList;
            PlayTheList();
        }
    }
}
