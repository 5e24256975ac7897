/*
 * Collects survey-style answers as plain int codes and serializes them to JSON with JsonUtility;
 * no field is range-checked here.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkFeedbackUserInfo
{
    public int ageGroup;
    public int gameExperience;
    public int mobileGameExperience;
    public int hoursGamesPerWeek;
    public int hoursMobileGamesPerWeek;
    public int multiplayerSingleplayer;
    public int isCompetitive;
    public int purchaseGames;
    public int purchaseMobileGames;
    public int purchaseIAP;
 
    public NetworkFeedbackUserInfo()
    {
    }
    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
