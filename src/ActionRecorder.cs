/*
 * Records a player's run as three time-stamped lists: position and velocity samples, sound events
 * and control events. Every time is measured from the fixed time at which recording started. Level
 * events start and stop the recording, and both steps store the live lists (not copies) in the
 * loader's current scene data. The lists are created in Start, and SetRigidBody must supply the
 * body before UpdateEvents or SaveEvent run. UpdateEvents samples at most once per buffer interval
 * and skips positions that have not changed, while SaveEvent and SaveFlyWallJump add samples on
 * demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActionRecorder : MonoBehaviour {
    [HideInInspector]
    public bool isRecording;
    /// <summary>
    /// Fixed time when recording began; every event stores fixedTime minus this, so the first
    /// sample sits at 0.
    /// </summary>
    private float startTime;
    private Rigidbody2D rBody;
    private Player player;
    /// <summary>
    /// Fixed time of the last tick that passed the throttle in UpdateEvents, whether or not that
    /// tick added a sample.
    /// </summary>
    private float lastFrameTime;
    private List<ActionPEvent> pEvents;
    private List<ActionSEvent> sEvents;
    private List<ActionCEvent> cEvents;

    /// <summary>
    /// Scratch fields reused by the sampling methods for the last stored sample and the candidate
    /// sample.
    /// </summary>
    private ActionPEvent pEvent;
    private ActionPEvent nextPEvent;

    /// <summary>
    /// Set when a throttled tick finds the body at the same position as the last sample; the next
    /// tick that does move first re-adds that still position just before the new sample.
    /// </summary>
    private bool syncFrame;
    private float frameBufferTime = .08f;

    /// <summary>
    /// Wraps the three list references, so anything added later also appears in objects returned
    /// earlier.
    /// </summary>
    public ActionCombinedEvents GetCombinedEvents() {
        return new ActionCombinedEvents{
           pEvents = pEvents,
           sEvents = sEvents,
           cEvents = cEvents
        };
    }

    public void SetRigidBody(Rigidbody2D inRBody, Player inPlayer) {
        rBody = inRBody;
        player = inPlayer;
    }

    // Use this for initialization
    void Start () {
        if(pEvents == null) {
            pEvents = new List<ActionPEvent>();
        }

        if(sEvents == null) {
            sEvents = new List<ActionSEvent>();
        }

        if(cEvents == null) {
            cEvents = new List<ActionCEvent>();
        }
    }

    void OnEnable() {
        if(!Application.isPlaying) {
            return;
        }

        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    void OnDisable() {
        if(!Application.isPlaying) {
            return;
        }

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    void LevelEventRecieved(System.Object sender, LevelEvent e) {
        switch(e.type) {
            case LevelEvent.Type.GameStart:
                StartRecording();
                break;

            case LevelEvent.Type.LevelExit:
            case LevelEvent.Type.LevelWon:
            case LevelEvent.Type.LevelLost:
                StopRecording();
                break;
        }
    }

    public void StartRecording() {
        if(!isRecording) {
            isRecording = true;
            // Clearing rather than replacing the lists means objects handed out earlier by
            // GetCombinedEvents now see empty lists as well.
            pEvents.Clear();
            sEvents.Clear();
            cEvents.Clear();
            SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.combinedEvents = GetCombinedEvents();
            startTime = Time.fixedTime;
            lastFrameTime = startTime;

            print("start recording");
        }
    }

    /// <summary>
    /// Toggles without clearing or restamping, so samples taken after a resume still count from the
    /// original start and the paused span shows as a gap.
    /// </summary>
    public bool PauseResumeRecording() {
        isRecording = ! isRecording;

        return isRecording;
    }

    public void StopRecording() {
        if(isRecording) {
            isRecording = false;
            SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.combinedEvents = GetCombinedEvents();

            print("stop recording");
        }
    }

    public void UpdateEvents(PLAYERSTATE state, bool facingRight) { 
        if(isRecording) {
            // Throttle: with lastFrameTime 2.0, a tick at 2.04 is ignored and one at 2.1 is
            // processed.
            if(lastFrameTime + frameBufferTime <= Time.fixedTime) {
                lastFrameTime = Time.fixedTime;
                
                // Fly and wall-jump ticks go to SaveFlyWallJump, which keeps only the first sample
                // of such a stretch; the throttle time has already advanced.
                if(state == PLAYERSTATE.FLY  ||  state == PLAYERSTATE.WALL_JUMPING) {
                    SaveFlyWallJump(state, facingRight);
                    return;
                }

                nextPEvent = new ActionPEvent(
                    rBody.position.x,
                    rBody.position.y,
                    rBody.velocity.x,
                    rBody.velocity.y,
                    Time.fixedTime - startTime,
                    state,
                    facingRight
                    );

                // With an empty list, the first sample is added unconditionally.
                if(pEvents.Count > 0) {
                    pEvent = pEvents.Last();

                    // Positions are compared as exact floats, so any change at all counts as
                    // movement.
                    if(pEvent.x != nextPEvent.x || pEvent.y != nextPEvent.y) {
                        if(syncFrame) {
                            syncFrame = false;

                            // Example: the body is still at (3,1), then a tick at relative time
                            // 6.1 finds it at (3.2,1); (3,1) is added at 6.09 and then the new
                            // sample at 6.1, using the current velocity and state for both.
                            pEvents.Add(new ActionPEvent(
                                pEvent.x,
                                pEvent.y,
                                rBody.velocity.x,
                                rBody.velocity.y,
                                Time.fixedTime - startTime - .01f,
                                state,
                                facingRight
                            ));
                        }
                    } else {
                        // No sample is added for a still body, but lastFrameTime already moved on,
                        // so the next check is one interval later.
                        syncFrame = true;
                        return;
                    }
                }

                pEvents.Add(nextPEvent);
            }
        }
    }

    /// <summary>
    /// Unthrottled sample; forceSync skips the fly/wall-jump deduplication so a sample is written
    /// even in those states.
    /// </summary>
    public void SaveEvent(PLAYERSTATE state, bool facingRight, bool forceSync = false) {
        if(isRecording) {
            if(!forceSync) {
                if(state == PLAYERSTATE.FLY  ||  state == PLAYERSTATE.WALL_JUMPING) {
                    SaveFlyWallJump(state, facingRight);
                    return;
                }
            }

            pEvents.Add(new ActionPEvent(
                rBody.position.x,
                rBody.position.y,
                rBody.velocity.x,
                rBody.velocity.y,
                Time.fixedTime - startTime,
                state,
                facingRight
            ));
        }
    }

    /// <summary>
    /// Adds a sample only when the last stored one is neither FLY nor WALL_JUMPING, so a run of
    /// either state, or a switch between them, keeps just its first frame.
    /// </summary>
    public void SaveFlyWallJump(PLAYERSTATE state, bool facingRight) {
        if(isRecording) {
            if(pEvents.Count > 0) {
                pEvent = pEvents.Last();

                if(pEvent.s== PLAYERSTATE.FLY  ||  pEvent.s == PLAYERSTATE.WALL_JUMPING) {
                    return;
                }
            }

            pEvents.Add(new ActionPEvent(
                rBody.position.x,
                rBody.position.y,
                rBody.velocity.x,
                rBody.velocity.y,
                Time.fixedTime - startTime,
                state,
                facingRight
            ));
        }
    }

    public void SaveSoundEvent(ACTIONSOUNDSTATE state) {
        if(isRecording) {
            sEvents.Add(new ActionSEvent(
                Time.fixedTime - startTime,
                state
            ));
        }
    }

    /// <summary>
    /// Vector2.zero here is ignored because withPos is false, which selects the constructor without
    /// coordinates.
    /// </summary>
    public void SaveControlEvent(ACTIONCONTROLSTATE state) {
        SaveControlEvent(state, Vector2.zero, false);
    }

    public void SaveControlEvent(ACTIONCONTROLSTATE state, Vector2 pos) {
        SaveControlEvent(state, pos, true);
    }

    private void SaveControlEvent(ACTIONCONTROLSTATE state, Vector2 pos, bool withPos) {
        if(isRecording) {
            if(withPos) {
                cEvents.Add(new ActionCEvent(
                    Time.fixedTime - startTime,
                    pos.x,
                    pos.y,
                    state
                ));
            } else {
                cEvents.Add(new ActionCEvent(
                    Time.fixedTime - startTime,
                    state
                ));
            }
        }
    }
}
