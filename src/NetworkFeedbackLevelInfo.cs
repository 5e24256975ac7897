/*
 * JSON shapes for level feedback: one level's name with fun and difficulty scores, and a list of
 * level names.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkFeedbackLevelInfo
{
    public string name;
    public int fun;
    public int difficulty;

    public NetworkFeedbackLevelInfo () {
    }
    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}

public class FeedbackLevelInfo
{
    public string[] names;

    public FeedbackLevelInfo()
    {
    }
    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
    /// <summary>
    /// JsonUtility fills only fields present in the JSON.
    /// </summary>
    public static FeedbackLevelInfo FromString(string s)
    {
        return JsonUtility.FromJson<FeedbackLevelInfo>(s);
    }
}
