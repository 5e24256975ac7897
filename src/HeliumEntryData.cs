/*
 * Serializable data for one shop entry. Amount, discount and price are kept as display strings,
 * along with translation keys for the title and description.
 */
using System;
using UnityEngine;

[Serializable]
public class HeliumEntryData
{

    public HeliumEntryType type;
    public string ammount;
    public string discount;
    public string price;

    public string titleKey;
    public string descriptionKey;

    /// <summary>
    /// Always reads androidProductID. iosProductID is serialized, but no code here reads it.
    /// </summary>
    public string productID
    {
        get
        {
            return androidProductID;
        }
    }

    [SerializeField]
    private string androidProductID;
    [SerializeField]
    private string iosProductID;
}
