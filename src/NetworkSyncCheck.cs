/*
 * Serializable holder for two strings, info and otherAuthToken.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkSyncCheck
{
    public string info;
    public string otherAuthToken;

    public NetworkSyncCheck()
    {
    }
}
