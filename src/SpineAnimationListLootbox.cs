/*
 * Maps each lootbox state to a configured list of Spine animation names and toggles the particle
 * effects tied to that state. PlayAnim only records the request, and the next Update passes it to
 * _PlayAnim. _PlayAnim collects the names from the matching animationNames entry, sets the loop
 * flags, applies ParseEffects and starts the list through the base PlayTheList. unprocessedCall
 * holds a single value, so several PlayAnim calls before one Update keep only the last. Start must
 * run first: it sets up the animation controller and switches every effect off by passing None.
 */
using Malee;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpineAnimationListLootbox : SpineAnimationList
{
    /// <summary>
    /// None has no case in _PlayAnim's switch, so it logs an error there, while ParseEffects reads
    /// it as "disable emission on every effect target".
    /// </summary>
    public enum SpineAnimationLootbox
    {
        Idle,
        LeftEyeIdle,
        LeftEyePop,
        RightEyeIdle,
        RightEyePop,
        Drag,
        DragIdle,
        Fire,
        None,
    }

    [Serializable]
    public class AnimationNameStatusLink
    {
        /// <summary>
        /// Lookups use Array.Find, so only the first element with a given status is used and any
        /// later duplicates are ignored.
        /// </summary>
        public SpineAnimationListLootbox.SpineAnimationLootbox status;
        public List<string> animationNames = new List<string>();
    }

    [Space]
    [Reorderable()]
    public EffectControlList effects;

    [Serializable]
    public class EffectControlList : ReorderableArray<SpineAnimationListLootbox.EffectsControll>
    {
    }

    [Serializable]
    public class EffectsControll
    {
        /// <summary>
        /// When the played state equals trigger, state true enables emission and restarts the
        /// target's particle systems, and false disables emission.
        /// </summary>
        public SpineAnimationListLootbox.SpineAnimationLootbox trigger;
        public GameObject target;
        public bool state;
    }

    /// <summary>
    /// Null means nothing is pending, and each PlayAnim call overwrites the previous value.
    /// </summary>
    SpineAnimationListLootbox.SpineAnimationLootbox? unprocessedCall;

    /// <summary>
    /// Sized to the enum's name count (9), with every element starting null. Each state that is
    /// played needs a filled entry, because the lookup reads x.status on each element it checks and
    /// then reads animationNames from the result.
    /// </summary>
    public SpineAnimationListLootbox.AnimationNameStatusLink[] animationNames = new SpineAnimationListLootbox.AnimationNameStatusLink[Enum.GetNames(typeof(SpineAnimationListLootbox.SpineAnimationLootbox)).Length];

    // Start is called before the first frame update

    protected override void Start()
    {
        SetupAnimationController();
        animationController.AddEventListener( new EventHandler<AnimationControllerEvent>(this.OnAnimationEvent) );
        // Caches the skeleton's animations for the base list logic.
        availableAnimations = animationController.animationState.Data.SkeletonData.CombinedAnimations;
        loopTheList=false;
        loopLastAnimation=false;
        // Passing None here disables emission on every configured target before any state is
        // played.
        ParseEffects(SpineAnimationListLootbox.SpineAnimationLootbox.None);
    }

    private void Update()
    {
        CheckUnprocessedCall();
    }

    void CheckUnprocessedCall()
    {
        if (unprocessedCall != null)
        {
            // The nullable value is known to be set here, so the cast takes it out of the nullable
            // type.
            _PlayAnim((SpineAnimationLootbox)unprocessedCall);
            unprocessedCall = null;
        }
    }

    public void PlayAnim(SpineAnimationLootbox choice)
    {
        // Deferred: the request is played on the next Update, not inside this call.
        unprocessedCall = choice;
    }

    private void _PlayAnim(SpineAnimationLootbox choice)
    {
        List<AnimationListEntry> animationList = new List<AnimationListEntry>();
        // Both flags are reset on every call so that a looping state does not carry its setting
        // into a one-shot state. Idle, LeftEyeIdle, RightEyeIdle, Drag and DragIdle set
        // loopLastAnimation again, while the pop states and Fire leave it off.
        loopTheList = false;
        loopLastAnimation = false;
        switch (choice)
        {
            case SpineAnimationListLootbox.SpineAnimationLootbox.Idle:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListLootbox.SpineAnimationLootbox.Idle).animationNames)
                {
                    // Logs each added name at error level.
                    Debug.LogError(this.name + " adding to list (" + choice + " :" + stringd);
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                loopLastAnimation = true;
                break;
            case SpineAnimationListLootbox.SpineAnimationLootbox.LeftEyeIdle:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListLootbox.SpineAnimationLootbox.LeftEyeIdle).animationNames)
                {
                    Debug.LogError(this.name + " adding to list (" + choice + " :" + stringd);
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                loopLastAnimation = true;
                break;
            case SpineAnimationListLootbox.SpineAnimationLootbox.LeftEyePop:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListLootbox.SpineAnimationLootbox.LeftEyePop).animationNames)
                {
                    Debug.LogError(this.name + " adding to list (" + choice + " :" + stringd);
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                break;
            case SpineAnimationListLootbox.SpineAnimationLootbox.RightEyeIdle:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListLootbox.SpineAnimationLootbox.RightEyeIdle).animationNames)
                {
                    Debug.LogError(this.name + " adding to list (" + choice + " :" + stringd);
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                loopLastAnimation = true;
                break;
            case SpineAnimationListLootbox.SpineAnimationLootbox.RightEyePop:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListLootbox.SpineAnimationLootbox.RightEyePop).animationNames)
                {
                    Debug.LogError(this.name + " adding to list (" + choice + " :" + stringd);
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                break;  
            case SpineAnimationListLootbox.SpineAnimationLootbox.Drag:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListLootbox.SpineAnimationLootbox.Drag).animationNames)
                {
                    Debug.LogError(this.name + " adding to list (" + choice + " :" + stringd);
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                loopLastAnimation = true;
                break;   
            case SpineAnimationListLootbox.SpineAnimationLootbox.DragIdle:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListLootbox.SpineAnimationLootbox.DragIdle).animationNames)
                {
                    Debug.LogError(this.name + " adding to list (" + choice + " :" + stringd);
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                loopLastAnimation = true;
                break;        
            case SpineAnimationListLootbox.SpineAnimationLootbox.Fire:

                foreach (var stringd in Array.Find(animationNames, x => x.status == SpineAnimationListLootbox.SpineAnimationLootbox.Fire).animationNames)
                {
                    Debug.LogError(this.name + " adding to list (" + choice + " :" + stringd);
                    animationList.Add(new AnimationListEntry { displayName = stringd });
                }

                break;
            // Reached by None or by any value outside the named members; the list stays empty, but
            // ParseEffects still runs.
            default:
                Debug.LogError("wrong choice in SpineAnimationListLootbox:" + choice);
                break;
        }

        // Runs even when no names were found, so the effects change whether or not new animations
        // start.
        ParseEffects(choice);

        // An empty list leaves the current animation list and its playback untouched.
        if (animationList.Count > 0)
        {
            this.animationList = animationList;
            PlayTheList();
        }
    }

    void ParseEffects(SpineAnimationLootbox choice)
    {
        // Both checks below run for each effect, so a None call can disable an effect that the
        // first branch has just handled.
        for (int i = 0; i < effects.Length; i++)
        {
            var e = effects[i];
            if(e.target==null) continue;
            // The true argument to GetComponentsInChildren also collects particle systems on
            // inactive children.
            if (e.trigger == choice)
            {
                var ar = e.target.GetComponentsInChildren<ParticleSystem>(true);
                foreach (var ps in ar)
                {
                    // The emission module is a struct, but setting enabled on it changes the
                    // particle system itself.
                    var emission = ps.emission;
                    emission.enabled = e.state;
                    // Play is only called when enabling. Disabling only stops new emission, so
                    // particles already emitted finish their life.
                    if (e.state)
                        ps.Play();
                }
            }

            // Example: an effect with trigger None and state true is first enabled and played by
            // the branch above, then has its emission disabled again here.
            if (choice == SpineAnimationLootbox.None)
            {
                var ar = e.target.GetComponentsInChildren<ParticleSystem>(true);
                foreach (var ps in ar)
                {
                    var emission = ps.emission;
                    emission.enabled = false;
                }
            }

        }
    }
}
