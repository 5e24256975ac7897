/*
 * Fills one row of an online highscore list from a NetworkHighscoreRow, showing its rank, its
 * points rounded to an integer and its name. Init stores the row and runs Setup, which resolves a
 * friend display name and then calls SetupBackground; SetHighlighted later changes only the
 * backgrounds and colours. For friend rows with saved Facebook friends, the row id is matched
 * against the player's friend list, then that friend's facebookId is matched against the Facebook
 * friend list, falling back to the row's own name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GlobalHighscoreListEntry : MonoBehaviour {
	NetworkHighscoreRow row;
    /// <summary>
    /// Set this before Init, because Setup reads it to decide whether friendNameText is filled, and
    /// SetupBackground reads it to recolour the player name.
    /// </summary>
    public bool isFriendRow;
	public GameObject background;
	public GameObject backgroundHighlight;

	public Text playerNameText;
	public Text positionText;
	public Text resultText;
    public Text friendNameText;

	public Color timeHiglighted, timeNormal;
    
	public bool isHighlighted = false;
	
	public void Init(NetworkHighscoreRow inRow) {
		row = inRow;
		Setup();
	}

	private void SetupBackground() {
		if (isHighlighted) {
			background.SetActive(false);
			backgroundHighlight.SetActive(true);
			resultText.color = timeHiglighted;
            if (isFriendRow)
            {
                playerNameText.color = timeHiglighted;
            }
		} else {
			background.SetActive(true);
			backgroundHighlight.SetActive(false);
			resultText.color = timeNormal;
            if (isFriendRow)
            {
                playerNameText.color = timeNormal;
            }
		}
	}

	private void Setup() {
        if (isFriendRow && RabbitNetworkManager.Instance.IsFacebookLoadedFriendsSaved())
        {
            var friendList = RabbitNetworkManager.Instance.player.GetFriendList();
            var facebookFriendList = SA.Common.Pattern.Singleton<SPFacebook>.Instance.friendsList;

            var playerFriend = friendList.FirstOrDefault(f => f.id == row.id);

            if (playerFriend != null)
            {
                print("Got friend " + playerFriend.name + " - " + playerFriend.facebookId);
                var fbPlayerFriend = facebookFriendList.FirstOrDefault(f => f.Id == playerFriend.facebookId);
                if (fbPlayerFriend != null)
                {
                    friendNameText.text = fbPlayerFriend.FirstName + " " + fbPlayerFriend.LastName;
                }
                else
                {
                    friendNameText.text = row.name;
                }
            }
            else if (row.id == RabbitNetworkManager.Instance.player.id)
            {
                // Its the player
                friendNameText.text = SA.Common.Pattern.Singleton<SPFacebook>.Instance.userInfo.FirstName + " " + SA.Common.Pattern.Singleton<SPFacebook>.Instance.userInfo.LastName;
            }
            else
            {
                friendNameText.text = row.name;
            }
        } else if (isFriendRow)
        {
            friendNameText.text = row.name;
        }
     

        playerNameText.text = row.name;
		positionText.text = row.rank.ToString();
		// Mathf.RoundToInt sends halves to the even integer, so 12.5 shows as 12 and 13.5 as 14.
		resultText.text = Mathf.RoundToInt(row.points).ToString();

		SetupBackground();
	}

	public void SetHighlighted(bool highlighted) {
		isHighlighted = highlighted;
		SetupBackground ();
	}
}
