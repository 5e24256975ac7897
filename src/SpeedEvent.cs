/*
 * Event arguments carrying a new speed, set only by the constructor.
 */
using System;

public class SpeedEvent : EventArgs
{
    public float newValue { get; private set; }

    public SpeedEvent(float newSpeed) {
        newValue = newSpeed;
    }
}
