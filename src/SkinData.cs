/*
 * Serializable record of one skin: Spine skin ID, display name, trail object, cost and two
 * descriptions. The shown description switches to the second once Data.GetMEHCutsceneFinished
 * returns true.
 */
using System;
using Malee;
using UnityEngine;

[Serializable]
public class SkinData
{
    [SkinID]
    public string spineID;

    public string skinName;

    public GameObject trail;

    public int skinCost = 3;

    [TextArea]
    public string description1;

    [TextArea]
    public string description2;

    public string description
    {
        get
        {
            if (Data.GetMEHCutsceneFinished())
            {
                return description2;
            }
            else
            {
                return description1;
            }
        }
        // Assignments are ignored, so the value always comes from the two text fields.
        private set { }
    }
}
