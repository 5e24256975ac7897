/*
 * Thrown star that spins to face its velocity until it sticks. Every collision spawns a copy of
 * the effect object. Hitting another shooriken makes it bounce. Hitting a kill-tagged object kills
 * a projectile there (with a bounce) or kills an enemy along with itself. Any other non-player
 * surface makes it stick through a fixed joint and turn into a trigger. During replays, its layer
 * depends on whether the owner sits on the replay character layer. Init must run before
 * collisions, because SetNormalLayer reads the owner's body.
 */
using UnityEngine;

public class Shooriken : MonoBehaviour {
    private Rigidbody2D rBody;
    private CircleCollider2D myCircleCollider;
    private Rigidbody2D ownerRBody;
    private CircleCollider2D ownerCircleCollider;

    public GameObject collideFX;
    private float speed;
    private bool dead;
    private FixedJoint2D myJoint;

    private void Awake () {
        rBody = GetComponent<Rigidbody2D>();
        myCircleCollider = GetComponent<CircleCollider2D>();
        // The effect object is kept inactive as a template; CollideAnim clones it and activates
        // the clone.
        collideFX.SetActive (false);
    }

    public void Init(Rigidbody2D inOwner, float inSpeed) {
        ownerRBody = inOwner;
        speed = inSpeed;

        // Stores the owner's first non-trigger circle collider.
        var circles = inOwner.GetComponents<CircleCollider2D>();

        foreach(var c in circles) {
            if(! c.isTrigger) {
                ownerCircleCollider = c;
                break;
            }
        } 

        if(LevelLifecycleManager.IsReplay()) {
           if(ownerRBody.gameObject.layer != LayerMask.NameToLayer("ReplayCharacterControl")) {
                gameObject.layer = LayerMask.NameToLayer("ShoorikenReplay");
           }
        }
    }

    public void OnTriggerEnter2D(Collider2D collider) {
        if (collider.tag == "Respawn") {
            Die ();
        }
    }

    void OnCollisionEnter2D(Collision2D coll) {
        CollideAnim ();
        if (coll.collider.tag == TAGS.SHOORIKEN) {
            Collide(coll);
        } else if (coll.collider.tag == TAGS.KILL) {
            // A projectile on the kill object makes this bounce and the projectile die; an enemy
            // dies and takes this shooriken with it.
            if (coll.gameObject.GetComponentInChildren<Projectile>()){
                Collide(coll);
                coll.gameObject.GetComponentInChildren<Projectile>().Die();
            }
            else if (coll.gameObject.GetComponent<Enemy> ()) {
                Die ();
                coll.gameObject.GetComponent<Enemy>().Die ();
            }
        } else if (coll.collider.tag != TAGS.PLAYER) {
                SoundManager.Play(SoundEventType.TockCollision);
				// Snaps to the first contact point, stops and becomes a trigger so it no longer
				// collides physically, then pins itself to the body it hit.
				transform.position = coll.contacts[0].point;
                rBody.velocity = Vector2.zero;
                myCircleCollider.isTrigger = true;
              	myJoint = gameObject.AddComponent<FixedJoint2D>();
                myJoint.connectedBody = coll.rigidbody;
                myJoint.autoConfigureConnectedAnchor = false;
                SetNormalLayer();

				// With no rigidbody to connect, the shooriken is made kinematic so it stays where
				// it hit.
				if (coll.rigidbody == null) {
					rBody.isKinematic = true;
				}
				// Marking it dead stops the rotation in FixedUpdate and turns later Die calls,
				// such as from the Respawn trigger, into no-ops.
				dead = true;
        }
    }

    private void Collide(Collision2D coll) {
            // Bounces along the relative impact direction at the throw speed, with gravity
            // restored so it falls afterwards.
            rBody.velocity = coll.relativeVelocity.normalized * speed;
            rBody.isKinematic = false;
            rBody.gravityScale = 1f;
			SoundManager.Play(SoundEventType.MetalCollision);
       SetNormalLayer();
	}

    void InteractWithOwner() {
        if(!LevelLifecycleManager.IsReplay()) {
            Physics2D.IgnoreCollision(myCircleCollider, ownerCircleCollider, false);
        }
    }

    void SetNormalLayer() {
        if(LevelLifecycleManager.IsReplay()) {
           if(ownerRBody.gameObject.layer != LayerMask.NameToLayer("ReplayCharacterControl")) {
                gameObject.layer = LayerMask.NameToLayer("ShoorikenReplay");
                } else {
                gameObject.layer = LayerMask.NameToLayer("ShoorikenNormal");
            }
        } else {
            gameObject.layer = LayerMask.NameToLayer("ShoorikenNormal");
        }
    }

    void Die() {
        if(dead) {
            return;
        }
    
        dead = true;
		Destroy (this.gameObject);
    }

    void CollideAnim() {
        if (collideFX) {
            GameObject collideGO = GameObject.Instantiate(collideFX, transform.position, Quaternion.identity);
            collideGO.SetActive(true);
        }
    }

    private void FixedUpdate() {
        if(!dead) {
            RotateTowardsSpeed();
        	}
    }

    private void RotateTowardsSpeed() {
        // Atan2 gives a signed angle, so velocity (-1,0) points the sprite at 180 degrees.
        var angle = Mathf.Atan2(rBody.velocity.y, rBody.velocity.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);    
    }
}
