/*
 * A highscore row holds name, rank, float points and id; NetworkHighscoreList wraps the row array
 * for JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkHighscoreRow
{
    public string name;
    public int rank;
    public float points;
    public int id;

    public NetworkHighscoreRow () {
    }
}

[Serializable]
public class NetworkHighscoreList
{
    public NetworkHighscoreRow[] list;

    public NetworkHighscoreList () {
    }

    /// <summary>
    /// Copies the array into a new List, so edits to the result leave list untouched; a null list
    /// throws ArgumentNullException.
    /// </summary>
    public List<NetworkHighscoreRow> GetRankingsList()
    {
        return new List<NetworkHighscoreRow>(list);
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
