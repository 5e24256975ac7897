/*
 * Serializable message text paired with an err flag.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkUserMessage
{
    public string msg;
    public bool err;

    public NetworkUserMessage()
    {
    }
}
