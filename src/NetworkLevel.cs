/*
 * Level data that is serialized to JSON, a NetworkLevel subtype that adds a User, and
 * NetworkLevels, which wraps an array of them with a list copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkLevelBase
{
    public int id;
    public string name;
    public string actions;
    public int winCondition;
    public float winTime;
    public bool star1;
    public bool star2;
    public bool star3;
    public string check;
    
    /// <summary>
    /// [NonSerialized] keeps newlyCreated out of ToString output, so it exists only in memory.
    /// </summary>
    [NonSerialized]
    public bool newlyCreated = false;

    public NetworkLevelBase () {
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Copies every serialized field except name into a fresh NetworkLevel; name and User stay
    /// null, and newlyCreated keeps its default false.
    /// </summary>
    public NetworkLevel GetNetworkLevel()
    {
        return new NetworkLevel() {
            id = id,
            actions = actions,
            winTime = winTime,
            check = check,
            star1 = star1,
            star2 = star2,
            star3 = star3,
            winCondition = winCondition
        };
    }
}


[Serializable]
public class NetworkLevel : NetworkLevelBase
{
    public NetworkUser User;

    public NetworkLevel()
    {
    }
}

[Serializable]
public class NetworkLevels
{
    public NetworkLevel[] Levels;

    public NetworkLevels()
    {
    }
    /// <summary>
    /// Returns a copy; a null Levels array throws ArgumentNullException.
    /// </summary>
    public List<NetworkLevel> GetLevelsList()
    {
        return new List<NetworkLevel>(Levels);
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
