/*
 * Throws a hook from the character held in otherGO, attaches it to grapple-point colliders and
 * tethers the character with a DistanceJoint2D until the hook is recalled. StartGrappling looks
 * for a tagged collider near the target and calls Shoot, which launches the hook's rigidbody and
 * sets MOVING. OnCollisionEnter2D pins the hook with fixedJoint and calls StartSwing, which adds
 * the joint to otherGO and sets SWINGING. While swinging, FixedUpdate eases the rope length each
 * step and LateUpdate draws the rope. StopSwing removes the joint and may push the character, and
 * the Stop coroutine then pulls the hook back to otherGO and sets DISABLED.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grapple : MonoBehaviour {

    public float minDistance = 1f;
    public float maxDistance = 10f;
    public float maxDistanceRayCastOffset = 2f;

    /// <summary>
    /// Distance joint that StartSwing adds to otherGO. It is null when no rope is held, and
    /// StartSwing only creates one while it is null.
    /// </summary>
    private DistanceJoint2D grapple;

    public GameObject otherGO;
    public Character player;

    public float hookThrowSpeed = 40f;
    public float hookRetractSpeed = 40f;
    /// <summary>
    /// The sign picks the reel direction: positive eases the rope toward minDistance, negative
    /// toward maxDistance, and zero leaves the length alone. The size is the inverse of the
    /// SmoothDamp time, so 4 gives 0.25 s.
    /// </summary>
    public float hookPullSpeed = 4f;
    public float afterHookJumpForce = 12f;

    public Transform image;
    public SpriteRenderer hookImage;

    /// <summary>
    /// Pins the landed hook to the hit collider's rigidbody, so the hook moves with that body.
    /// </summary>
    public FixedJoint2D fixedJoint;

    public int pointCount = 2;

    /// <summary>
    /// Copied to the joint's maxDistanceOnly, so the rope only limits the maximum distance and can
    /// go slack.
    /// </summary>
    public bool allowFreeFallOnRope;

    public LayerMask whatIsGround;

    public GameObject onHitFX;

    private LineRenderer ropeRenderer;
    private Rigidbody2D rBody;

    private Vector3 grapplePos;

    private GRAPPLESTATE _state;
    /// <summary>
    /// The setter turns the polygon collider on in every state except DISABLED, so the hook only
    /// collides while it is out.
    /// </summary>
    private GRAPPLESTATE state {
        get {
            return _state;
        }
        set {
            _state = value;
            if (_state == GRAPPLESTATE.DISABLED) {
                GetComponent<PolygonCollider2D>().enabled = false;
            } else {
                GetComponent<PolygonCollider2D>().enabled = true;
            }
        }
    }

    private float timeWhenGrappled;
    public float jumpBufferTime = 0.4f;
    /// <summary>
    /// While set, StartSwing creates no joint and both impulse coroutines exit at once.
    /// </summary>
    private bool isReplayGrapple = false;

    public float grappleShootBufferRadius = 3.0f;

    public bool addForceTowardsGrapple = false;

    private void Awake () {
        GetComponent<PolygonCollider2D>().enabled = false;
        ropeRenderer = GetComponentInChildren<LineRenderer>();
        rBody = GetComponent<Rigidbody2D>();
        // LateUpdate writes both a first and a last point, so at least two are needed. With 5
        // points, middlePointCount is 3.
        if (pointCount < 2) {
            pointCount = 2;
        }
        ropeRenderer.positionCount = pointCount;
        points = new Vector3 [pointCount];
        middlePointCount = pointCount - 2;
    }

    private void Start () {

    }

    public void SetInitialParent () {
        transform.SetParent(null);
    }

    public void SetAsReplayGrapple () {
        isReplayGrapple = true;
    }

    public void RemoveAsReplayGrapple () {
        isReplayGrapple = false;
    }

    /// <summary>
    /// Acts only while DISABLED and returns true when a shot is fired. The aim is the normalized
    /// offset to the point in the hook's local space.
    /// </summary>
    public bool StartGrappling (Vector3 point, bool forceShoot = false) {
        
        if (this.state == GRAPPLESTATE.DISABLED) {


            if (forceShoot) {
                Shoot(transform.InverseTransformPoint(point).normalized);
                return true;
            }
               
            // Any whatIsGround collider with a grapple tag inside the radius allows the shot. With
            // radius 3, a tap 2 units beside a grapple point still fires, but toward the tapped
            // point.
            var colliders = Physics2D.OverlapCircleAll(point, grappleShootBufferRadius, whatIsGround);
            foreach (var grapplePoint in colliders) { 
                if (grapplePoint.tag == TAGS.GRAPPLE_POINT || grapplePoint.tag == TAGS.MOVING_PLATFORM_GRAPPLE_POINT) {
                    Shoot(transform.InverseTransformPoint(point).normalized);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the hook to startingPoint first, so the aim is measured from there.
    /// </summary>
    public bool StartGrappling (Vector3 point, Vector3 startingPoint, bool forceShoot = false) {
        this.transform.position = startingPoint;
        return StartGrappling(point, forceShoot);
    }

    public void StopGrappling () {
        if (state != GRAPPLESTATE.DISABLED) {
            StopSwing();
        }
    }

    private Vector3 firstPoint, lastPoint, interval, curPoint;

    private void LateUpdate () {
        // The rope and hook sprite are shown only in states other than DISABLED, MOVING and
        // STOPPING.
        if (state != GRAPPLESTATE.DISABLED && state != GRAPPLESTATE.MOVING && state != GRAPPLESTATE.STOPPING) {
            ropeRenderer.enabled = true;
            hookImage.enabled = true;

            firstPoint = Vector3.zero;
            // Points are local to the hook. With 4 points, interval is lastPoint/3, giving 0, 1/3,
            // 2/3 and the full offset.
            lastPoint = transform.InverseTransformPoint(otherGO.transform.position);
            interval = (lastPoint - firstPoint) / (middlePointCount + 1);

            points [0] = firstPoint;
            points [pointCount - 1] = lastPoint;
            curPoint = firstPoint + interval;
            for (int i = 0; i < middlePointCount; i++) {
                points [i + 1] = curPoint;
                curPoint += interval;
            }
            ropeRenderer.SetPositions(points);
        } else {
            hookImage.enabled = false;
            ropeRenderer.enabled = false;
        }
    }

    /// <summary>
    /// otherGO's position at the previous physics step. FixedUpdate uses it to get playerVel.
    /// </summary>
    private Vector3 previousPos = Vector3.zero;

    private Vector3 [] points;
    private int middlePointCount;

    private float velocity;

    private float playerVel;

    private void FixedUpdate () {

        var ropeDirection = otherGO.transform.InverseTransformPoint(transform.position).normalized;
        // Speed of otherGO along the direction toward the hook, taken from its change in position.
        // Moving 0.1 units toward the hook in a 0.02 s step gives 5.
        playerVel = Vector2.Dot(otherGO.transform.position - previousPos, ropeDirection) / Time.fixedDeltaTime;

        Vector3 distance = transform.InverseTransformPoint(otherGO.transform.position);

        if (this.state == GRAPPLESTATE.DISABLED) {
            // While idle, the hook rides along with the character.
            transform.position = otherGO.transform.position;
        }

        // A thrown hook that gets maxDistance away without landing is recalled. In MOVING,
        // StopSwing only starts Stop.
        if (this.state == GRAPPLESTATE.MOVING && distance.magnitude >= maxDistance) { //exceeded max distance
            StopSwing();
        }
        if (grapple != null && this.state == GRAPPLESTATE.SWINGING) {
            // The joint's world anchor follows the pinned hook, so a moving platform drags the
            // rope end.
            grapple.connectedAnchor = transform.position;
            if (hookPullSpeed > 0) {
                // The velocity field carries SmoothDamp's rate from one step to the next.
                grapple.distance = Mathf.SmoothDamp(grapple.distance, minDistance, ref velocity, 1f / hookPullSpeed);
            }
            if (hookPullSpeed < 0) {
                grapple.distance = Mathf.SmoothDamp(grapple.distance, maxDistance, ref velocity, 1f / -hookPullSpeed);
            }
        }
        previousPos = otherGO.transform.position;
    }

    /// <summary>
    /// The guard keeps two retractions from running at once. The body turns kinematic with zero
    /// velocity so physics doesn't fight MoveTowards. Each frame the hook moves
    /// hookRetractSpeed*deltaTime toward otherGO, about 0.67 units at 40 and 60 fps, and snaps onto
    /// it when closer than one step.
    /// </summary>
    private IEnumerator Stop () {
        if (state != GRAPPLESTATE.STOPPING) {

            rBody.isKinematic = true;
            state = GRAPPLESTATE.STOPPING;
            rBody.velocity = Vector2.zero;

            while (true) {
                var distance = transform.InverseTransformPoint(otherGO.transform.position);

                if (distance.magnitude < hookRetractSpeed * Time.deltaTime) {
                    transform.position = otherGO.transform.position;
                    break;
                } else {
                    transform.position = Vector3.MoveTowards(transform.position, otherGO.transform.position, hookRetractSpeed * Time.deltaTime);
                }
                yield return null;
            }
            state = GRAPPLESTATE.DISABLED;
        } else {
            yield return null;
        }
    }

    private void Shoot (Vector3 direction) {
        // The sprite angle is the direction's angle plus 90 degrees. Direction (1,0) turns the
        // image to 90 degrees.
        float rot = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        image.rotation = Quaternion.AngleAxis(rot + 90, Vector3.forward);

        rBody.isKinematic = false;

        rBody.velocity = direction * hookThrowSpeed;

        state = GRAPPLESTATE.MOVING;

    }

    private void OnCollisionEnter2D (Collision2D coll) {
        // Only a flying hook reacts. A grapple-tagged hit anchors it, and any other hit recalls
        // it.
        if (this.state == GRAPPLESTATE.MOVING) {
            if (coll.collider.tag == TAGS.GRAPPLE_POINT || coll.collider.tag == TAGS.MOVING_PLATFORM_GRAPPLE_POINT) {
                if (coll.contacts.Length == 0) {
                    return;
                }
                transform.position = coll.contacts[0].point;
                fixedJoint.connectedBody = coll.collider.attachedRigidbody;
                fixedJoint.anchor = Vector2.zero;
                fixedJoint.connectedAnchor = Vector2.zero;
                fixedJoint.enabled = true;

                if (onHitFX != null) {
                    GameObject fx = Instantiate(onHitFX, coll.contacts[0].point, onHitFX.transform.rotation);
                    fx.transform.localScale = onHitFX.transform.localScale;
                }

                // StartSwing can still fail its range check, and then it only releases fixedJoint.
                StartSwing();
            } else {
                StopSwing();
            }
        }
    }

    private bool IsPositionInRange () {
        return GetDistance(otherGO.transform.position) < maxDistance;
    }

    /// <summary>
    /// Measured in the hook's local space.
    /// </summary>
    private float GetDistance (Vector3 position) {
        return transform.InverseTransformPoint(position).magnitude;
    }

    /// <summary>
    /// Needs no existing joint and the character within maxDistance. On failure, fixedJoint is
    /// released and the state stays MOVING.
    /// </summary>
    private void StartSwing () {
        if (grapple == null && IsPositionInRange()) {
            if (player != null) {
                player.SetGrappled(transform.position);
            }
            timeWhenGrappled = Time.time;
            state = GRAPPLESTATE.SWINGING;
            SoundManager.Play(SoundEventType.GrappleColision, 1, 1, false);
            if (!isReplayGrapple) {
                // Added to otherGO with no connected body, anchored at otherGO's origin and tied
                // to the hook's world position. The starting length is clamped, so 12 becomes 10
                // with maxDistance 10, and 0.5 becomes 1 with minDistance 1.
                grapple = otherGO.AddComponent<DistanceJoint2D>();
                grapple.autoConfigureConnectedAnchor = false;
                grapple.anchor = Vector2.zero;
                grapple.connectedAnchor = transform.position;
                grapplePos = transform.position;
                rBody.velocity = Vector2.zero;
                grapple.enableCollision = true;
                grapple.autoConfigureDistance = false;
                grapple.distance = Mathf.Clamp(GetDistance(otherGO.transform.position), minDistance, maxDistance);
                grapple.maxDistanceOnly = allowFreeFallOnRope;
            }
        } else {
            fixedJoint.enabled = false;
        }
    }

    /// <summary>
    /// Tears down a swing, then retracts; from any other state only Stop runs. With
    /// addForceTowardsGrapple set, the pull toward the hook replaces the jump logic. Otherwise a
    /// grapple held at least jumpBufferTime gives an upward impulse, and a shorter one on the
    /// player only records an event.
    /// </summary>
    private void StopSwing () {

        if (this.state == GRAPPLESTATE.SWINGING) {
            fixedJoint.enabled = false;
            if (grapple != null) {
                Destroy(grapple);
            }
            grapple = null;
            if (player != null) {
                player.ClearGrappled();
                if (addForceTowardsGrapple) {
                    StartCoroutine(AddRigidBodyImpulseTowardGrapple());
                    StartCoroutine(Stop());
                    // Returning skips the jump impulse and the second Stop call.
                    return;
                }
                if (Time.time - timeWhenGrappled >= jumpBufferTime) {
                    StartCoroutine(AddRigidBodyImpulse());
                } else if (player.isPlayer()) {
                    Player playerObj = (Player)player;
                    playerObj.eventRecorder.SaveEvent(playerObj.state, playerObj.facingRight, forceSync: true);
                }


            }
        }
        StartCoroutine(Stop());
    }

    IEnumerator AddRigidBodyImpulseTowardGrapple () {
        if (isReplayGrapple) {
            yield break;
        }
        print(playerVel);
        // Adds playerVel along the direction from the player to the hook, so 5 adds 5 units/s
        // toward it. A negative value pushes the player away.
        var V = (player.transform.InverseTransformPoint(transform.position)).normalized * playerVel;
        player.GetRigidBody2D().velocity += new Vector2(V.x, V.y);
        if (player.isPlayer()) {
            Player playerObj = (Player)player;
            playerObj.eventRecorder.SaveEvent(playerObj.state, playerObj.facingRight, forceSync: true);
        }
    }

    IEnumerator AddRigidBodyImpulse () {
        if (isReplayGrapple) {
            yield break;
        }

        // Object.Destroy is deferred to the end of the frame, so waiting one frame lets the
        // impulse act after the joint is gone.
        yield return null;
        player.GetRigidBody2D().AddForce(Vector2.up * afterHookJumpForce, ForceMode2D.Impulse);
        if (player.isPlayer()) {
            Player playerObj = (Player) player;
            playerObj.eventRecorder.SaveEvent(playerObj.state, playerObj.facingRight, forceSync: true);
        }
    }
}
