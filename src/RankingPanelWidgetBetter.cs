/*
 * Shows a rank with the same rules as RankingPanelWidget, using a LevelResultImageActivateWidget
 * for ranks below 4. For ranks of 4 or more, nothing is changed when ranked is unassigned;
 * otherwise the unranked panel shows "#" and the rank.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RankingPanelWidgetBetter : MonoBehaviour
{
	public GameObject ranked;
	public GameObject unranked;

	public LevelResultImageActivateWidget rankedImage;

	public void Init(int ranking)
	{
		if (ranking == -1)
		{
			ranked.SetActive(false);
			unranked.SetActive(true);
			unranked.GetComponentInChildren<Text>().text = "---";
			return;
		}
		if (ranking < 4)
		{
			unranked.SetActive(false);
			ranked.SetActive(true);
			rankedImage.ActivateOption(ranking - 1);
		}
		else
		{
			if (ranked == null)
			{
				return;
			}
			ranked.SetActive(false);
			unranked.SetActive(true);
			unranked.GetComponentInChildren<Text>().text = "#" + ranking;
		}
	}
}
