/*
 * Serializable title and text pair, both defaulting to empty strings.
 */
using System;
using UnityEngine;

[Serializable]
public class FunFact
{
    public string title = String.Empty;
    public string text = String.Empty;

    public FunFact()
    {
    }




}
