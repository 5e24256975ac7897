/*
 * Makes a one-way platform. Each physics step, it compares the bottom of every tracked character
 * collider with this collider's top edge, enabling collision when the character is above and
 * ignoring it when below. The list starts with the player's circle collider found in Start, and
 * opponents' circle colliders are appended when the level reports them added. The top edge is
 * cached once as an offset from the transform, so a moving platform keeps the right height.
 * Subclasses can change what enabling and disabling does by overriding ColliderEnable and
 * ColliderDisable.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassableCollider : MonoBehaviour {

    protected Collider2D myCollider;

    [Tooltip("Leave empty for automatic selection of Rigidbody2D on this GameObject")]
    public Rigidbody2D rBody;
    public bool drawDebugLines;

    protected float myUpBound;
    /// <summary>
    /// Top edge relative to transform.position.y, added back each step so movement is followed;
    /// size or rotation changes after setup are not.
    /// </summary>
    protected float myUpDelta;

    private List<Collider2D> characterColliders = new List<Collider2D>();
    /// <summary>
    /// Hysteresis margin applied above or below the top edge depending on the current collision
    /// state.
    /// </summary>
    private float offset = 0.05f;
    private int numFramesBelow;
    /// <summary>
    /// Requires two consecutive below readings before collision is switched off; this single flag
    /// is shared by all tracked colliders.
    /// </summary>
    private bool lastFrameBelow;

    protected void Start () {
        // From Start, a missing collider just returns; FixedUpdate retries without the flag, which
        // logs an error, breaks and deactivates the object.
        SetupMyCollider(true);

        if(rBody == null) {
            rBody = GetComponent<Rigidbody2D>();
        }

        if(rBody == null) {
            Debug.LogError("Rigidbody in passable collider cannot be null");
            Debug.Break();
        }

        if(GameObject.FindGameObjectWithTag(TAGS.PLAYER) != null) {
            var c = GameObject.FindGameObjectWithTag(TAGS.PLAYER).GetComponent<CircleCollider2D>();

            if(c != null) {
                characterColliders.Add(c);
            }
        }
    }

    private void SetupMyCollider(bool calledFromStart = false) {
        if(myCollider != null) {
            return;
        }

        myCollider = GetComponent<Collider2D>();

        if(myCollider == null) {
            if(!calledFromStart) {
                Debug.LogError("PassableCollider MUST have a collider component on this GameObject");
                Debug.Break();
                gameObject.SetActive(false);
            } else {
                return;
            }
        }

        // World-space top of the collider: bounds centre plus half its height.
        myUpBound = myCollider.bounds.center.y + myCollider.bounds.extents.y;
        myUpDelta = myUpBound - transform.position.y;
    }

    void OnEnable() {
        if(!Application.isPlaying) {
            return;
        }

        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    void OnDisable() {
        if(!Application.isPlaying) {
            return;
        }

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    void LevelEventRecieved(System.Object sender, LevelEvent e) {
        if(e.type == LevelEvent.Type.OpponentsAddedToLevel) {
            var opGObjs = GameObject.FindGameObjectsWithTag(TAGS.OPPONENT);

            // hacky, fix to get more than one collider per object
            foreach(GameObject op in opGObjs) {
                characterColliders.Add(op.GetComponent<CircleCollider2D>());
            }
        }
    }

    protected void FixedUpdate () {
        SetupMyCollider();

        var offsetModifier = 1f;

        foreach(var charCollider in characterColliders) {

            // Characters in contact are skipped, so the collision state is never flipped while
            // they touch.
            if(rBody.IsTouching(charCollider)) {
                continue;
            }

            var charDownBounds = charCollider.bounds.center.y - charCollider.bounds.extents.y;

            if(Application.isEditor && drawDebugLines) {
                Debug.DrawLine(new Vector3(-20f, charDownBounds), new Vector3(20f, charDownBounds));
                Debug.DrawLine(new Vector3(-20f, transform.position.y + myUpDelta), new Vector3(20f, transform.position.y + myUpDelta));
            }

            var ignore = Physics2D.GetIgnoreCollision(charCollider, myCollider);

            if(ignore) {
                offsetModifier = 1f;
            } else {
                offsetModifier = -1f;
            }

            // Example with the top at y=2.0: while collision is ignored, the bottom must reach
            // 2.05 to re-enable it; while it is active, the bottom can sink to 1.95 and it stays
            // on.
            if(charDownBounds - offset * offsetModifier >= transform.position.y + myUpDelta) {
                ColliderEnable(charCollider);
                lastFrameBelow = false;
            } else {
                if(lastFrameBelow == true) {
                    ColliderDisable(charCollider);
                    lastFrameBelow = false;
                } else {
                    lastFrameBelow = true;
                }
            }
        }
    }

    protected virtual void ColliderEnable(Collider2D inCollider) {
        Physics2D.IgnoreCollision(myCollider, inCollider, false);
	}

    protected virtual void ColliderDisable(Collider2D inCollider) {
        Physics2D.IgnoreCollision(myCollider, inCollider, true);
    }
}
