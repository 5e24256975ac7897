/*
 * Simpler shooriken that bounces off other shoorikens and kills enemies on kill-tagged objects. It
 * never sticks or destroys itself.
 */
using UnityEngine;

public class Shooriken_kill : MonoBehaviour {
	
	private Rigidbody2D rBody;
    private CircleCollider2D myCircleCollider;

    private Rigidbody2D ownerRBody;
    private CircleCollider2D ownerCircleCollider;

    private float speed;
	private bool dead;

	// Use this for initialization
	private void Awake () {
		rBody = GetComponent<Rigidbody2D>();
	}

	void OnCollisionEnter2D(Collision2D coll ) {
        if (coll.collider.tag == TAGS.SHOORIKEN) {
            Collide(coll);
        } else if (coll.collider.tag == TAGS.KILL) {
            if (coll.gameObject.GetComponent<Enemy>()) {
                coll.gameObject.GetComponent<Enemy>().Die();
            }
        }
	}
	
	private void Collide(Collision2D coll) {

		// speed is taken from the impact so the bounce keeps its momentum.
		speed = coll.relativeVelocity.magnitude;
		// Normalising and rescaling by the same magnitude returns the relative velocity itself, so
		// (3,4) stays (3,4).
		rBody.velocity = coll.relativeVelocity.normalized * speed;
		rBody.isKinematic = false;
		rBody.gravityScale = 1f;
		SoundManager.Play(SoundEventType.MetalCollision);
	}
}
