/*
 * Bounces any colliding body that has a Rigidbody2D by reflecting the collision's relative
 * velocity about the pad's up direction and scaling the result by velocityMultiplier.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour {

    public float velocityMultiplier;

    void OnCollisionEnter2D(Collision2D coll) {
        Debug.Log(coll.relativeVelocity);
        if (coll.collider.attachedRigidbody != null) {
            coll.collider.attachedRigidbody.velocity = Vector2.Reflect(coll.relativeVelocity, transform.rotation * Vector3.up) * velocityMultiplier;
        }
    }
}
