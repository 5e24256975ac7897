/*
 * Shows the state of a level's three star conditions. Init hides the widget for cutscenes;
 * otherwise it stores the LevelStars, and UpdateStars passes each star value to its own
 * SingleObjectActivateWidget as the option to activate.
 */
using UnityEngine;

public class WinConditionsWidget : MonoBehaviour
{
	public SingleObjectActivateWidget first = null;
	public SingleObjectActivateWidget second = null;
	public SingleObjectActivateWidget third = null;

	private LevelStars stars = null;

	public void Init( LevelStars inStars, bool isCutscene = false )
	{
		if ( isCutscene ) {
			gameObject.SetActive( false );
			return;
		}
		gameObject.SetActive( true );
		stars = inStars;
		UpdateStars();
	}

	/// <summary>
	/// Needs an earlier Init without isCutscene; until then stars is null.
	/// </summary>
	public void UpdateStars()
	{
		first.ActivateOption( stars.star1ParTime );
		second.ActivateOption( stars.star2Coins );
		third.ActivateOption( stars.star3NoRespawn );
	}
}
