/*
 * Extends the list row with upper and lower blocks that DisableUpperAndLower hides together.
 */
using UnityEngine;
using TMPro;

public class RankedPlayerListEntry : RankedListEntry
{
    public TextMeshProUGUI upperText;
    public TextMeshProUGUI lowerText;

    public GameObject upperContent;
    public GameObject lowerContent;

    public void DisableUpperAndLower()
    {
        upperContent.SetActive(false);
        lowerContent.SetActive(false);
    }
}
