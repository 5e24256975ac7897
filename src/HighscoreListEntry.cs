/*
 * Fills one row of a local highscore list from a ReplayHolder, showing its rank, its name and its
 * win time formatted by RabbitUtils.FormatTime. Init stores the entry and runs Setup, which
 * resolves a friend display name and then calls SetupBackground; SetHighlighted and SetFaded each
 * change one flag and reapply the visuals. Friend names are looked up by friendId rather than from
 * the entry: first in the player's friend list, then by that friend's facebookId in the Facebook
 * friend list, falling back to the entry's name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class HighscoreListEntry : MonoBehaviour {
	ReplayHolder entity;
	public GameObject background;
	public GameObject backgroundHighlight;
	public GameObject backgroundFaded;

	public Text playerNameText;
	public Text positionText;
	public Text resultText;
    public Text friendNameText;

	public Color timeHiglighted, timeNormal, timeFaded;

	public bool isHighlighted = false;
	public bool isFaded = false;

	public bool isFriendRow = false;
    /// <summary>
    /// The lookup in Setup uses this value as it stands, including the default -1, so assign it
    /// before Init for friend rows.
    /// </summary>
    public int friendId = -1;
	
	public void Init(ReplayHolder inEntity) {
		entity = inEntity;
		Setup();
	}

	private void SetupBackground() {
		if(isHighlighted) {
			background.SetActive(false);
			backgroundFaded.SetActive(false);
			backgroundHighlight.SetActive(true);
			resultText.color = timeHiglighted;
			if (isFriendRow) {
				playerNameText.color = timeHiglighted;
			}
		} else {
			background.SetActive(true);
			backgroundFaded.SetActive(false);
			backgroundHighlight.SetActive(false);
			resultText.color = timeNormal;
			if (isFriendRow) {
				playerNameText.color = timeNormal;
			}
		}

		// This runs after the highlight branch, so faded wins over highlighted: a row with both
		// flags shows the normal and faded backgrounds, no highlight, and timeFaded colours.
		if (isFaded) {
			background.SetActive(true);
			backgroundHighlight.SetActive(false);
			backgroundFaded.SetActive(true);
			resultText.color = timeFaded;
			if (isFriendRow) {
				playerNameText.color = timeFaded;
			}
		}
	}

	private void Setup() {
        // Friend rows without saved Facebook friends take the else branch and show the entry's own
        // name.
        if (isFriendRow && RabbitNetworkManager.Instance.IsFacebookLoadedFriendsSaved())
        {
            var friendList = RabbitNetworkManager.Instance.player.GetFriendList();
            var facebookFriendList = SA.Common.Pattern.Singleton<SPFacebook>.Instance.friendsList;

            var playerFriend = friendList.FirstOrDefault(f => f.id == friendId);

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
                    friendNameText.text = entity.name;
                }
            }
            else if (friendId == RabbitNetworkManager.Instance.player.id)
            {
                // Its the player
                friendNameText.text = SA.Common.Pattern.Singleton<SPFacebook>.Instance.userInfo.FirstName + " " + SA.Common.Pattern.Singleton<SPFacebook>.Instance.userInfo.LastName;
            } else
            {
                friendNameText.text = entity.name;
            }
        }
        else if (isFriendRow)
        {
            friendNameText.text = entity.name;
        }
     

        playerNameText.text = entity.name;
		positionText.text = entity.rank.ToString();
		resultText.text = RabbitUtils.FormatTime(entity.winTime, 1, 2, 3);

		SetupBackground (); 
	}

	public void SetHighlighted(bool highlighted) {
		isHighlighted = highlighted;
		SetupBackground ();
	}

	public void SetFaded(bool faded) {
		isFaded = faded;
		SetupBackground ();
	}
}
