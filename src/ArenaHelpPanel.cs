/*
 * Shows how many arena rounds are allowed on one level, using the quantity of the first
 * ArenaRetries product from AppStateManager or defaultRetries when none exists; Escape goes back
 * one route when CanProcessEscape allows.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class ArenaHelpPanel : UIPanelBase
{
    public TextMeshProUGUI roundsText;
    /// <summary>
    /// Composite format whose {0} receives the retry count.
    /// </summary>
    public string roundsTextFormat = "{0} Rounds on the same level";
    public int defaultRetries = 3;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null)
	{
		base.PreShowStaticStuff();

        var answer = SingletonBase<AppStateManager>.Instance.GetProductList()
            .GetProductListByType(StateProductType.ArenaRetries);
        if (answer != null && answer.Count > 0)
        {
            roundsText.text = string.Format(roundsTextFormat, answer[0].quantity);
        }
        else
        {
            roundsText.text = string.Format(roundsTextFormat, defaultRetries);
        }

		yield break;
	}

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            GoBackOneRoute();
        }
    }
}
