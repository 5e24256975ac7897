/*
 * Shows the player's arena rank, re-read and redrawn every frame. With neither flag set it uses
 * the arena's server play rank; with showCountry or showFriends it looks up the current user's id
 * in that ranking list. Draw formats positive positions with textFormat, and otherwise shows "#"
 * on TextMeshPro or an empty string on a legacy Text.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using TMPro;

public class ArenaServerPositionText : MonoBehaviour
{
	public string textFormat = "{0}";
	public bool useTextMesh = true;
	public bool showFriends;
	public bool showCountry;

	private Text myText;
	private TextMeshProUGUI myTextM;
	/// <summary>
	/// Any value below 1 means there is no rank to show.
	/// </summary>
	private int position = -1;
	
	void Start()
	{		
		if (useTextMesh)
		{
			myTextM = GetComponent<TextMeshProUGUI>();
		}
		else
		{
			myText = GetComponent<Text>();
		}
		GetPosition();
		Draw();
	}

	private void GetPosition()
	{
		var currentArena = AppStateManager.Instance.GetCurrentArena().arena;
		// In global mode a missing arena or server play leaves position at its previous value, and
		// a rank of 0 or less becomes -1.
		if (!showCountry && !showFriends)
		{
			if (currentArena != null)
			{
				if (currentArena.serverPlay != null)
				{
					if (currentArena.serverPlay.rank > 0)
					{
						position = currentArena.serverPlay.rank;
					}
					else
					{
						position = -1;
					}
				}
			}
		}
		else if (currentArena != null && currentArena.rankingLists != null)
		{
			if (showCountry)
			{
				if (currentArena.rankingLists.country != null && currentArena.rankingLists.country.Count > 0)
				{
					// Exists is checked first so that the rank from FirstOrDefault is only read
					// when a match is present.
					if (currentArena.rankingLists.country.Exists(l => l.user.id == AppStateManager.Instance.GetUser().id))
					{
						position = currentArena.rankingLists.country.FirstOrDefault(l => l.user.id == AppStateManager.Instance.GetUser().id).rank;
					}
					else
					{
						position = -1;
					}
				}
				else
				{
					position = -1;
				}
			}
			// Checked after country, so with both flags set the friends result overwrites the
			// country one.
			if (showFriends)
			{
				if (currentArena.rankingLists.friends != null && currentArena.rankingLists.friends.Count > 0)
				{
					if (currentArena.rankingLists.friends.Exists(l => l.user.id == AppStateManager.Instance.GetUser().id))
					{
						position = currentArena.rankingLists.friends.FirstOrDefault(l => l.user.id == AppStateManager.Instance.GetUser().id).rank;
					}
					else
					{
						position = -1;
					}
				}
				else
				{
					position = -1;
				}
			}
		}
		else
		{
			// Reached when a flag is set but the arena or its ranking lists are missing; position
			// is then shown as 1.
			position = 1;
		}
	}
	
	void OnEnable()
	{	
		if (useTextMesh)
		{
			myTextM = GetComponent<TextMeshProUGUI>();
		}
		else
		{
			myText = GetComponent<Text>();
		}
		GetPosition();
		Draw();
	}

	void Update()
	{
		GetPosition();
		Draw();
	}

	private void Draw()
	{
		if (useTextMesh)
		{
			if (position > 0)
			{
				// Example: a textFormat of "#{0}" with position 12 gives "#12".
				myTextM.text = string.Format(textFormat, position);
			}
			else
			{
				myTextM.text = "#";
			}
		}
		else
		{
			if (position > 0)
			{
				myText.text = string.Format(textFormat, position);
			}
			else
			{
				myText.text = string.Empty;
			}
		}
	}

}
