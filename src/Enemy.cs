/*
 * Drives a rolling enemy by turning its circular Rigidbody2D so its rim travels at maxSpeed. It
 * reverses whenever anything other than itself, the player or a grapple is in a probe box ahead.
 * The box is taken from the forwardChecker collider's bounds at Start and is mirrored by the
 * direction sign on each check. Rolling starts on a GameStart or ReplayStart level event, or at
 * once with startImmediately. Die plays a hop-and-scale death with particles, then destroys the
 * enemy and its effect.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

[SelectionBase]
public class Enemy : MonoBehaviour, ITeleportable
{
    public float maxSpeed = 5f;
    public float speedSmoothTime = 0.5f;
    /// <summary>
    /// Either -1 or 1; it also mirrors the probe box and the image.
    /// </summary>
    private float speedMod = -1f; // Used to determine left or right direction
    private Rigidbody2D rBody;
    private CircleCollider2D circleCollider;
    public GameObject image;
    public Collider2D forwardChecker;
    /// <summary>
    /// Holds up to 5 overlap results; further colliders in the box are not reported.
    /// </summary>
    private Collider2D[] collidersArray = new Collider2D[5];

    public float deathScale = 1.5f;
    public float deathScaleDuration = 0.2f;
    public float deathUpForce = 15f;
    public float deathGravityModifier = 1f;

    public bool startImmediately;

    public GameObject deathFX;
    public AudioClip deathSound;
    
    
    private float maxAngularSpeed;
    private float currentSpeed;
    private bool hasTimeStarted;
    private bool dead;

    private Rect forwardCheckRect;
    private float _smoothVel;

    private void Start()
    {
        rBody = GetComponent<Rigidbody2D>();
        circleCollider = GetComponent<CircleCollider2D>();

        if (startImmediately) hasTimeStarted = true;

        SetupForwardCheckRect();

        StartCoroutine(WarmUpParticles());
    }

    IEnumerator WarmUpParticles()
    {
        //warm up death particles - it lags for some reason when played for the first time in a session
        deathFX.SetActive(true);
        // The effect stays active for one frame only.
        yield return null;
        deathFX.SetActive(false);
    }

    private void SetupForwardCheckRect()
    {
        // Bounds are stored relative to the enemy's position so the box can follow it. The checker
        // is then disabled so its own collider no longer appears in the overlap test.
        forwardCheckRect.yMax = forwardChecker.bounds.center.y + forwardChecker.bounds.extents.y - transform.position.y;
        forwardCheckRect.yMin = forwardChecker.bounds.center.y - forwardChecker.bounds.extents.y - transform.position.y;
        forwardCheckRect.xMax = forwardChecker.bounds.center.x + forwardChecker.bounds.extents.x - transform.position.x;
        forwardCheckRect.xMin = forwardChecker.bounds.center.x - forwardChecker.bounds.extents.x - transform.position.x;

        forwardChecker.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        if (!Application.isPlaying) return;
        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    private void OnDisable()
    {
        if (!Application.isPlaying) return;
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    private void LevelEventRecieved(object sender, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.GameStart || e.type == LevelEvent.Type.ReplayStart)
        {
            hasTimeStarted = true;
        }
    }

    private Vector3 pointA, pointB;

    private void FixedUpdate()
    {
        if (!hasTimeStarted)
        {
            // Holds the wheel still before the level starts.
            rBody.angularVelocity = 0;
            return;
        }

        if (dead) return;

        if (HitForward())
        {
            ChangeDirection();
        }

        // Degrees per second that make the rim travel maxSpeed units per second; maxSpeed 5 and
        // radius 0.5 give 5 * 360 / π ≈ 573.
        maxAngularSpeed = maxSpeed * 360 / (2 * circleCollider.radius * Mathf.PI);
        // Eases up to that rate, starting again from 0 after each reversal.
        currentSpeed = Mathf.SmoothDamp(currentSpeed, maxAngularSpeed, ref _smoothVel, speedSmoothTime);
        rBody.angularVelocity = currentSpeed * speedMod;
    }

    bool HitForward()
    {
        // X offsets are multiplied by speedMod so the box is mirrored to the side the enemy is
        // heading; y is unchanged.
        pointA = new Vector3(forwardCheckRect.xMax * speedMod + transform.position.x, forwardCheckRect.yMax + transform.position.y);
        pointB = new Vector3(forwardCheckRect.xMin * speedMod + transform.position.x, forwardCheckRect.yMin + transform.position.y);

        int noOfCol = Physics2D.OverlapAreaNonAlloc(pointA, pointB, collidersArray);
        if (noOfCol == 0) return false;

        for (int x = 0; x < noOfCol; x++)
        {
            // The enemy's own collider, anything whose root is tagged as the player, and grapple
            // objects never cause a reversal.
            if (collidersArray[x] == circleCollider) continue;
            if (collidersArray[x].transform.root.tag == TAGS.PLAYER) continue;
            if (collidersArray[x].GetComponent<Grapple>() != null) continue;
            return true;
        }
        return false;
    }

    public void Die()
    {
        if (dead) return;
        dead = true;
        // Untagging and disabling the collider happen immediately, so the dying enemy no longer
        // counts as one or collides.
        gameObject.tag = TAGS.UNTAGGED;
        circleCollider.enabled = false;

        StartCoroutine(_Die());
    }

    private IEnumerator _Die()
    {
        deathFX.SetActive(true);
        // Detached so the effect keeps playing while the enemy scales up, hops and falls.
        deathFX.transform.SetParent(null);

        transform.DOScale(deathScale, deathScaleDuration);

        rBody.velocity = Vector2.zero;
        rBody.AddForce(Vector2.up * deathUpForce, ForceMode2D.Impulse);

        rBody.gravityScale *= deathGravityModifier;

        var deathParticles = deathFX.GetComponent<ParticleSystem>();

        // Both objects are destroyed only after the particle system stops playing.
        yield return new WaitWhile(() => deathParticles.isPlaying);

        print("Gotov death");

        Destroy(deathFX);

        Destroy(gameObject);
    }

    private void ChangeDirection()
    {
        currentSpeed = 0f;
        speedMod *= -1f;

        if (image)
        {
            // The image faces positive x when speedMod is -1 and negative x when it is 1.
            image.transform.localScale = new Vector3(Mathf.Abs(image.transform.localScale.x) * Mathf.Sign(-speedMod), image.transform.localScale.y, image.transform.localScale.z);
        }
    }

    public void TeleportTo(Vector2 newPosition)
    {
        // A dead enemy ignores teleporting.
        if (dead) return;
        rBody.position = newPosition;
        rBody.velocity = Vector2.zero;
    }
}
