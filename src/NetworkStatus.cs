using System;

/// <summary>
/// Legacy server reply to the test route.
/// </summary>
[Serializable]
public class NetworkStatus
{
    public bool success;

    public NetworkStatus()
    {
    }
}
