/*
 * Builds one titled section of trophy rows by splitting the achievement list into pairs and
 * putting each pair into a new horizontal entry under content. InitTrophyGroup adds rows without
 * removing existing ones; ClearAllEntries removes them separately.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
/// <summary>
/// Plain data for one trophy; preCompleted is the text shown in place of description while the
/// trophy is not completed.
/// </summary>
public class TrophyAchievement
{
    public string title;
    public string subtitle;
    public string description;
    public AchievementRarity rarity;
    public bool completed;
    public string preCompleted;
}
public class TrophiesGroup : MonoBehaviour
{
    public RectTransform content;
    public TextMeshProUGUI groupTitle;
    public ColorSwitcher groupColorSwitcher;
    public TrophiesGroupHorizontalEntry entry;

    public void InitTrophyGroup(List<TrophyAchievement> list,string title)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Only even indices start a row, so 5 items give the rows (0,1), (2,3) and (4), with
            // the last on its own because only one item remains at i=4.
            if (i % 2==0)
            {
                var currentEntry = Instantiate(entry, content).GetComponent<TrophiesGroupHorizontalEntry>();
                if (list.Count-i>=2)
                {
                    currentEntry.InitGroup(list[i], list[i + 1]);
                }
                else
                {
                    currentEntry.InitGroup(list[i]);
                }
            }
        }
        groupTitle.text = title;


    }

    void ClearAllEntries()
    {
       

        List<GameObject> allChildren = new List<GameObject>();

        // The children are collected first, so that destroying them does not change the hierarchy
        // while it is being iterated.
        foreach (Transform child in content.transform)
        {
            allChildren.Add(child.gameObject);
        }
        foreach (GameObject item in allChildren)
        {
            // Only children that carry a horizontal entry component are removed; any other
            // children of content stay.
            if (item.GetComponent<TrophiesGroupHorizontalEntry>())
            {
                DestroyImmediate(item.gameObject);
            }
        }
    }
}
