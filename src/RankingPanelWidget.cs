/*
 * Shows a rank. A value of -1 shows "---" in the unranked panel. Ranks below 4 switch to the
 * ranked panel and pick image option ranking - 1, so rank 1 picks option 0. Any other rank shows
 * "#" followed by the rank.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RankingPanelWidget : MonoBehaviour
{
	public GameObject ranked;
	public GameObject unranked;

	public SingleObjectActivateWidget rankedImage;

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
			ranked.SetActive(false);
			unranked.SetActive(true);
			unranked.GetComponentInChildren<Text>().text = "#" + ranking;
		}
	}
}
