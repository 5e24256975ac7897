/*
 * Serializable diamond count with a set flag, rendered as JSON by ToString.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkUserDiamond
{
    public int diamonds;
    public bool set;

    public NetworkUserDiamond()
    {
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
