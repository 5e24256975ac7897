/*
 * Launches any body with a Rigidbody2D that hits the pad along the pad's up direction at
 * exitVelocity, ignoring its incoming speed, and can switch a colliding Player to the fly state.
 */
using UnityEngine;

public class JumpBoostPadAbsolute : MonoBehaviour {

    public float exitVelocity;
    public bool forceFlyStateOnPlayer = true;

    void OnCollisionEnter2D(Collision2D coll) {
        if (coll.collider.attachedRigidbody != null) {
            // For example, a pad rotated 90° about z with exitVelocity 10 gives (-10, 0).
            coll.collider.attachedRigidbody.velocity = transform.rotation*Vector3.up*exitVelocity;
            
            if (forceFlyStateOnPlayer) {
                var player = coll.gameObject.GetComponent<Player>();
                if (player != null) {
                    player.state = PLAYERSTATE.FLY;
                }
            }
        }
    }
}
