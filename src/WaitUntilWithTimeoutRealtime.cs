using System;
using UnityEngine;

/// <summary>
/// Waits until the predicate holds or timeoutSeconds of real time have passed, whichever is first.
/// </summary>
public class WaitUntilWithTimeoutRealtime : CustomYieldInstruction
{
    private Func<bool> predicate;
    private float timeoutAt;

    public WaitUntilWithTimeoutRealtime(Func<bool> inPredicate, float timeoutSeconds)
    {
        predicate = inPredicate;
        timeoutAt = Time.realtimeSinceStartup + timeoutSeconds;
    }

    public override bool keepWaiting
    {
        get { return !predicate() && Time.realtimeSinceStartup < timeoutAt; }
    }
}
