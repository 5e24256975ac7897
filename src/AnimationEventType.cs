/// <summary>
/// What SpineAnimationController reports to its listeners.
/// </summary>
public enum AnimationEventType
{
    AnimationStarted,
    AnimationStopped,
    NextAnimation,
    Loop,
    QueueEmpty
}
