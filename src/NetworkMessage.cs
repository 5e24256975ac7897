using System;

/// <summary>
/// Legacy server reply that reports a failure in error, e.g. "No user found".
/// </summary>
[Serializable]
public class NetworkMessage
{
    public string error;

    public NetworkMessage()
    {
    }
}
