/*
 * Event arguments describing something that happened to a player at a given time, with optional
 * position, velocity, new state and an untyped param.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerEvent : EventArgs
{
    public enum Type
    {
        PlayerAction,
        PlayerWon,
        OpponentFinished,
        CoinPickup,
        PlayerGrappleStart,
        PlayerGrappleRelease,
        SpawnShooriken,
        CircusAnimStarted,
        CircusFullyShown,
        PlayerTap,
        CircusStopped,
        PlayerDied,
        CheckPointActivated,
        PlayerFacingFlip,
        StartZoom,
        StopZoom
    };

    public Type type;
    public PLAYERSTATE newState;
    public float eventTime;
    public Vector3 position;
    public Vector3 velocity;
    public object param;
    /// <summary>
    /// Format string used by ToString for times and vectors: general format with up to eight
    /// significant digits, which keeps more precision than the default.
    /// </summary>
    private string f = "G8";

    public PlayerEvent(Type inType, float inTime)
    {
        type = inType;
        eventTime = inTime;
    }

    public PlayerEvent(Type inType, Vector3 inPosition, Vector3 inVelocity, float inTime)
    {
        type = inType;
        eventTime = inTime;
        position = inPosition;
        velocity = inVelocity;
    }

    /// <summary>
    /// State-change constructor: the type is always PlayerAction, and outside replays each such
    /// event is logged as a warning through ToString.
    /// </summary>
    public PlayerEvent(PLAYERSTATE inNewState, Vector3 inPosition, Vector3 inVelocity, float inTime)
    {
        type = Type.PlayerAction;
        newState = inNewState;
        eventTime = inTime;
        position = inPosition;
        velocity = inVelocity;

        if(!LevelLifecycleManager.IsReplay())
        {
            Debug.LogWarning("EV:" + this);
        }
    }

    public override string ToString()
    {
        // Output looks like "T:1.25 State:<state> Pos:(x, y, z) Vel:(x, y, z)". The other
        // constructors leave newState at its enum default, which is still printed.
        return "T:" + eventTime.ToString(f) +
            " State:" + newState +
            " Pos:" + position.ToString(f) +
             " Vel:" + velocity.ToString(f);
    }
}
