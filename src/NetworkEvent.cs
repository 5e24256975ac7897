/*
 * Pairs a NetworkEventType with an optional object; a call with only a type leaves obj null.
 */
using System;

public class NetworkEvent : EventArgs
{
    public NetworkEventType type;
    public object obj;

    public NetworkEvent(NetworkEventType inType)
    {
        type = inType;
    }

    public NetworkEvent(NetworkEventType inType, object inObj = null)
    {
        type = inType;
        obj = inObj;
    }
}
