/*
 * Plays a recorded run back on a character by stepping through three time-ordered event lists,
 * comparing each event's t with the Time.fixedTime elapsed since StartReplaying. SetRigidBody must
 * run first, since StartReplaying does nothing until it has; SetCombinedEvents supplies the lists.
 * Each UpdateEvents call fires at most one due control event, one due sound event and one player
 * event. Player events move the body by velocity toward the next recorded position. StopReplaying
 * is called once all three counters reach the ends of their lists, and it restores the layer that
 * StartReplaying switched away from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionReplayer : MonoBehaviour 
{
    [HideInInspector]
    public bool isReplaying;

    /// <summary>
    /// Time.fixedTime when replay started; every event time is measured against the time elapsed
    /// since this.
    /// </summary>
    private float replayStartTime;

    private Rigidbody2D rBody;
    private Character player;

    /// <summary>
    /// Index of the next unplayed event in each list; StartReplaying resets all three to zero.
    /// </summary>
    private int playerFrameCount;
    private int soundFrameCount;
    private int controlFrameCount;
    private List<ActionPEvent> pEvents;
    private List<ActionSEvent> sEvents;
    private List<ActionCEvent> cEvents;
    private ActionSEvent sEvent;
    private ActionCEvent cEvent;
    private ActionPEvent pEvent;
    private ActionPEvent nextPEvent;

    private Vector2 pos = Vector2.zero;
    private Vector2 vel = Vector2.zero;

    /// <summary>
    /// Seconds between the current and next player sample, the interval over which the body must
    /// cover the distance between them.
    /// </summary>
    private float meanTime;

    private bool hasInit;

    private bool ignoreWinSound;

    /// <summary>
    /// Layer the object had before StartReplaying, put back by StopReplaying.
    /// </summary>
    private int oldLayer;
    
    /// <summary>
    /// True only when replay was started with forceControl; it gates checkpoint activation.
    /// </summary>
    private bool hasControl;
    /// <summary>
    /// Blocks a second RestartReplaying while the restart coroutine is still waiting out its frame.
    /// </summary>
    private bool restarting;

    /// <summary>
    /// Set whenever a player event pauses the trail; the next UpdateEvents call plays it again.
    /// </summary>
    private bool reEnableTrail;

    public void SetRigidBody(Rigidbody2D inRBody, Character inPlayer)
    {
        rBody = inRBody;
        player = inPlayer;
        hasInit = true;
    }

    /// <summary>
    /// Keeps references to the given lists, so later changes to them show up in the replay. All
    /// three lists must be non-null, because their counts are read here.
    /// </summary>
    public void SetCombinedEvents(ActionCombinedEvents events)
    {
        print("here now");
        pEvents = events.pEvents;
        sEvents = events.sEvents;
        cEvents = events.cEvents;

        print("setting combined events: "+ pEvents.Count +" "+ sEvents.Count+ " " + cEvents.Count);
    }

    /// <summary>
    /// Facing of the first recorded sample, falling back to the character's current facing, then to
    /// right when neither exists.
    /// </summary>
    public bool GetFirstFacing()
    {
        if(pEvents != null && pEvents.Count >0)
            return pEvents[0].r;

        if (player != null)
            return player.facingRight;

        return true;
    }

    /// <summary>
    /// Acts only after SetRigidBody and only when not already replaying. The body becomes kinematic
    /// until a player event says otherwise. With forceControl the object joins the
    /// ReplayCharacterControl layer and checkpoint events take effect; otherwise it joins
    /// ReplayCharacter. A null player list stops the replay at once.
    /// </summary>
    public void StartReplaying(bool forceControl = false, bool inIgnoreWinSound = false)
    {
        if (hasInit)
        {
            if (!isReplaying)
            {
                isReplaying = true;
                replayStartTime = Time.fixedTime;
                playerFrameCount = 0;
                soundFrameCount = 0;
                controlFrameCount = 0;
                rBody.isKinematic = true;

                player.grapple.SetAsReplayGrapple();

                oldLayer = gameObject.layer;
                ignoreWinSound = inIgnoreWinSound;

                if (forceControl)
                {
                    print("Got force control");
                    hasControl = true;
                    gameObject.layer = LayerMask.NameToLayer( "ReplayCharacterControl");
                }
                else
                {
                    hasControl = false;
                    gameObject.layer = LayerMask.NameToLayer("ReplayCharacter");
                }
                print("start replaying");
                if (pEvents == null)
                {
                    StopReplaying();
                }
            }
        }
    }

    /// <summary>
    /// Ignores calls while a restart is pending, so only one move-and-start sequence runs at a
    /// time.
    /// </summary>
    public void RestartReplaying(Vector3 startPos, bool ignoreWinSound = false)
    {
        if (restarting)
            return;

        restarting = true;
        StartCoroutine(_Restart(startPos,ignoreWinSound));
    }

    IEnumerator _Restart(Vector3 startPos, bool ignoreWinSound = false)
    {
        // Grapple state is cleared before the move so the restarted run begins with no active
        // grapple.
        player.ClearGrappled();
        player.grapple.StopGrappling();

        //remember the old interpolation state, and set to non interpolation
        RigidbodyInterpolation2D oldInterpolation = rBody.interpolation;
        rBody.isKinematic = true;
        rBody.interpolation = RigidbodyInterpolation2D.None;
        //move the characters, which will update the transform position AND rigidBody position inmediately
        rBody.position = startPos;
        //need to wait for the frame to end before reactivating interpolation
        yield return null;

        //activate the old interpolation
        rBody.interpolation = oldInterpolation;
        // StartReplaying resets the counters and start time only if replay is not running, so a
        // replay still in progress keeps its timeline.
        StartReplaying(false, ignoreWinSound);
        restarting = false;
    }

    /// <summary>
    /// Only flips the flag. replayStartTime and the counters are untouched, so elapsed time keeps
    /// counting while paused, and events that fell due are then fired one per list per call after
    /// resuming.
    /// </summary>
    public bool PauseResumeReplaying()
    {
        isReplaying = !isReplaying;

        return isReplaying;
    }
    /// <summary>
    /// Does nothing unless replaying; it hands the body back to physics and restores the layer
    /// saved by StartReplaying.
    /// </summary>
    public void StopReplaying()
    {
        if (isReplaying)
        {
            rBody.isKinematic = false;
            isReplaying = false;
            player.grapple.RemoveAsReplayGrapple();

            gameObject.layer = oldLayer;
           
            print("stop replaying");
        }
    }

    /// <summary>
    /// Handles at most one event per list per call, so several events sharing a timestamp fire on
    /// successive calls.
    /// </summary>
    public void UpdateEvents()
    {
        if (isReplaying)
        {
            // The trail paused by the previous call's player event resumes here, one call later.
            if (reEnableTrail)
            {
                reEnableTrail = false;
                if(player.trail!=null)
                    player.trail.Play();
            }
            if (controlFrameCount < cEvents.Count)
            {
                cEvent = cEvents[controlFrameCount];
                if (Time.fixedTime - replayStartTime >= cEvent.t)
                {
                    switch (cEvent.s)
                    {
                        case ACTIONCONTROLSTATE.GrappleStart:
                            player.grapple.StartGrappling(new Vector3(cEvent.x, cEvent.y,0f),true);
                            break;
                        case ACTIONCONTROLSTATE.GrappleRelease:
                            player.grapple.StopGrappling();
                            break;
                        case ACTIONCONTROLSTATE.SpawnShooriken:
                            player.GetPlayerWeapon().SpawnShooriken(new Vector2(cEvent.x,cEvent.y));
                            break;
                        case ACTIONCONTROLSTATE.Won:
                            if(player is Player)
                                ((Player)player).WinFX.SetActive(true);
                            break;
                        // Acts only when replaying with forceControl. Here x holds a checkpoint
                        // identifier, compared with each Checkpoint in the scene, and every match
                        // is activated.
                        case ACTIONCONTROLSTATE.CheckpointActivated:
                            if (hasControl)
                            {
                                Checkpoint[] cps = GameObject.FindObjectsOfType<Checkpoint>();
                                if(cps.Length>0)
                                {
                                    foreach(Checkpoint cp in cps)
                                    {
                                        if (cp.replayCheckpointIdentifier == cEvent.x)
                                        {
                                            cp.CheckpointActivated(gameObject);
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    controlFrameCount += 1;
                }
            }

            if (soundFrameCount < sEvents.Count)
            {
                sEvent = sEvents[soundFrameCount];
                if (Time.fixedTime - replayStartTime >= sEvent.t)
                {
                    switch (sEvent.s)
                    {
                        case ACTIONSOUNDSTATE.Dying:
                            player.PlayDyingSound();
                            break;
                        case ACTIONSOUNDSTATE.Jump:
                            player.PlayJumpSound();
                            break;
                        case ACTIONSOUNDSTATE.Yaay:
                            // The win sound is skipped when StartReplaying was given
                            // inIgnoreWinSound.
                            if (!ignoreWinSound)
                            {
                                player.PlayYaaySound();
                            }
                            break;
                        case ACTIONSOUNDSTATE.Landing:
                            player.PlayLandingSound();
                            break;
                        default:
                            break;
                    }
                    soundFrameCount += 1;
                }
            }

            // Covers every player sample except the last. The body is driven by velocity toward
            // the next sample rather than placed. With an empty list Count-1 is -1, so neither
            // this branch nor the last-sample branch runs.
            if (playerFrameCount < pEvents.Count-1)
            {
                pEvent = pEvents[playerFrameCount];
                nextPEvent = pEvents[playerFrameCount+1];
                if (Time.fixedTime - replayStartTime >= pEvent.t)
                {
                    // Events at t=1.00 and t=1.25 give 0.25. A gap under 0.001 counts as zero,
                    // which makes the checks below skip the division.
                    meanTime = nextPEvent.t - pEvent.t;

                    if (Mathf.Abs(meanTime) < 0.001)
                    {
                        meanTime = 0f;
                    }

                    // Airborne states leave the body under physics. x velocity is derived to reach
                    // the next sample's x, while y uses the recorded vy. For example, a body at
                    // x=2.0 with the next x at 2.5 and meanTime 0.25 gets vx 2.0.
                    if (pEvent.s == PLAYERSTATE.FLY || pEvent.s == PLAYERSTATE.WALL_JUMPING)
                    {
                        if (player.trail != null)
                        {
                            player.trail.Pause();
                            reEnableTrail = true;
                        }
                        rBody.isKinematic = false;
                        if (meanTime>=0.0001)
                        {
                            vel.x = (nextPEvent.x - rBody.position.x)/ meanTime;
                        }
                        else
                        {
                            // Without a usable interval the recorded vx is used; samples that
                            // DecodeFromNetwork rebuilds from offsets carry vx and vy of zero.
                            vel.x = pEvent.vx;
                        }
                        vel.y = pEvent.vy;
                    }
                    else
                    {
                        if (player.trail != null)
                        {
                            player.trail.Pause();
                            reEnableTrail = true;
                        }
                        // Other states move kinematically, with both axes interpolated toward the
                        // next sample, or stand still when the interval is zero.
                        rBody.isKinematic = true;
                        if (meanTime >= 0.0001)
                        {
                            vel.x = (nextPEvent.x - rBody.position.x) / meanTime;
                            vel.y = (nextPEvent.y - rBody.position.y) / meanTime;
                        }
                        else
                        {
                            vel = Vector2.zero;
                        }
                    }

                    if (player.state != pEvent.s)
                    {
                        player.state = pEvent.s;
                    }

                    if (pEvent.r) { player.FaceRight(true); }
                    else { player.FaceLeft(true); }

                    rBody.velocity = vel;
                    playerFrameCount += 1;
                }
            }
            else if (playerFrameCount == pEvents.Count-1)
            {
                // Last player sample: the body is placed exactly at the recorded position and
                // handed to physics with the recorded velocity, since there is no next sample to
                // aim at.
                pEvent = pEvents[playerFrameCount];
                if (Time.fixedTime - replayStartTime >= pEvent.t)
                {
                    if (player.trail != null)
                    {
                        player.trail.Pause();
                        reEnableTrail = true;
                    }
                    pos.x = pEvent.x;
                    pos.y = pEvent.y;
                    rBody.isKinematic = false;
                    rBody.MovePosition(pos);

                    vel.x = pEvent.vx;
                    vel.y = pEvent.vy;

                    player.state = pEvent.s;
                    if (pEvent.r) { player.FaceRight(true); }
                    else { player.FaceLeft(true); }

                    rBody.velocity = vel;
                    playerFrameCount += 1;
                }
            }

            // Completion needs every counter at the end of its list. With an empty player list
            // playerFrameCount stays 0 and still matches, so replay ends once sounds and controls
            // are done.
            if (playerFrameCount == pEvents.Count && soundFrameCount == sEvents.Count && controlFrameCount == cEvents.Count)
            {
                StopReplaying();
            }
        }
    }
}
