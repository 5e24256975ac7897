/*
 * Event arguments for the level flow, pairing a LevelEvent.Type with an optional callback and an
 * untyped object.
 */
using System;

public class LevelEvent : EventArgs
{
    /// <summary>
    /// The type cannot change after construction, while action and obj stay public and writable.
    /// </summary>
    public readonly Type type;
    public Action action;
    public object obj;

    public LevelEvent(Type inType, object inObj = null)
    {
        type = inType;
        obj = inObj;
    }
    public LevelEvent(Type inType, Action inAction, object inObj = null)
    {
        type = inType;
        action = inAction;
        obj = inObj;
    }
    /// <summary>
    /// This chains to the first constructor, so obj holds a two-element SceneData array, with the
    /// current scene at index 0 and the last scene at index 1. The action stays null.
    /// </summary>
    public LevelEvent(Type inType, SceneData inCurrent, SceneData inLast) : this(inType, new SceneData[] { inCurrent, inLast })
    {
    }

    public enum Type
    {
        LevelLoaded,
        LevelExit,
        LevelWon,
        LevelLost,
        ControlsEnabled,
        ControlsDisabled,
        ReplayStart,
        ReplayFinished,
        GameStart,
        TimeRanOut,
        OpponentsAddedToLevel,
        ScreenShotCapturingNextFrame,
        LevelReadyToStart,
        LevelPaused,
        LevelUnpaused,
        LevelStopped,
        StartStoryWidget,
        StoryWidgetFinished,
        IntroPanelSkipped,
        PrepareToStart,
        StopReplayRequest,
        StartReplayRequest,
        PrepareForLevelIntro,
        StartIntro,
        IntroCountdownStart,
        PreLevelLoad,
        StartTheGameRequest,
        StopLevel,
        LevelEndCameraRequest,
        LevelEndCameraFinished,
        FinishLevelRequest,
        UnpauseRequest,
        PauseRequest,
        DisableControlsRequest,
        EnableControlsRequest,
        LevelPlayerFinished,
        CountdownWidgetStart,
        ReplayReadyToFinish,
        LevelFailed,
        CompleteLevel,
        FirstCollectionOpen,
        LevelData,
        GameplayStarted
    }
}
