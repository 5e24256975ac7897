/*
 * Plays an ordered list of named animations through a SpineAnimationController. Start subscribes
 * to the controller, takes the skeleton's combined animations as the lookup pool, and calls
 * PlayTheList, which plays the first repetition at once and queues the rest. When the controller
 * reports QueueEmpty, the list restarts if loopTheList is set, reshuffled when requested;
 * otherwise AnimationFinished goes to this component's own listeners. Entries may repeat a random
 * number of times, the last may loop, and randomizeAfterEachEntry plays one shuffled entry per
 * pass.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class AnimationListEntry
{
    public string displayName;
    /// <summary>
    /// Multiplied by listTimescale when the entry is played.
    /// </summary>
    public float timescale = 1.0f;
    public int minRepeat = 0;
    public int maxRepeat = 1;

    public override string ToString()
    {
        return "ALE.displayName:" + displayName + " timescale:" + timescale + " minRepeat:" + minRepeat + " maxRepeat:" +
               maxRepeat;
    }

    /// <summary>
    /// Goes through First, so a missing name throws to the caller. Unlike the string overload of
    /// PlayAnimation, this path does not catch the exception.
    /// </summary>
    public RbtAnimation GetAnimationFromName(List<RbtAnimation> availableAnimations)
    {
        return RbtAnimation.GetAnimationFromName(availableAnimations, displayName);
    }
}

public class SpineAnimationList : MonoBehaviour
{
    public class AnimationListEvent : EventArgs
    {
        public AnimationListEventType type;

        public AnimationListEvent(AnimationListEventType inType)
        {
            type = inType;
        }
    }

    public enum AnimationListEventType : int
    {
        AnimationFinished,
        AnimationLooping
    }

    public SpineAnimationController animationController;

    [HideInInspector]
    [SerializeField]
    public List<AnimationListEntry> animationList = new List<AnimationListEntry>();


    [HideInInspector] public bool randomizeListOnLoop;

    [HideInInspector] public bool randomizeAfterEachEntry;
    [HideInInspector] public bool loopTheList = true;

    [HideInInspector] public float listTimescale = 1.0f;

    public bool loopLastAnimation;
    public bool setupPoseOnListStart;

    [HideInInspector]
    public List<RbtAnimation> availableAnimations = new List<RbtAnimation>();
    
    private event EventHandler<SpineAnimationList.AnimationListEvent> listeners;

    public void SendEvent(SpineAnimationList.AnimationListEvent e, object sender = null)
    {
        // The handler is copied to a local before the null check and invoked with the given
        // sender, which is null by default.
        EventHandler<SpineAnimationList.AnimationListEvent> handler = this.listeners;
        if ((object) handler == null)
            return;
        handler(sender, e);
    }

    public void AddListener(EventHandler<SpineAnimationList.AnimationListEvent> listener)
    {
        this.listeners += listener;
    }

    public void RemoveListener(EventHandler<SpineAnimationList.AnimationListEvent> listener)
    {
        this.listeners -= listener;
    }
    
    protected virtual void Start()
    {
        SetupAnimationController();
       
       
        animationController.AddEventListener(OnAnimationEvent);
        // Names in the list are resolved against this pool, so each displayName must match a
        // skeleton animation.
        availableAnimations = animationController.animationState.Data.SkeletonData.CombinedAnimations;
        PlayTheList();
    }

    public void PlayTheList()
    {
        bool hasPlayedAnimation = false;
        bool loop = false;

        if (randomizeAfterEachEntry && animationList != null)
        {
            animationList.Shuffle();
            loopTheList = true;
        }

        for (int i = 0; i < animationList.Count; i++)
        {
            AnimationListEntry entry = animationList[i];

            // With minRepeat 0 the entry plays exactly maxRepeat times. Otherwise the integer
            // Random.Range excludes its upper bound, so min 1 and max 3 give 1 or 2 plays, and
            // equal bounds give that value.
            int playCount = entry.maxRepeat;
            if (entry.minRepeat != 0)
            {
                playCount = UnityEngine.Random.Range(entry.minRepeat, entry.maxRepeat);
            }

            for (int j = 0; j < playCount; j++)
            {
                // Only the final repetition of the final entry loops. After the break below, i
                // stays 0, so this holds only for a one-entry list.
                if (loopLastAnimation && i == animationList.Count - 1 && j == playCount - 1)
                {
                    loop = true;
                }
                else
                {
                    loop = false;
                }

                // The first play replaces the current clip and clears the controller's queue, and
                // every later repetition is queued behind it.
                if (!hasPlayedAnimation)
                {
                    animationController.PlayAnimation(entry.GetAnimationFromName(availableAnimations), loop,
                        entry.timescale * listTimescale, clearAnimationQueue: true, setToSetupPose: setupPoseOnListStart);
                    hasPlayedAnimation = true;
                }
                else
                {
                    animationController.QueueAnimation(entry.GetAnimationFromName(availableAnimations), loop,
                        entry.timescale * listTimescale);
                }
            }

            // Plays only the first entry of a freshly shuffled list and forces looping, so each
            // QueueEmpty starts another random entry.
            if (randomizeAfterEachEntry)
            {
                animationList.Shuffle();
                loopTheList = true;
                break;
            }
        }
    }

    protected virtual void OnAnimationEvent(object sender, AnimationControllerEvent e)
    {
        // A disabled component stays subscribed but ignores events.
        if (!this.enabled)
        {
            return;
        }

        if (e.type == AnimationEventType.QueueEmpty)
        {
            // The controller repeats QueueEmpty on each idle frame, so with looping off
            // AnimationFinished is sent every idle frame. Replaying sets a current clip, which
            // stops the repeats.
            if (loopTheList)
            {
                if (randomizeListOnLoop)
                {
                    animationList.Shuffle();
                }

                PlayTheList();
                SendEvent(new AnimationListEvent(AnimationListEventType.AnimationLooping));
            }
            else
            {
                SendEvent(new AnimationListEvent(AnimationListEventType.AnimationFinished));
            }
        }
    }

    public void AddNewListElement()
    {
        animationList.Add(new AnimationListEntry());
    }

    public void DumpList()
    {
        print("Dumping animation list");
        foreach (var item in animationList)
        {
            print("item:" + item);
        }
    }

    public void DeleteFromList(AnimationListEntry item)
    {
        animationList.Remove(item);
    }

    /// <summary>
    /// Looks up the controller only when none is assigned in the inspector.
    /// </summary>
    public void SetupAnimationController()
    {
        if (animationController == null)
        {
            animationController = GetComponent<SpineAnimationController>();
        }
    }

    public void StopAnimations()
    {
        animationController.StopAnimations();
    }
}
