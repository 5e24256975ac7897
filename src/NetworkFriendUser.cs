/*
 * Serializable user record: numeric id, two name strings, Apple and Facebook ids and a status
 * string.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkFriendUser
{
    public int id;
    public string name;
    public string username;
    public string appleId;
    public string facebookId;
    public string status;

    public NetworkFriendUser()
    {
    }
}
