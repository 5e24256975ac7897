/*
 * Wraps a single skin id so ToString can render it as JSON.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkUserSkin
{
    public int skinId;

    public NetworkUserSkin()
    {
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
