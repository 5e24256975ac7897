/*
 * Calls the player's LandDown whenever a collider on a player ground layer enters this trigger.
 */
using UnityEngine;

public class LandDownTrigger : MonoBehaviour {

	Player player;

	void Awake () {
		player = Player.GetPlayer();
	}

	void OnTriggerEnter2D (Collider2D other) {
		if ((player.whatIsGround & 1 << other.gameObject.layer) == 1 << other.gameObject.layer) {
			player.LandDown();
		}
	}
}
