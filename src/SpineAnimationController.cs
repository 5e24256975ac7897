/*
 * Drives track 0 of a Spine AnimationState. PlayAnimation starts a clip at once, trimmed to the
 * RbtAnimation's start and end times. QueueAnimation stores clips for later, and Update checks
 * each frame whether the current clip is done. A finished non-looping clip is cleared, and on a
 * later frame with nothing current the next queued clip is played. Listeners get Started, Loop,
 * NextAnimation, QueueEmpty and Stopped events. Subclasses override Initialize to take the state
 * from another Spine component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using Animation = Spine.Animation;
using AnimationState = Spine.AnimationState;
using Random = UnityEngine.Random;

//Unity manages the animations, the timescale, etc. this just tells it what to do next.
//when the animation ends we enter a new animation request

public class AnimationControl
{
    /// <summary>
    /// Bundle describing one clip to play or being played; track is set only when the clip is
    /// started by PlayAnimation.
    /// </summary>
    public RbtAnimation rbtAnimation;
    public TrackEntry track;
    public bool loop;
    public float timescale = 1.0f;

    /// <summary>
    /// Reports the Spine track's IsComplete flag. It is only called on current, which always has a
    /// track.
    /// </summary>
    public bool IsFinished()
    {
        if (track.IsComplete)
        {
            return true;
        }

        return false;
    }
}

public class AnimationControllerEvent : EventArgs
{
    public AnimationEventType type;
    /// <summary>
    /// Optional payload; AnimationStarted carries the RbtAnimation that began.
    /// </summary>
    public object param;

    public AnimationControllerEvent(AnimationEventType inType, object inParam = null)
    {
        type = inType;
        param = inParam;
    }
}

public class SpineAnimationController : MonoBehaviour
{
    protected SkeletonAnimation skeletonAnimation;

    //on SkeletonAnimation.animationState
    protected Spine.AnimationState _animationState;

    /// <summary>
    /// Initializes on first access, so the state can be read before Start has run.
    /// </summary>
    public AnimationState animationState
    {
        get
        {
            if (_animationState == null)
            {
                Initialize();
            }

            return _animationState;
        }
    }

    Queue<AnimationControl> queuedAnimations = new Queue<AnimationControl>();
    private AnimationControl current;

    /// <summary>
    /// Stays false when the Spine component is missing, so every later call retries Initialize.
    /// </summary>
    protected bool initialized;

    //used to communicate back to the component using the animation. 
    event EventHandler<AnimationControllerEvent> myEvents;

    void Start()
    {
        Initialize();
    }

    void Update()
    {
        ControlAnimation();
    }

    protected virtual void Initialize()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();

        if (skeletonAnimation == null)
        {
            Debug.LogError("Missing SkeletonAnimation component for SpineAnimationController on object:" + name);
            return;
        }

        _animationState = skeletonAnimation.state;
        initialized = true;
    }

    public void StopAnimations()
    {
        if (!initialized)
        {
            Initialize();
        }

        queuedAnimations.Clear();
        current = null;
        _animationState.ClearTracks();

        SendEvent(new AnimationControllerEvent(AnimationEventType.AnimationStopped));

        if (myEvents != null)
        {
            // Every listener is removed once it has had AnimationStopped.
            foreach (var destroyableEvent in myEvents.GetInvocationList())
            {
                // GetInvocationList returns a separate array, so removing handlers inside the loop
                // does not disturb the iteration.
                myEvents -= (EventHandler<AnimationControllerEvent>)destroyableEvent;
            }
        }
    }


    /// <summary>
    /// Replaces whatever is on track 0 immediately. Queued clips are kept unless
    /// clearAnimationQueue is set.
    /// </summary>
    public void PlayAnimation(RbtAnimation animation, bool loop = false, float timescale = 1f,
        bool clearAnimationQueue = false, bool setToSetupPose = false)
    {
        if (!initialized)
        {
            Initialize();
        }

        if (clearAnimationQueue)
        {
            queuedAnimations.Clear();
        }

        current = new AnimationControl();
        current.track = _animationState.SetAnimation(0, animation, loop);
        current.track.TrackTime = 0;
        // The window bounds the track. For example, start 0.5 and end 2.0 play 1.5 seconds of the
        // clip, beginning at 0.5. AnimationLast equals the start, so the first update treats the
        // window start as the last applied time.
        current.track.AnimationStart = animation.startTime;
        current.track.AnimationLast = animation.startTime;
        current.track.AnimationEnd = animation.endTime;
        current.rbtAnimation = animation;
        // The scale is stored both on the track, where it takes effect, and in the control record.
        current.timescale = current.track.TimeScale = timescale;
        current.loop = loop;

        if (setToSetupPose)
        {
        }

        SendEvent(new AnimationControllerEvent(AnimationEventType.AnimationStarted, animation));
    }

    public void PlayAnimation(string animationName, bool loop = false, float timescale = 1f,
        bool clearAnimationQueue = false, bool setToSetupPose = false)
    {
        if (!initialized)
        {
            Initialize();
        }

        RbtAnimation rbtAnimation = null;
        
        try
        {
            // The lookup pool is the skeleton data's CombinedAnimations. First throws when the
            // name is absent, and the empty catch turns that into the null check below.
            rbtAnimation =
                RbtAnimation.GetAnimationFromName(animationState.Data.SkeletonData.CombinedAnimations, animationName);
        }
        catch (Exception)
        {
        }

        if (rbtAnimation == null)
        {
            Debug.LogError("Animation:" + animationName + " not found in available animations.");
            return;
        }

        if (clearAnimationQueue)
        {
            queuedAnimations.Clear();
        }

        current = new AnimationControl();
        current.track = _animationState.SetAnimation(0, rbtAnimation, loop);
        current.track.TrackTime = 0;
        current.track.AnimationStart = rbtAnimation.startTime;
        current.track.AnimationLast = rbtAnimation.startTime;
        current.track.AnimationEnd = rbtAnimation.endTime;
        current.rbtAnimation = rbtAnimation;
        current.timescale = current.track.TimeScale = timescale;
        current.loop = loop;

        if (setToSetupPose)
        {
        }

        SendEvent(new AnimationControllerEvent(AnimationEventType.AnimationStarted, rbtAnimation));
    }

    /// <summary>
    /// The default timescale is 0, and it is passed unchanged to PlayAnimation when the clip is
    /// dequeued.
    /// </summary>
    public void QueueAnimation(RbtAnimation animation, bool loop = false, float timescale = 0)
    {
        if (!initialized)
        {
            Initialize();
        }

        AnimationControl animControl = new AnimationControl();
        animControl.rbtAnimation = animation;
        animControl.loop = loop;
        animControl.timescale = timescale;

        queuedAnimations.Enqueue(animControl);
    }

    /// <summary>
    /// Runs once per Update. While a looping clip is current, queued clips never start, because
    /// only a finished non-looping clip clears current.
    /// </summary>
    void ControlAnimation()
    {
        if (current != null)
        {
            if (current.IsFinished())
            {
                if (!current.track.loop)
                {
                    _animationState.ClearTrack(0);
                    // Clearing current means the queue is read on the next Update, so consecutive
                    // clips are one frame apart.
                    current = null;
                    if (queuedAnimations.Count == 0)
                    {
                        SendEvent(new AnimationControllerEvent(AnimationEventType.QueueEmpty));
                    }
                }
                else
                {
                    //next loop of current
                    SendEvent(new AnimationControllerEvent(AnimationEventType.Loop));
                }
            }
        }
        else if (queuedAnimations.Count > 0)
        {
            AnimationControl animControl = queuedAnimations.Dequeue();
            // PlayAnimation raises AnimationStarted before NextAnimation is sent.
            PlayAnimation(animControl.rbtAnimation, animControl.loop, animControl.timescale);

            SendEvent(new AnimationControllerEvent(AnimationEventType.NextAnimation));
        }
        else
        {
            // Raised on every idle frame, not just once, so listeners see it repeatedly until
            // something is played.
            SendEvent(new AnimationControllerEvent(AnimationEventType.QueueEmpty));
        }
    }

    void SendEvent(AnimationControllerEvent e)
    {
        if (myEvents != null)
        {
            myEvents(this, e);
        }
    }

    public void AddEventListener(EventHandler<AnimationControllerEvent> listener)
    {
        // Adding the same handler twice makes it run twice per event, and each RemoveEventListener
        // call removes one copy.
        myEvents += listener;
    }

    public void RemoveEventListener(EventHandler<AnimationControllerEvent> listener)
    {
        myEvents -= listener;
    }
}
