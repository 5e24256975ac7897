/*
 * Drives the player character: it reads mouse and touch input each frame, turns a press and
 * release into a ballistic jump aimed at the pointer, and handles wall sliding, grapple, shooting,
 * jetpack, death, checkpoints and winning from the physics callbacks. Every state assignment goes
 * through the state setter, which picks animations and effects and sets the idle timing, and which
 * accepts no change once the state is DEAD. A press goes through InputBuffer into the _StartSwipe
 * coroutine. That coroutine clamps the aim to an ellipse and shows the circus aim after a hold. On
 * a quick release it calls DoJump, which gets its impulse from GiveForceVector2Tap. The collision
 * callbacks fill standingOnList, FixedUpdate prunes it, and it decides wall-slide exits, landings
 * and pogo chaining; PlayerEvents sent through SendPlayerEvent are dropped until GameStart sets
 * gameStartTime, unless forced.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using System.Linq.Expressions;
using Com.LuisPedroFonseca.ProCamera2D;

public partial class Player : Character, ITeleportable
{
    /// <summary>
    /// When true, a death with no usable checkpoint only zeroes the velocity and returns from Die,
    /// so the player never enters DEAD on that path.
    /// </summary>
    public bool DEBUG = true;
    /// <summary>
    /// UI image for the circus aim: shown at zero size when a wind-up starts, grown by CircusAnim,
    /// and hidden again when _StartSwipe ends.
    /// </summary>
    public Image circusMaximus;
    /// <summary>
    /// Prefab cloned by CreateToucher as the tap marker; the clone's child sprite is tweened to
    /// scale 0 over one second.
    /// </summary>
    public GameObject toucherMaster;
    /// <summary>
    /// Scoring component fetched in Start; Win stops its counting.
    /// </summary>
    private PlayerScoring cool;

    #region Serialized Fields

    /// <summary>
    /// Static, so every Player shares it; Start resets it to false. While true, the pre-game input
    /// branch is skipped and GiveForceVector2Tap draws no trajectory line.
    /// </summary>
    public static bool pausePressed = false;
    /// <summary>
    /// Only the y value is used: DoJump nudges the body 0.05 units along the aim before the
    /// impulse.
    /// </summary>
    public static readonly Vector2 playerHop = new Vector2(0f, 0.05f);

    /// <summary>
    /// Draws the trajectory for ordinary jumps; circusLineDrawer draws while the circus aim is up
    /// and is faded out on ControlsDisabled.
    /// </summary>
    public LineDrawer lineDrawer;
    public LineDrawer circusLineDrawer;

    [Space]
    public GameObject DeathFX;
    public GameObject WinFX;

    /// <summary>
    /// Wall-slide effect: every state change first disables it, the wall-sliding states turn it
    /// back on, and UpdateMegaSlideScale stretches it with vertical speed.
    /// </summary>
    public GameObject MegasliderFX;
    /// <summary>
    /// Shown while _StartSwipe holds a wind-up; disabled on every state change and when the swipe
    /// loop exits.
    /// </summary>
    public GameObject WindupFX;

    [Space]
    // Effects
    public ParticleSystem landEffectStrafe;

    /// <summary>
    /// Optional effect prefabs spawned at wall, floor and roof contacts; a null entry just skips
    /// that effect.
    /// </summary>
    public GameObject wallCollisionObject;
    public GameObject floorCollisionObject;
    public GameObject roofCollisionObject;
    /// <summary>
    /// Spawned by PlayStrafeJumpEffect when a chained jump leaves a wind-up.
    /// </summary>
    public GameObject strafeJumpObject;
    #endregion

    #region Private Fields
    /// <summary>
    /// Start reads only this object's CircleCollider2D offset and radius and then deactivates it;
    /// FixedUpdate runs the same circle as an overlap query instead.
    /// </summary>
    public GameObject landDownTrigger;
    /// <summary>
    /// Vector from the player's position to the trigger circle's centre, so the query circle moves
    /// with the player.
    /// </summary>
    private Vector3 LandDownTriggerPositionOffset;
    private float landDownTriggerRadius;

    // Input
    private InputBuffer inputBuffer;
    /// <summary>
    /// Seconds passed to the InputBuffer constructor in Start.
    /// </summary>
    private float inputBufferTimeLimit = 0.45f;

    /// <summary>
    /// Chain score for pogo jumps. It grows with the horizontal distance between grounded presses
    /// and widens maxForceX and maxForceY in _StartSwipe; any value above zero makes the next
    /// launch a strafe jump.
    /// </summary>
    private float consecutiveJumps = 0;
    /// <summary>
    /// Growth of the aim ellipse per unit of consecutiveJumps. With the defaults, a chain of 2
    /// gives maxForceX 12 and maxForceY 10.1.
    /// </summary>
    public float consecutiveJumpFactorX = 1f;
    public float consecutiveJumpFactorY = 0.05f;

    /// <summary>
    /// Semi-axes of the aim ellipse. _StartSwipe recomputes both from baseMaxForce every frame, and
    /// GiveForceVector2Tap also caps the apex height at maxForceX.
    /// </summary>
    private float maxForceX = 10f;
    private float maxForceY = 10f;
    /// <summary>
    /// Base size of the ellipse; CircusAnim also sizes the circus image to twice this value on each
    /// side.
    /// </summary>
    private float baseMaxForce = 10f;
    private float minForce = 2f;
    /// <summary>
    /// Upper clamp for consecutiveJumps.
    /// </summary>
    public float maxConsecutiveJumps = 40;

    // Idle
    private float startIdleTime = 0f;
    /// <summary>
    /// Position at the last grounded press, pre-game release or checkpoint respawn; the next pogo
    /// press measures its horizontal travel from here.
    /// </summary>
    private Vector3 lastIdlePosition;
    /// <summary>
    /// Window in seconds after landing in which a press counts as a chained jump; FixedUpdate also
    /// waits this long before it spawns the floor impact effect.
    /// </summary>
    public float pogoBufferTime = 0.1f;

    /// <summary>
    /// Records state, control and sound events; FixedUpdate updates it every physics step.
    /// </summary>
    public ActionRecorder eventRecorder;

    /// <summary>
    /// Base y scale of MegasliderFX, read in Start before any stretching.
    /// </summary>
    private float megaSliderYScale = 1f;

    // Collision
    private bool shouldDoFloorCollision = false;
    /// <summary>
    /// Runs from the body centre to the floor contact point. OnCollisionEnter2D sets it together
    /// with shouldDoFloorCollision, and FixedUpdate uses it to place the floor effect.
    /// </summary>
    private Vector2 floorCollisionVector;

    /// <summary>
    /// A contact counts as a wall only if its normal has |x| above 0.99 and |y| below 0.01, which
    /// is within about 0.6 degrees of horizontal.
    /// </summary>
    public Vector2 minWallJumpingNormal = new Vector2(0.99f, 0.01f);
    /// <summary>
    /// For this many seconds after a wall jump (lastWallJumpTime), wall contacts do not restart
    /// wall sliding.
    /// </summary>
    private float wallJumpTimeBuffer = 0.1f;
    /// <summary>
    /// Minimum time spent in WALL_SLIDING before OnCollisionStay2D may switch to IDLE on a non-wall
    /// contact.
    /// </summary>
    private float wallSlidingTimeBuffer = 0.04f;
    private float setWallSlidingTime;
    private float speedDecreasement;
    /// <summary>
    /// Loop index used while FixedUpdate prunes standingOnList.
    /// </summary>
    private int solc;

    // Modifiers
    public float currentSpeedMultiplier = 0.2f;

    // Misc
    private float gameStartTime = Mathf.NegativeInfinity;
    /// <summary>
    /// Result buffer for the non-allocating ground overlap in FixedUpdate. At most 10 hits are
    /// stored, and only whether any were found is used.
    /// </summary>
    private Collider2D[] landEffectColliders = new Collider2D[10];
    /// <summary>
    /// Radius around the pointer in which tutorial tap targets are searched.
    /// </summary>
    public float forDummiesRadius = 1f;

    private Checkpoint checkpoint;
    /// <summary>
    /// Counted in Die on checkpoint respawns outside replays.
    /// </summary>
    private int respawnCount;
    public PlayerForDummies playerForDummies;
    private List<RecordPositionEvent> posEvents;

    // Bools
    private bool gameReadyToStart = false;

    /// <summary>
    /// Jetpack mode: holding the button longer than jetpackTimeBuffer while airborne pulls the body
    /// toward the pointer every frame.
    /// </summary>
    public bool jetpackOn = false;
    public float jetpackForceMultiplier = 20f;
    public float jetpackTimeBuffer = 0.25f;
    /// <summary>
    /// Time the jetpack hold began; set back to -1 on release.
    /// </summary>
    private float timeStartedHolding = -1;

    /// <summary>
    /// Prefab attached as a child while the jetpack pulls. dragVisualTrail holds the live instance,
    /// which is destroyed on release.
    /// </summary>
    public GameObject dragVisual;
    private GameObject dragVisualTrail;
    private int oldLayer;

    /// <summary>
    /// Seconds a press must be held before the circus aim appears; a wind-up from wall sliding uses
    /// 100 instead.
    /// </summary>
    public float circusDelay = 1f;
    public bool circusAnimStarted = false;
    private bool circusAnimStopped = false;
    private bool swipeStarted;
    /// <summary>
    /// While true, CircusAnim skips the grow and punch tweens and only sets its flags.
    /// </summary>
    private bool circusDISABLED = true;
    /// <summary>
    /// Mirrors the circus aim: facing and the force vector use the negated deltaForCircus.
    /// </summary>
    private bool invertCircus;

    /// <summary>
    /// Aim vector after the ellipse clamp, with z set to 0. The swipe loop, the circus branch of
    /// DoJump and the right-click jump in ParseInput all read it.
    /// </summary>
    private Vector3 deltaForCircus;
    /// <summary>
    /// Picks the per-axis scaling instead of the line-ellipse intersection when _StartSwipe clamps
    /// the aim.
    /// </summary>
    public bool ENABLE_OLD_DELTA_CALCULATION;

    public float circusZoom;

    private float jumpStartTime;

    // Die
    public float lastDeathMinTime = 0.1f;


    #endregion

    private SplatterUp splatter;
    /// <summary>
    /// Time of the last death effects; Die replays the effects only when at least lastDeathMinTime
    /// has passed since then.
    /// </summary>
    private float lastDeathTime;
    #region Properties
    /// <summary>
    /// Only the block guarded by the change check depends on an actual change. The idle timing, the
    /// shooting stop and the animation branches run on every assignment, including reassigning the
    /// current value.
    /// </summary>
    public override PLAYERSTATE state
    {
        get { return _state; }
        set
        {
            // DEAD is terminal: once it is set, every later assignment, DEAD included, is ignored
            // and none of the side effects below run.
            if (_state == PLAYERSTATE.DEAD)
            {
                return;
            }
            var oldState = _state;
            _state = value;

            // Work done only on a change: the new state is announced, and the wall-slide and
            // wind-up effects and the trail are reset; the branches below turn back on whatever
            // the new state needs.
            if (_state != oldState)
            {
                SendPlayerEvent(PlayerEvent.Type.PlayerAction);
                MegasliderFX.SetActive(false);
                WindupFX.SetActive(false);

                if (trail != null)
                {
                    trailEmmision.enabled = true;
                }
            }
            // Idle clock for the pogo window: each IDLE assignment restarts it, entering
            // WALL_SLIDING from another state starts it, staying in WALL_SLIDING keeps it, and any
            // other state sets it to 0.
            if (_state == PLAYERSTATE.IDLE ||
                (_state == PLAYERSTATE.WALL_SLIDING && oldState != PLAYERSTATE.WALL_SLIDING))
            {
                startIdleTime = Time.time;
            }
            else if (_state != PLAYERSTATE.WALL_SLIDING ||
                (_state == PLAYERSTATE.WALL_SLIDING && oldState != PLAYERSTATE.WALL_SLIDING))
            {
                startIdleTime = 0;
            }
            // Leaving SHOOTING for any other state ends the weapon's shooting phase.
            if (oldState == PLAYERSTATE.SHOOTING && _state != PLAYERSTATE.SHOOTING)
            {
                playerWeapon.StopShootingPhase();
            }
            if (_state == PLAYERSTATE.IDLE)
            {
                // Land is started only when it isn't already the current clip on layer 0, so
                // LandDown and repeated IDLE assignments don't restart it.
                if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != Animator.StringToHash("Land"))
                {
                    animator.Play("Land");
                }
            }
            else if (_state == PLAYERSTATE.FLY || _state == PLAYERSTATE.WALL_JUMPING)
            {
                // Leaving a wind-up means a real launch: a nonzero chain plays the strafe jump
                // animation and effect, otherwise the plain jump plays, both from time 0. Becoming
                // airborne any other way plays Fly.
                if (oldState == PLAYERSTATE.WIND_UP || oldState == PLAYERSTATE.WALL_SLIDING_WIND_UP)
                {
                    if (isThisStrafeJump())
                    {
                        animator.Play("StrafeJump", -1, 0f);
                        PlayStrafeJumpEffect();
                    } else
                    {
                        animator.Play("Jump", -1, 0f);
                    }
                }
                else
                {
                    animator.Play("Fly");
                }
            }
            else if (_state == PLAYERSTATE.WIND_UP)
            {
                animator.Play("WindUp");
            }
            else if (_state == PLAYERSTATE.GRAPPLED)
            {
                animator.Play("Grappled");
            }
            else if (_state == PLAYERSTATE.WALL_SLIDING || _state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
            {
                // MegasliderFX was just disabled if the state changed, so the wall-sliding states
                // turn it back on and hide the trail.
                animator.Play("WallJumping");
                MegasliderFX.SetActive(true);
                UpdateMegaSlideScale();
                if (trail != null)
                {
                    trailEmmision.enabled = false;
                }
            }
            else if (_state == PLAYERSTATE.DEAD)
            {
                animator.Play("Dead");
            }
        }
    }

    /// <summary>
    /// Called from FixedUpdate when ground is near the feet; it starts Land early, but only while
    /// falling in FLY or WALL_JUMPING.
    /// </summary>
    public void LandDown()
    {
        if (rBody.velocity.y < 0)
        {
            if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.WALL_JUMPING)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != Animator.StringToHash("Land"))
                {
                    animator.Play("Land");
                }
           }
        }
    }

    #endregion
    #region Methods

    protected override void Awake()
    {
        base.Awake();
        // The player is moved to the scene's start marker in Awake, before any Start runs. Without
        // a marker it stays where it was placed and an error is logged.
        if (SingletonBase<LoadManager>.Instance.currentSceneData.GetStartPosition())
        {
            transform.position = SingletonBase<LoadManager>.Instance.currentSceneData.GetStartPosition().transform.position;
        }
        else
        {
            Debug.LogError("Could not find StartPosition gameobject");
        }
    }

    /// <summary>
    /// True when any collider in standingOnList has a moving-platform tag; an empty list gives
    /// false.
    /// </summary>
    private bool IsStandingOnMovingPlatform()
    {
        if (standingOnList.Count > 0)
        {
            foreach (ColliderTracker tracker in standingOnList)
            {
                if (IsMovingPlatformTag(tracker.collider.tag))
                {
                    return true;
                }
            }
            return false;
        }
        return false;
    }

    // Initialization
    void Start()
    {

        posEvents = new List<RecordPositionEvent>();
        cool = GetComponent<PlayerScoring>();

        // The InputBuffer must exist before the CreateToucher call below, which reads and sets its
        // didDrawToucher flag.
        inputBuffer = new InputBuffer(inputBufferTimeLimit);
        // The player starts airborne. The event the setter may send here is dropped, because the
        // game hasn't started.
        state = PLAYERSTATE.FLY;

        WinFX.SetActive(false);
        DeathFX.SetActive(false);

        // Captured before UpdateMegaSlideScale first rewrites the scale.
        megaSliderYScale = MegasliderFX.transform.localScale.y;
        InitOtherStuff();

        if (LevelLifecycleManager.IsReplay())
        {
            gameObject.layer = LayerMask.NameToLayer("Opponent");
        }

        circusMaximus.gameObject.SetActive(false);

        selected.SetActive(false);

        // The name plate shows only in replays where a user is available; otherwise it is hidden.
        if (SingletonBase<ZenririoNetworkManager>.Instance.IsUserAvailable() && SingletonBase<AppStateManager>.Instance.GetUser() != null &&
            LevelLifecycleManager.IsReplay())
        {
            SetName(SingletonBase<AppStateManager>.Instance.GetUser().name);
        }
        else
        {
            namePlate.SetActive(false);
        }

        if (facingRight)
        {
            FaceRight(true);
        }
        else
        {
            FaceLeft(true);
        }

        if (SingletonBase<AppStateManager>.Instance.GetSkinList() != null && SingletonBase<AppStateManager>.Instance.GetSkinList().selectedSkin != null)
        {
            SetSkin(SingletonBase<AppStateManager>.Instance.GetSkinList().selectedSkin.skin.name);
        }

        eventRecorder.SetRigidBody(rBody, this);
        eventReplayer.SetRigidBody(rBody, this);
        trailHolder.SetActive(false);

        // Spawns a marker at a far-off position and sets didDrawToucher, so later unforced
        // CreateToucher calls return early while that flag stays set.
        CreateToucher(new Vector3(9999, 9999, 9999), Color.white);

        // Tutorial levels get the helper that takes over input parsing in Update.
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelData.isForDummies)
        {
            playerForDummies = new PlayerForDummies(this);
            playerForDummies.Start();
        }

        if (grapple != null)
        {
            grapple.SetInitialParent();
        }

        pausePressed = false;
		// Offset from the player to the trigger circle's world centre, collider offset included.
		// The trigger itself is then disabled, and only its shape is reused.
		LandDownTriggerPositionOffset = landDownTrigger.transform.position  + (Vector3) landDownTrigger.GetComponent<CircleCollider2D>().offset - transform.position;
		landDownTriggerRadius = landDownTrigger.GetComponent<CircleCollider2D>().radius;
        landDownTrigger.SetActive(false);
    }

    /// <summary>
    /// Builds a PlayerEvent from the body's current position, velocity and state. Before GameStart
    /// nothing is sent unless forceSend is set. An overrideTime of 0 means no override, so the time
    /// becomes seconds since GameStart: with a start at 12.0 and a send at 15.5 it is 3.5.
    /// </summary>
    public void SendPlayerEvent(PlayerEvent.Type inType, float overrideTime = 0, bool forceSend = false)
    {
        if (!DidGameStartPlaying() && !forceSend)
        {
            return;
        }

        var newEvent = overrideTime != 0 ? new PlayerEvent(inType, overrideTime) : new PlayerEvent(inType, Time.time - gameStartTime);
        newEvent.position = rBody.position;
        newEvent.velocity = rBody.velocity;
        newEvent.newState = state;

        SingletonBase<EventManager>.Instance.SendPlayerEvent(newEvent);
    }

    /// <summary>
    /// Same as above, but with a caller-supplied position and velocity and no forceSend. The
    /// grapple start passes the target point in the velocity slot.
    /// </summary>
    public void SendPlayerEvent(PlayerEvent.Type inType, Vector3 inPosition, Vector3 inVelocity, float overrideTime = 0)
    {
        if (!DidGameStartPlaying())
        {
            return;
        }

        var newEvent = overrideTime != 0 ? new PlayerEvent(inType, overrideTime) : new PlayerEvent(inType, Time.time - gameStartTime);
        newEvent.position = inPosition;
        newEvent.velocity = inVelocity;
        newEvent.newState = state;

        SingletonBase<EventManager>.Instance.SendPlayerEvent(newEvent);
    }

    private void OnEnable()
    {
        // Outside play mode nothing is registered or removed, so subscribe and unsubscribe stay
        // paired.
        if (!Application.isPlaying) return;                          // <------ [IMPORTANT]

        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    private void OnDisable()
    {
        if (!Application.isPlaying) return;                          // <------ [IMPORTANT]

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    /// <summary>
    /// GameStart starts the clock and ends the pre-game phase, which moves ParseInput onto its
    /// normal path; LevelReadyToStart opens that phase only outside replays. Every event is also
    /// forwarded to the tutorial helper.
    /// </summary>
    private void LevelEventRecieved(System.Object sender, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.GameStart)
        {
            trailHolder.SetActive(true);
            gameStartTime = Time.time;
            gameReadyToStart = false;
        }
        else if (e.type == LevelEvent.Type.ReplayStart)
        {
            trailHolder.SetActive(true);
        }
        else if (e.type == LevelEvent.Type.LevelReadyToStart)
        {
            if (!LevelLifecycleManager.IsReplay())
            {
                gameReadyToStart = true;
            }
        }
        else if (e.type == LevelEvent.Type.ControlsDisabled)
        {
            // The buffer is stopped only while the game has not started yet, so a pending pre-game
            // press is dropped.
            if (gameReadyToStart)
            {
                inputBuffer.StopBuffer();
            }

            circusLineDrawer.DoFadeout();
        }

        if (playerForDummies != null)
        {
            playerForDummies.LevelEventRecieved(sender, e);
        }
    }


    /// <summary>
    /// Is this strafe jump?
    /// 
    /// Takes consecutive strafe jumps into consideration
    /// </summary>
    /// <returns></returns>
    private bool isThisStrafeJump()
	{
        // Any positive chain, even a fraction, counts as a strafe jump.
        if (consecutiveJumps > 0)
		{
            return true;
		}

		return false;
	}

    protected void PlayStrafeJumpEffect()
    {
        GameObject effect = Instantiate(strafeJumpObject, transform.position, strafeJumpObject.transform.rotation);
        effect.transform.localScale = strafeJumpObject.transform.localScale;
    }

    /// <summary>
    /// Stretches the slide effect with vertical speed: the y scale is -vy/8 times the base, clamped
    /// to [-1, 1]. With base 1, falling at 4 gives 0.5, falling at 16 gives 1, and rising at 4
    /// gives -0.5, which flips the effect.
    /// </summary>
    private void UpdateMegaSlideScale()
    {
        if (rBody != null)
        {
            var scale = MegasliderFX.transform.localScale;

            scale.y = Mathf.Clamp(-rBody.velocity.y / 8 * megaSliderYScale, -1, 1);
            MegasliderFX.transform.localScale = scale;
        }
    }

    void Update()
    {
        // Peak speed is tracked only while airborne or shooting.
        if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.WALL_JUMPING || state == PLAYERSTATE.SHOOTING)
        {
            if (rBody.velocity.magnitude > lastMaxSpeed)
            {
                lastMaxSpeed = rBody.velocity.magnitude;
            }
        }

        // Tutorial levels use the helper's input parsing instead of ParseInput.
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null && SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies)
        {
            playerForDummies.ParseInputForDummies();
        }
        else
        {
            ParseInput();
        }


        float wallSlidingMinVelocity = 0.1f;
        // While wall sliding, the effect and the sliding sound run only when vertical speed
        // exceeds 0.1 in either direction; otherwise both stop.
        if (_state == PLAYERSTATE.WALL_SLIDING || _state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
        {
            if (rBody.velocity.y > wallSlidingMinVelocity)
            {
                MegasliderFX.SetActive(true);
                UpdateMegaSlideScale();
                SoundManager.Play(SoundEventType.WallSlide, gameObject);
            }
            else if (rBody.velocity.y < -wallSlidingMinVelocity)
            {
                MegasliderFX.SetActive(true);
                UpdateMegaSlideScale();
                SoundManager.Play(SoundEventType.WallSlide, gameObject);
            }
            else
            {
                MegasliderFX.SetActive(false);
                SoundManager.Stop(SoundEventType.WallSlide, gameObject);
            }
        }
        else
        {
            SoundManager.Stop(SoundEventType.WallSlide, gameObject);
        }
    }

    /// <summary>
    /// A circus is allowed when idle, or when winding up while exactly at rest or standing on a
    /// moving platform.
    /// </summary>
    private bool CanIDoCircus()
    {
        if (state == PLAYERSTATE.IDLE || (state == PLAYERSTATE.WIND_UP && (rBody.velocity == Vector2.zero || IsStandingOnMovingPlatform())))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spawns at most one tap marker per buffer cycle: it returns if the buffer already drew one,
    /// unless forced. A null tint leaves the prefab's colour.
    /// </summary>
    private void CreateToucher(Vector3 worldPosition, Color? tintColor, bool force = false)
    {
        if (inputBuffer.didDrawToucher && !force)
        {
            return;
        }
        inputBuffer.didDrawToucher = true;
        GameObject toucher = Instantiate(toucherMaster, worldPosition, Quaternion.identity);
        toucher.GetComponentInChildren<SpriteRenderer>().transform.DOScale(0, 1);
        if (tintColor.HasValue)
        {
            toucher.GetComponentInChildren<SpriteRenderer>().color = tintColor.Value;
        }
    }

    /// <summary>
    /// Runs once per frame from Update. Space restarts the level at any time. In the pre-game phase
    /// a press only winds up and a release asks the level to start. Otherwise taps grapple, jump,
    /// shoot or drive the jetpack, and function keys set states directly.
    /// </summary>
    private void ParseInput()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SingletonBase<LoadManager>.Instance.RestartCurrentLevel(SingletonBase<LoadManager>.Instance.currentSceneData.playMode, true, true, SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode);
        }

        // Pre-game phase: a press, or a hold the buffer hasn't registered yet, starts the wind-up,
        // and the release starts recording and sends StartTheGameRequest. If the level is paused
        // or stopped this branch is skipped and the normal path runs instead.
        if (gameReadyToStart &&
            SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.Paused &&
            SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.Stopped &&
            !pausePressed)
        {
            if (Input.GetMouseButtonDown(0))
            {
                inputBuffer.StartBuffer();
                StartSwipe();
            }

            if (Input.GetMouseButton(0) && !inputBuffer.isPressed)
            {
                inputBuffer.StartBuffer();
                StartSwipe();
            }

            if (Input.GetMouseButtonUp(0))
            {
                eventRecorder.StartRecording();
                inputBuffer.StartBuffer(false);
                inputBuffer.ReleaseInput();

                CreateToucher(inputBuffer.worldPosition, Color.white);
                LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StartTheGameRequest, null));

                lastIdlePosition = transform.position;
            }

            // Keeps the normal path below from also handling this frame's input.
            return;
        }

        if (InputManager.playerInputDisabled)
        {
            inputBuffer.StopBuffer();
            return;
        }

        // Pointer position in world space with z flattened, so differences with the 2D body
        // position stay planar.
        Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mouseWorld.z = 0;
        Color? tapIndicatorColor = null;
        Debug.DrawLine(rBody.position, mouseWorld);

        if (Input.GetMouseButtonDown(0))
        {
            SendPlayerEvent(PlayerEvent.Type.PlayerTap);

            // A tap while airborne tries to grapple the pointer position; on success a marker is
            // forced even if one was already drawn.
            if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.WALL_JUMPING)
            {
                if (grapple.StartGrappling(mouseWorld))
                {
                    SendPlayerEvent(PlayerEvent.Type.PlayerGrappleStart, rBody.position, mouseWorld);

                    eventRecorder.SaveControlEvent(ACTIONCONTROLSTATE.GrappleStart, mouseWorld);

                    SendPlayerEvent(PlayerEvent.Type.PlayerAction);
                    CreateToucher(mouseWorld, Color.white, true);
                }
            }

            if (jetpackOn)
            {
                timeStartedHolding = Time.time;
            }

            // The buffer is told whether this press may turn into a circus.
            inputBuffer.StartBuffer(CanIDoCircus());
        }

        // After a hold longer than jetpackTimeBuffer while airborne, pulls toward the pointer. The
        // force is the offset with y scaled by 1.5, times jetpackForceMultiplier, plus the
        // opposite of world gravity. An offset of (2, 1) with multiplier 20 gives (40, 30) before
        // the gravity term.
        if (jetpackOn && Input.GetMouseButton(0) && Time.time - timeStartedHolding > jetpackTimeBuffer)
        {
            if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.WALL_JUMPING)
            {
                if (dragVisualTrail == null && dragVisual != null)
                {
                    GameObject newVisualTrail = Instantiate(dragVisual, rBody.position, dragVisual.transform.rotation, gameObject.transform);
                    newVisualTrail.transform.SetZ(100);
                    newVisualTrail.transform.localScale = dragVisual.transform.localScale;
                    dragVisualTrail = newVisualTrail;
                }
                animator.Play("Grappled");

                Vector3 dragVector = mouseWorld - (Vector3)rBody.position;
                dragVector.y *= 1.5f;

                dragVector *= jetpackForceMultiplier;
                dragVector += -(Vector3)Physics2D.gravity;

                rBody.AddForce(dragVector);
            }
        }


        // A release always ends the jetpack and the grapple, records the release and frees the
        // buffer.
        if (Input.GetMouseButtonUp(0))
        {
            if (jetpackOn)
            {
                timeStartedHolding = -1;
                if (dragVisualTrail != null)
                {
                    Destroy(dragVisualTrail);
                    dragVisualTrail = null;
                }
            }

            grapple.StopGrappling();
            SendPlayerEvent(PlayerEvent.Type.PlayerGrappleRelease);

            eventRecorder.SaveControlEvent(ACTIONCONTROLSTATE.GrappleRelease);
            inputBuffer.ReleaseInput();
        }

        // CheckBuffer runs before isPressed and PressedAndReleasedInTime are read below.
        inputBuffer.CheckBuffer();

        if (inputBuffer.isPressed)
        {
            // Pogo chaining: a press within pogoBufferTime of landing adds the horizontal travel
            // since lastIdlePosition divided by maxForceX, clamped to [0, maxConsecutiveJumps],
            // and cancels the pending floor effect. For example, 5 units with maxForceX 10 adds
            // 0.5. A later press resets the chain to 0.
            if (state == PLAYERSTATE.IDLE || state == PLAYERSTATE.WALL_SLIDING)
            {
                if (Time.time - startIdleTime < pogoBufferTime)
                {
                    consecutiveJumps += (Mathf.Abs(transform.position.x - lastIdlePosition.x) / maxForceX);
                    consecutiveJumps = Mathf.Clamp(consecutiveJumps, 0, maxConsecutiveJumps);
                    shouldDoFloorCollision = false;
                }
                else
                {
                    consecutiveJumps = 0;
                }

                lastIdlePosition = transform.position;
                // StartSwipe is ignored while a swipe coroutine is already running.
                StartSwipe();
            }
            else if (state == PLAYERSTATE.SHOOTING)
            {
                tapIndicatorColor = null;
            }
        }

        // A quick tap: outside a circus it queues a white marker. In SHOOTING with an active phase
        // it fires at the pointer, with a red marker if the shot happened and none otherwise.
        if (inputBuffer.PressedAndReleasedInTime())
        {
            if (!circusAnimStarted)
            {
                tapIndicatorColor = Color.white;
            }
            else
            {
                CreateToucher(mouseWorld, Color.white);
            }

            if (state == PLAYERSTATE.SHOOTING && playerWeapon.IsInShootingPhase())
            {
                bool wasable = playerWeapon.Shoot(mouseWorld);
                if (wasable)
                {
                    tapIndicatorColor = Color.red;
                }
                else
                {
                    tapIndicatorColor = null;
                }

                inputBuffer.StopBuffer();
            }
        }


        // Right click: when airborne it starts shooting. Otherwise, when neither a circus nor a
        // wind-up applies, a running shooting phase is stopped with 0.5 as its argument. With the
        // circus shown it launches along deltaForCircus; this runs in Update, before _StartSwipe
        // resumes in the same frame and treats the right click as a cancel.
        if (Input.GetMouseButtonDown(1))
        {
            if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.WALL_JUMPING)
            {
                playerWeapon.StartShootingPhase();
            }
            else if (!CanIDoCircus() && state != PLAYERSTATE.WIND_UP && state != PLAYERSTATE.WALL_SLIDING_WIND_UP)
            {
                if (playerWeapon.IsInShootingPhase())
                {
                    playerWeapon.StopShootingPhase(0.5f);
                }
            }

            if (circusAnimStarted)
            {
                DoJump((Vector2)deltaForCircus);
            }

            inputBuffer.StopBuffer();
            tapIndicatorColor = null;
        }

        // At most one marker per frame, at the buffer's position, subject to CreateToucher's
        // once-per-cycle rule.
        if (tapIndicatorColor != null)
        {
            CreateToucher(inputBuffer.worldPosition, tapIndicatorColor);
        }

        // Function keys: F11 toggles speedDecreasement between 0 and 0.01, Q hides the circus
        // image and leaves wall sliding, F12 pauses the editor, F5 stops the jump, and F6 to F8
        // force FLY, IDLE or WALL_SLIDING and refresh the trail.
        if (Input.GetKeyDown(KeyCode.F11))
        {
            speedDecreasement = speedDecreasement > 0 ? 0 : 0.01f;
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            DisableCircus(1);
            StopWallSliding(5);
        }

        if (Input.GetKeyDown(KeyCode.F12))
        {
            Debug.Break();
        }

        if (Input.GetKeyDown(KeyCode.F5))
        {
            StopJump();
        }

        if (Input.GetKeyDown(KeyCode.F6))
        {
            state = PLAYERSTATE.FLY;
            SetTrail();
        }

        if (Input.GetKeyDown(KeyCode.F7))
        {
            state = PLAYERSTATE.IDLE;
            SetTrail();
        }

        if (Input.GetKeyDown(KeyCode.F8))
        {
            state = PLAYERSTATE.WALL_SLIDING;
            SetTrail();
        }
    }

    /// <summary>
    /// Drops any pending press and makes the player airborne.
    /// </summary>
    public override void ClearGrappled()
    {
        inputBuffer.StopBuffer();
        state = PLAYERSTATE.FLY;
    }
    #region Private Methods
    #region Initalization

    private void InitOtherStuff()
    {
        StartCoroutine(InitParticles());
    }
    #endregion

    // Input Handling
    private void StartSwipe()
    {
        // swipeStarted keeps a second _StartSwipe from starting; every exit of that coroutine
        // clears it.
        if (swipeStarted)
        {
            return;
        }

        swipeStarted = true;
        StartCoroutine(_StartSwipe());
    }

    /// <summary>
    /// Velocity kept when a jump starts. On a moving platform it is the velocity times the
    /// multiplier squared. In a wall-slide wind-up it is zero, and an aim toward the wall side has
    /// its x cleared through the ref parameter unless something is underfoot. Otherwise it is the
    /// velocity times the multiplier, or zero when its component along the aim points straight
    /// back. With velocity (5, 0) and multiplier 0.2, aiming left returns zero and aiming right
    /// keeps (1, 0).
    /// </summary>
    private Vector2 CalculateInheritedVelocity(ref Vector3 delta)
    {
        if (IsStandingOnMovingPlatform())
        {
            return rBody.velocity * currentSpeedMultiplier * currentSpeedMultiplier;
        }
        else if (state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
        {
            if (Mathf.Sign(delta.x) != Mathf.Sign(lastWallJumpNormal.x) && standingOnList.Count == 0)
            {
                delta.x = 0;
            }
            return Vector2.zero;
        }
        // gets the magnitude of the max distance (10/10) that can be drawn from a click
        float maxDrawnDistanceMagnitude = new Vector2(maxForceX, maxForceY).magnitude;
        // Vinit = relative velocity * speed multiplier magnitude (which essentially is speed)
        Vector2 Vinit = rBody.velocity * currentSpeedMultiplier;

        // checks if the relative velocity is opposite of the direction of the mouse click from the center (in which case the rabbit shouldn't move)
        // (Vinit dot normalized input vector) * normalized input vector  => normalized compoonent of Vinit parallel to normalizedd vector
        if ((Vector2.Dot(Vinit, delta.normalized) * delta.normalized).normalized == -delta.normalized) { return Vector2.zero; }

        return Vinit;
    }
    /// <summary>
    /// Per-frame loop from press to launch or cancel. Each frame it clamps the aim from the
    /// pointer, may raise the circus after the hold delay and turns to face the aim. It ends on a
    /// quick release (jump), a release or lost ground after the circus, a cancel, or the player
    /// becoming airborne or grappled.
    /// </summary>
    private IEnumerator _StartSwipe()
    {
        Vector3 mouseWorld = inputBuffer.worldPosition;
        mouseWorld.z = 0f;
        PLAYERSTATE stateBeforeLoop = state;

        // The buffer may already be released by the time the coroutine starts; then nothing is
        // shown and the state is left as it was.
        if (!inputBuffer.isPressed)
        {
            inputBuffer.StopBuffer();
            state = stateBeforeLoop;
            swipeStarted = false;
            yield break;
        }

        float circusDelayMod = circusDelay;

        // Render the initial starting point
        if (state == PLAYERSTATE.WALL_SLIDING)
        {
            // From a wall slide the circus is out of reach within any normal hold, and an aim
            // toward the wall side cancels the swipe unless something is underfoot.
            circusDelayMod = 100f;

            //cannot jump in bounce direction when wall sliding
            Vector3 touchOffset = mouseWorld - (Vector3)rBody.position;
            // The bounce direction is the wall normal turned to run along the wall, so a normal of
            // (1, 0) gives (0, 1). The cross product's z is then -touchOffset.x, and its sign
            // matches the normal's x when the touch lies toward the wall.
            float bounce_dirX = Mathf.Sign(lastWallJumpNormal.x) * -lastWallJumpNormal.y;
            float bounce_dirY = Mathf.Abs(lastWallJumpNormal.x);
            Vector2 bounceDirection = new Vector2(bounce_dirX, bounce_dirY);
            if (Mathf.Sign(Vector3.Cross(bounceDirection, touchOffset).z) == Mathf.Sign(lastWallJumpNormal.x) && standingOnList.Count == 0)
            {
                swipeStarted = false;
                yield break;
            }

            state = PLAYERSTATE.WALL_SLIDING_WIND_UP;
        }
        else
        {
            state = PLAYERSTATE.WIND_UP;
        }

        WindupFX.SetActive(true);
        circusMaximus.gameObject.SetActive(true);
        circusMaximus.rectTransform.sizeDelta = Vector2.zero;

        // The circus clock starts at the press, but never earlier than 0.05 s before the delay
        // runs out. With circusDelay 1 and a press at 10.0: if the loop starts at 10.02 the circus
        // shows after 11.0; if it starts at 12.0, timeStart is 11.05 and it shows after 12.05.
        float timeStart = Mathf.Max(inputBuffer.startTime,Time.time - circusDelayMod + 0.05f);

        circusAnimStarted = false;
        circusAnimStopped = false;

        Coroutine circusAnimCoRoutine = null;
        // Loop
        while (true)
        {
            // Stop before starting, if pos distance from start is less than threshold amount while still "clicking"
            // Short circuit refactor

            if (InputManager.playerInputDisabled && !gameReadyToStart || Input.touchCount >= 2 || Input.GetMouseButtonDown(1))
            {
                // Cancel conditions: input disabled outside the pre-game phase, two or more
                // touches, or a right click, grouped as (disabled and not ready) or touches or
                // click. A wind-up falls back to IDLE.
                inputBuffer.StopBuffer();
                if (state == PLAYERSTATE.WIND_UP || state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
                {
                    state = PLAYERSTATE.IDLE;
                }
                break;
            }

            // The player is already airborne or grappled, so the loop stops without changing
            // state.
            if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.WALL_JUMPING || state == PLAYERSTATE.GRAPPLED)
            {
                inputBuffer.StopBuffer();
                break;
            }

            Vector3 baseDelta = mouseWorld - (Vector3)rBody.position;
            Vector3 delta = baseDelta;
            // The aim ellipse grows with the chain, and points beyond it are pulled back onto it.
            maxForceX = baseMaxForce + consecutiveJumps * consecutiveJumpFactorX;
            maxForceY = baseMaxForce + consecutiveJumps * consecutiveJumpFactorY;
            Vector3 squaredDelta = new Vector3(Mathf.Pow(baseDelta.x, 2), Mathf.Pow(baseDelta.y, 2), 0);
            Vector3 squaredMaxForce = new Vector3(Mathf.Pow(maxForceX, 2), Mathf.Pow(maxForceY, 2), 0);
            // The aim is outside when (dx/maxForceX)² + (dy/maxForceY)² > 1.
            if (squaredDelta.x / squaredMaxForce.x + squaredDelta.y / squaredMaxForce.y > 1)
            {
                delta = baseDelta.normalized;

                if (ENABLE_OLD_DELTA_CALCULATION)
                {
                    // Per-axis scaling of the unit vector lands on the ellipse but tilts the
                    // direction when the two maxima differ.
                    delta.x *= maxForceX;
                    delta.y *= maxForceY;
                }
                else
                {
                    // Intersection of the aim line y = slope·x with the ellipse: x = sqrt(a²b² /
                    // (b² + slope²a²)) and y = |slope|·x, with the signs restored from the aim.
                    // With a = b = 10 and delta (30, 40): slope 4/3, x = sqrt(10000 / 277.8) = 6,
                    // y = 8.
                    float slope = delta.y / delta.x;
                    float a2 = Mathf.Pow(slope, 2);
                    float newX = Mathf.Sqrt(squaredMaxForce.x * squaredMaxForce.y / (squaredMaxForce.y + a2 * squaredMaxForce.x));
                    float newY = Mathf.Abs(slope) * newX;

                    delta.x = Mathf.Sign(delta.x) * newX;
                    delta.y = Mathf.Sign(delta.y) * newY;
                }
            }
            deltaForCircus = delta;
            deltaForCircus.z = 0;

            // Once the hold passes the delay, or the circus is already up, the chain resets and
            // the circus starts.
            if (circusAnimStarted || Time.time - timeStart > circusDelayMod)
            {
                consecutiveJumps = 0;
                inputBuffer.canDoCircus = true;
                circusAnimCoRoutine = StartCoroutine(CircusAnim());
            }

            // Only ground wind-ups turn the character; a wall wind-up keeps its facing. An aim
            // with x of 0 leaves facing unchanged.
            if (state == PLAYERSTATE.WIND_UP)
            {
                if (deltaForCircus.x * (invertCircus ? -1f : 1f) > 0)
                {
                    FaceRight(false);
                }
                else if (deltaForCircus.x * (invertCircus ? -1f : 1f) < 0)
                {
                    FaceLeft(false);
                }
            }

            // A quick release launches: the inherited velocity replaces the current one (and may
            // clear delta's x), then DoJump adds the impulse.
            if (inputBuffer.PressedAndReleasedInTime())
            {
                inputBuffer.StopBuffer();
                rBody.velocity = CalculateInheritedVelocity(ref delta);

                DoJump(delta);
                break;
            }

            // With the circus up, the trajectory preview is redrawn every frame. If nothing is
            // underfoot any more, the circus ends and the earlier state is restored.
            if (circusAnimStarted)
            {
                GiveForceVector2Tap(deltaForCircus * (invertCircus ? -1f : 1f), true);
                if (standingOnList.Count == 0)
                {
                    GiveForceVector2Tap(deltaForCircus * (invertCircus ? -1f : 1f), false);
                    inputBuffer.StopBuffer();
                    state = stateBeforeLoop;
                    break;
                }
            }

            // A release after the hold ends the swipe without a jump; launching from the circus
            // goes through the right-click path in ParseInput.
            if (!inputBuffer.isPressed)
            {
                if (circusAnimStarted)
                {
                    GiveForceVector2Tap(deltaForCircus * (invertCircus ? -1f : 1f), false);
                }
                inputBuffer.StopBuffer();
                state = stateBeforeLoop;
                Debug.Log("breakage3");
                break;
            }
            // Resumes next frame after Update, then follows the pointer and writes it back into
            // the buffer.
            yield return null;
            mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mouseWorld.z = 0;
            inputBuffer.worldPosition = mouseWorld;
        }

        // CircusAnim is stopped only if it hasn't reached its end.
        if (circusAnimStarted && !circusAnimStopped)
        {
            StopCoroutine(circusAnimCoRoutine);
        }

        circusAnimStarted = false;
        circusAnimStopped = false;

        circusMaximus.gameObject.SetActive(false);
        WindupFX.SetActive(false);
        SendPlayerEvent(PlayerEvent.Type.CircusStopped);
        swipeStarted = false;
    }

    /// <summary>
    /// Debug key helpers: the number only tags the log line.
    /// </summary>
    void DisableCircus(int debugTag)
    {
        Debug.Log("DisableCircus " + debugTag);
        circusMaximus.gameObject.SetActive(false);
    }

    void StopWallSliding(int debugTag)
    {
        Debug.Log("StopWallSliding " + debugTag);
        // Only plain WALL_SLIDING is left; a wall wind-up is not touched.
        if (state == PLAYERSTATE.WALL_SLIDING) state = PLAYERSTATE.FLY;
    }

    /// <summary>
    /// Marks the circus as started for the swipe loop, and in the pre-game phase also asks the
    /// level to start. When enabled, the image grows to twice baseMaxForce on each side in 0.3 s,
    /// and a small punch is added 0.05 s before the grow ends. circusAnimStopped marks that it
    /// finished.
    /// </summary>
    private IEnumerator CircusAnim()
    {
        circusAnimStarted = true;

        if (gameReadyToStart)
        {
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StartTheGameRequest, null));
        }

        if (!circusDISABLED)
        {
            float growduration = 0.3f;
            SendPlayerEvent(PlayerEvent.Type.CircusAnimStarted);
            circusMaximus.rectTransform.DOSizeDelta(new Vector2(baseMaxForce * 2f, baseMaxForce * 2f), growduration);
            yield return new WaitForSeconds(growduration - 0.05f);
            circusMaximus.rectTransform.DOPunchScale(new Vector2(0.01f, 0.01f), 0.3f, 10, 1);
            SendPlayerEvent(PlayerEvent.Type.CircusFullyShown);
        }
        circusAnimStopped = true;
    }

    // Jump Methods
    private void DoJump(Vector2 delta)
    {
        // Passing through WIND_UP before the final state makes the setter play the jump or strafe
        // jump animation; a wall wind-up is kept so that the wall branch below runs.
        if (state != PLAYERSTATE.WALL_SLIDING_WIND_UP)
        {
            state = PLAYERSTATE.WIND_UP;
        }

        // Recorded once in the wind-up state here and again after the final state below.
        eventRecorder.SaveEvent(state, facingRight, false);

        // Force move the rb to prevent colliding with block
        Vector2 extraDir = delta.normalized * playerHop.y;
        // The y part of the nudge always points up and is at least 0.01. Aiming straight down, (0,
        // -0.05) becomes (0, 0.05); aiming flat right gives (0.05, 0.01).
        extraDir.y = Mathf.Clamp(Mathf.Abs(extraDir.y), .01f, 1);
        rBody.position = rBody.position + extraDir;

        Vector2 vel = Vector2.zero;
        // From the circus the impulse is built from deltaForCircus (mirrored if inverted);
        // otherwise it comes from the given delta.
        if (circusAnimStarted)
        {
            rBody.AddForce(GiveForceVector2Tap(deltaForCircus * (invertCircus ? -1f : 1f), false), ForceMode2D.Impulse);
        }
        else
        {
            vel = GiveForceVector2Tap(delta);
            rBody.AddForce(vel, ForceMode2D.Impulse);
        }
        
        // From a wall wind-up with something underfoot, the player is airborne unless the aim
        // points toward the wall side (the same cross test as _StartSwipe), which keeps wall
        // sliding. With nothing underfoot it is a wall jump, and its time blocks new wall sliding
        // for wallJumpTimeBuffer.
        if (state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
        {
            UpdateWallSliding(0f, false, true);
            if (standingOnList.Count > 0)
            {
                state = PLAYERSTATE.FLY;
                float bounce_dirX = Mathf.Sign(lastWallJumpNormal.x) * -lastWallJumpNormal.y;
                float bounce_dirY = Mathf.Abs(lastWallJumpNormal.x);
                Vector2 bounceDirection = new Vector2(bounce_dirX, bounce_dirY);
                if (Mathf.Sign(Vector3.Cross(bounceDirection, delta).z) == Mathf.Sign(lastWallJumpNormal.x))
                {
                    state = PLAYERSTATE.WALL_SLIDING;
                }
            }
            else
            {
                state = PLAYERSTATE.WALL_JUMPING;
                lastWallJumpTime = Time.time;
            }
        }
        else
        {
            state = PLAYERSTATE.FLY;
        }

        eventRecorder.SaveEvent(state, facingRight);

        jumpStartTime = Time.time;
        PlayJumpSound();

         // Ground contacts are forgotten at launch; the collision callbacks add them back.
         standingOnList.Clear();
        UpdateMaterial(true);
    }

    // Give a 2D vector a force
    private Vector2 GiveForceVector2Tap(Vector2 delta, bool circusDraw = false)
    {
        // Launch vector for a parabola that peaks above the aim and reaches the aim point on the
        // way down. The apex height h is the aim's height plus 1.5 (or just 1.5 when aiming level
        // or down), capped at maxForceX; the 1.5 shrinks to the aim's length when that is shorter.
        float initForceY = 1.5f;
        float totalVelocityY = 0;
        float yVelo_timesG = 0;
        float tempQuarterofT = 0;

        Vector2 vel = new Vector2(0, 0);

        if (delta.magnitude <= initForceY)
        {
            initForceY = delta.magnitude;
        }
        if (delta.y <= 0)
        {
            totalVelocityY = initForceY;
        }
        else
        {
            totalVelocityY = delta.y + initForceY;
        }

        totalVelocityY = Mathf.Min(totalVelocityY, maxForceX);

        // Rise time is t = sqrt(2h/g) and vertical speed is g·t. yVelo_timesG is the earlier
        // moment the rising body passes the aim height, so the aim is reached at 2t minus that
        // time, and vx is the horizontal distance over that time. With gravity (0, -10) and delta
        // (3, 2): h = 3.5, t = 0.837, vy = 8.37, earlier time 0.289, flight 1.384, vx = 2.17.
        tempQuarterofT = Mathf.Sqrt(2 * totalVelocityY / -Physics2D.gravity.y);
        vel.y = -Physics2D.gravity.y * tempQuarterofT;
        yVelo_timesG = (-vel.y + Mathf.Sqrt(Mathf.Pow(vel.y, 2) + 2 * Physics2D.gravity.y * delta.y)) / Physics2D.gravity.y;
        vel.x = delta.x / (2 * tempQuarterofT - yVelo_timesG);

        // Without scene data or level settings the vector is returned without drawing.
        if (SingletonBase<LoadManager>.Instance.currentSceneData == null || SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings == null)
        {
            return vel;
        }

        // The preview is drawn for the circus aim, or for every jump when the level shows tutorial
        // lines, and never while paused. The circus preview starts from the inherited velocity,
        // computed on a copy of delta so the caller's vector stays untouched.
        if (circusDraw || SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.showTutorialLine)
        {
            if (!pausePressed)
            {
                Vector2 vinit = rBody.velocity;
                if (circusDraw)
                {
                    Vector3 vdelta = delta;
                    vinit = CalculateInheritedVelocity(ref vdelta);
                    circusLineDrawer.DrawLineTap(vinit, rBody, vel, tempQuarterofT, yVelo_timesG, myCircleCollider.radius, false);
                }
                else if (circusAnimStarted)
                {
                    circusLineDrawer.DrawLineTap(vinit, rBody, vel, tempQuarterofT, yVelo_timesG, myCircleCollider.radius);

                }
                else
                {
                    lineDrawer.DrawLineTap(vinit, rBody, vel, tempQuarterofT, yVelo_timesG, myCircleCollider.radius);
                }
            }
        }
        return vel;
    }

    /// <summary>
    /// Hides the base StopJump so that it also ends shooting unless the player is dead.
    /// </summary>
    private new void StopJump()
    {
        base.StopJump();

        if (state != PLAYERSTATE.DEAD)
        {
            playerWeapon.StopShootingPhase();
        }
    }
    #endregion
    #region Collision and Triggering
    /// <summary>
    /// Per physics step: an early Land from a ground overlap, pruning of standingOnList, the
    /// wall-slide exit when no wall is ahead, and the material, stop and speed checks, which are
    /// all skipped while replaying; then facing, the delayed floor effect, and the recorder and
    /// replayer updates.
    /// </summary>
    void FixedUpdate()
    {
        // For LandDown
		int numColliders = Physics2D.OverlapCircleNonAlloc(transform.position + LandDownTriggerPositionOffset, landDownTriggerRadius, landEffectColliders, whatIsGround);
		if (numColliders > 0)
		{
            LandDown();
		}

        if (standingOnList.Count > 0)
        {
            // Trackers that no longer touch are flagged first, then removed in one pass.
            for (solc = 0; solc < standingOnList.Count; solc++)
            {
                if (!myCircleCollider.IsTouching(standingOnList[solc].collider))
                {
                    standingOnList[solc].flagForDeletion = true;
                }
            }
        }
        standingOnList.RemoveAll(tracker => tracker.flagForDeletion);

        if (!eventReplayer.isReplaying)
        {

            // Wall sliding with nothing underfoot: a circle the player's size is swept from 1.2
            // radii left to 1.2 radii right. No hit, or hits without a wall-jumpable tag, drop the
            // player into FLY.
            if (state == PLAYERSTATE.WALL_SLIDING || state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
            {
                if (standingOnList.Count == 0)
                {
                    // Check in front of circle to see if a wall exists, if not slide off screen
                    RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position + Vector3.left * myCircleCollider.radius * 1.2f, myCircleCollider.radius * 1.0f, Vector2.right, myCircleCollider.radius * 2.0f * 1.2f, whatIsGround.value);
                    if (hits.Length == 0)
                    {
                        state = PLAYERSTATE.FLY;
                        eventRecorder.SaveEvent(state, facingRight);
                    }
                    if (hits.Length > 0)
                    {
                        bool orpaque = true;
                        foreach (RaycastHit2D hit in hits)
                        {
                            if (IsWallJumpableTag(hit.collider.tag))
                            {
                                orpaque = false;
                            }
                        }

                        if (orpaque)
                        {
                            state = PLAYERSTATE.FLY;
                            eventRecorder.SaveEvent(state, facingRight);
                        }
                    }
                }
            }

            UpdateMaterial();

            if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.WALL_JUMPING || state == PLAYERSTATE.SHOOTING)
            {
                CheckStop();
            }
            
            MaxSpeedLimit();
        }


        CheckFacing();

        if (state == PLAYERSTATE.IDLE || state == PLAYERSTATE.WALL_SLIDING)
        {
            // Floor impact effect, once per landing and only after staying grounded for
            // pogoBufferTime; a chained press clears it first. It sits 0.1 past the contact and is
            // rotated so its up axis points from the contact toward the body centre, so a contact
            // straight below gives angle 0.
            if (Time.time - startIdleTime >= pogoBufferTime && shouldDoFloorCollision && floorCollisionObject != null)
            {
                float angle = Mathf.Sign(floorCollisionVector.x) * Vector2.Angle(new Vector2(0, 1), -floorCollisionVector);
                GameObject effect = Instantiate(floorCollisionObject, rBody.position + floorCollisionVector + floorCollisionVector.normalized * 0.1f, Quaternion.Euler(new Vector3(0, 0, angle)));
                effect.transform.localScale = floorCollisionObject.transform.localScale;

                shouldDoFloorCollision = false;
            }
        }

        // Recording and replay update every physics step, in both live and replayed play.
        eventRecorder.UpdateEvents(state, facingRight);
        eventReplayer.UpdateEvents();
    }

    /// <summary>
    /// Death effects are throttled by lastDeathMinTime, and toggling DeathFX off and on restarts
    /// it. With a checkpoint, and not after a win, the player respawns there and the chain resets.
    /// Otherwise DEBUG only halts the body; else, unless already dead or in an unforced replay, the
    /// player becomes DEAD and gets a SplatterUp for later collisions.
    /// </summary>
    public override void Die(GameObject killer, bool bzzt = false, bool playSound = true, bool force = false)
    {
        if (Time.time - lastDeathTime >= lastDeathMinTime)
        {
            lastDeathTime = Time.time;
            DeathFX.SetActive(false);
            DeathFX.SetActive(true);

            if (Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance != null)
            {
                Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake(0);
            }

            PlayDyingSound();
        }
        if (checkpoint != null && state != PLAYERSTATE.CARROT)
        {
            TeleportTo(checkpoint.GetCheckpointPosition());

            consecutiveJumps = 0;
            lastIdlePosition = checkpoint.GetCheckpointPosition();
            checkpoint.CheckpointActivated(gameObject);
            eventRecorder.SaveEvent(state, facingRight);
            // The checkpoint's replay identifier is stored in the x of the control event's vector.
            eventRecorder.SaveControlEvent(ACTIONCONTROLSTATE.CheckpointActivated, new Vector2(checkpoint.replayCheckpointIdentifier, 0));

            if (state != PLAYERSTATE.DEAD && !LevelLifecycleManager.IsReplay())
            {
                respawnCount++;
                Data.IncrementRespawn();
                PlayerEvent evt = new PlayerEvent(PlayerEvent.Type.CheckPointActivated, Time.time);
                evt.param = checkpoint;
                SingletonBase<EventManager>.Instance.SendPlayerEvent(evt);
            }
        }
        else
        {
            if (DEBUG)
            {
                rBody.velocity = Vector2.zero;
                return;
            }
            rBody.constraints = RigidbodyConstraints2D.None;
            if (state == PLAYERSTATE.DEAD) { return; }

            if (LevelLifecycleManager.IsReplay() && !force) { return; }

            state = PLAYERSTATE.DEAD;
            splatter = gameObject.AddComponent<SplatterUp>();
            // After a win, only the particles play.
            if (playerWon)
            {
                // Particles
                if (deathEffect)
                {
                    deathEffect.Play();
                }
                return;
            }

            PlayDyingSound();
            rBody.constraints = RigidbodyConstraints2D.None;

            // Particles
            if (deathEffect)
            {
                deathEffect.Play();
            }

            // A killer carrying a Jerry component is notified; the death is then counted and
            // announced.
            Jerry jerry = killer != null ? killer.GetComponent<Jerry>() : null;
            if (jerry != null)
            {
                jerry.JERRYKILL();
            }
            Data.IncrementDeaths();
            SendPlayerEvent(PlayerEvent.Type.PlayerDied);
        }
    }
    /// <summary>
    /// Trigger dispatch by tag: WIN ends the level unless the player is dead or has already won,
    /// SHOORIKEN is ignored, KILL kills outside replays, tutorial tags go to the helper, and
    /// TIME_SPLIT logs the seconds since GameStart with the split's id.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == TAGS.WIN)
        {
            if (state == PLAYERSTATE.DEAD ||  playerWon)
            {
                return;
            }

            Win();
        }
        else if (other.tag == TAGS.SHOORIKEN)
        {
            return;
        }
        else if (other.tag == TAGS.KILL)
        {
            if (!LevelLifecycleManager.IsReplay())
            {
                Die(other.gameObject, false);
            }
        }
        else if (other.tag == TAGS.FOR_DUMMIES_TRIGGER)
        {
            if (playerForDummies != null)
            {
                playerForDummies.ForDummiesTriggerEntered(other.gameObject);
            }
        }
        else if (other.tag == TAGS.FOR_DUMMIES_RESET)
        {
            if (playerForDummies != null)
            {
                playerForDummies.ForDummiesReset();
            }
        }
        else if (state != PLAYERSTATE.DEAD && other.tag == TAGS.TIME_SPLIT)
        {
            int id = other.gameObject.GetComponent<TimeSplit>().id;
            Debug.Log("Timesplit:" + id + " time:" + (Time.time - gameStartTime));
            SingletonBase<LoadManager>.Instance.currentSceneData.playerActionsData.timeSplits.Add(new TimeSplitEntry(Time.time - gameStartTime, id));
        }
    }

    /// <summary>
    /// Runs once per player because of playerWon. Sound and carrot count happen only outside
    /// replays. Input is disabled globally and the state becomes CARROT, which also blocks
    /// teleports and checkpoint respawn.
    /// </summary>
    private void Win()
    {
        if (playerWon)
        {
            return;
        }

        playerWon = true;

        if (!LevelLifecycleManager.IsReplay())
        {
            PlayYaaySound();
            Data.IncrementCarrots();
        }

        cool.StopCounting();

        InputManager.playerInputDisabled = true;
        WinFX.SetActive(true);
        if (ProCamera2D.Instance.GetComponent<ProCamera2DShake>() != null)
        {
            ProCamera2D.Instance.GetComponent<ProCamera2DShake>().Shake(0);
        }

        state = PLAYERSTATE.CARROT;

        eventRecorder.SaveEvent(state, facingRight);
        eventRecorder.SaveControlEvent(ACTIONCONTROLSTATE.Won);

        SendPlayerEvent(PlayerEvent.Type.PlayerWon);
    }

    /// <summary>
    /// False until GameStart replaces the negative-infinity start time.
    /// </summary>
    private bool DidGameStartPlaying()
    {
        if (gameStartTime == Mathf.NegativeInfinity)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Classifies a new contact by its first contact normal. Near-horizontal normals on
    /// wall-jumpable surfaces start wall sliding outside replays, upward normals on landable
    /// surfaces land the player, downward normals on roof-bounce surfaces reflect the velocity, and
    /// kill-tagged colliders kill.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (state == PLAYERSTATE.DEAD && splatter != null)
        {
            splatter.Splat();
        }
        else if (coll.collider.tag == TAGS.FOR_DUMMIES_RESET && playerForDummies != null)
        {
            playerForDummies.ForDummiesReset();
            return;
        }

        if (coll.contacts.Length == 0) { Debug.LogError("Collision.contacts.Length == 0"); }

        if (!LevelLifecycleManager.IsReplay() && IsWallJumpableTag(coll.collider.tag) && coll.contacts.Length > 0)
        {
            // Wall contact: within wallJumpTimeBuffer of a wall jump only the normal is stored.
            // Otherwise sliding starts with the body centre at the contact point pushed out by one
            // radius. Either way the method returns and skips the landing logic below.
            if (Mathf.Abs(coll.contacts[0].normal.x) > minWallJumpingNormal.x)
            {
                if (Mathf.Abs(coll.contacts[0].normal.y) < minWallJumpingNormal.y)
                {
                    if (state != PLAYERSTATE.GRAPPLED)
                    {
                        if (Time.time > lastWallJumpTime + wallJumpTimeBuffer)
                        {
                            PlayLandingSound();
                            lastCollisionNormal = coll.contacts[0].normal;
                            lastWallJumpNormal = lastCollisionNormal;

                            if (state != PLAYERSTATE.DEAD)
                            {
                                WallSlidingStart(coll.contacts[0].point + (coll.contacts[0].normal * myCircleCollider.radius), coll.contacts[0].normal, coll.relativeVelocity);
                                eventRecorder.SaveEvent(state, facingRight, false);
                            }
                        }
                        else
                        {
                            PlayLandingSound();
                            lastCollisionNormal = coll.contacts[0].normal;
                            lastWallJumpNormal = lastCollisionNormal;
                            eventRecorder.SaveEvent(state, facingRight);
                        }

                        if (wallCollisionObject != null)
                        {
                            GameObject effect = Instantiate(wallCollisionObject, coll.contacts[0].point, wallCollisionObject.transform.rotation);
                            effect.transform.localScale = wallCollisionObject.transform.localScale;
                        }
                        return;
                    }
                }
            }
        }

        if (IsLandableTag(coll.collider.tag) && coll.contacts.Length > 0)
        {
            // Roof bounce: the incoming velocity is reflected about the contact normal and scaled
            // by roofBounceMultiplier.
            if (coll.contacts[0].normal.y < 0 && isRoofBouncableTag(coll.collider.tag) && state != PLAYERSTATE.GRAPPLED)
            {
                rBody.velocity = Vector2.Reflect(-coll.relativeVelocity, coll.contacts[0].normal) * roofBounceMultiplier;
                eventRecorder.SaveEvent(state, facingRight);

                if (roofCollisionObject != null)
                {
                    GameObject effect = Instantiate(roofCollisionObject, coll.contacts[0].point, roofCollisionObject.transform.rotation);
                    effect.transform.localScale = roofCollisionObject.transform.localScale;
                }
            }


            if (DidGameStartPlaying())
            {
                playerWeapon.StopShootingPhase();
            }

            // An upward normal means floor: the collider is tracked (its timeEntered is refreshed
            // if it is already tracked), and the floor effect is armed with the vector from the
            // body centre to the contact.
            if (coll.contacts[0].normal.y > 0)
            {
                if (HasColliderTracker(coll.collider)) { GetColliderTrackerByCollider(coll.collider).timeEntered = Time.time; }
                else { standingOnList.Add(new ColliderTracker(coll.collider)); }

                shouldDoFloorCollision = true;
                floorCollisionVector = coll.contacts[0].point - rBody.position;
            }

            if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.WALL_JUMPING || state == PLAYERSTATE.SHOOTING)
            {
                PlayLandingSound();
                lastCollisionNormal = coll.contacts[0].normal;
            }

            // IDLE is recorded for any landable contact, whatever state the player is in.
            eventRecorder.SaveEvent(PLAYERSTATE.IDLE, facingRight, false);
        } else if (coll.collider.tag == TAGS.KILL && !LevelLifecycleManager.IsReplay()) { Die(coll.gameObject, false); }
    }

    /// <summary>
    /// Keeps standingOnList and the wall-sliding states up to date while contacts persist.
    /// </summary>
    public void OnCollisionStay2D(Collision2D coll)
    {
        if (state == PLAYERSTATE.DEAD && splatter != null)
        {
            splatter.Splat();
        }

        // While wall sliding, a short downward sweep (a half-radius circle over 1.2 radii) tracks
        // the first ground hit under the feet, so a slide that reaches the floor counts as
        // standing.
        if (state == PLAYERSTATE.WALL_SLIDING || state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
        {
            RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, myCircleCollider.radius * 0.5f, Vector2.down, myCircleCollider.radius * 1.2f, whatIsGround.value);
            if (hits.Length > 0 && IsLandableTag(hits[0].collider.tag) && !HasColliderTracker(hits[0].collider))
            {
                standingOnList.Add(new ColliderTracker(hits[0].collider));
            }
        }
        else if (IsLandableTag(coll.collider.tag))
        {
            if (coll.contacts[0].normal.y > 0 && !HasColliderTracker(coll.collider))
            {
                standingOnList.Add(new ColliderTracker(coll.collider));
            }
        }

        if (!LevelLifecycleManager.IsReplay() && IsWallJumpableTag(coll.collider.tag)) 
        {
            if (Mathf.Abs(coll.contacts[0].normal.x) > minWallJumpingNormal.x)
            {
                if (Mathf.Abs(coll.contacts[0].normal.y) < minWallJumpingNormal.y)
                {
                    if (state != PLAYERSTATE.GRAPPLED)
                    {
                        // A lasting wall contact outside the wall-jump buffer puts the player back
                        // into WALL_SLIDING, but a held wall wind-up is kept. If a landable hit is
                        // under the feet, the wall collider itself is tracked as standing and the
                        // method returns.
                        if (Time.time > lastWallJumpTime + wallJumpTimeBuffer)
                        {
                            if (state != PLAYERSTATE.WALL_SLIDING_WIND_UP)
                            { 
                                state = PLAYERSTATE.WALL_SLIDING;
                                setWallSlidingTime = Time.time;
                            }
                            UpdateWallSliding(0f, false, false);
                            lastWallJumpNormal = coll.contacts[0].normal;

                            RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, myCircleCollider.radius * 0.5f, Vector2.down, myCircleCollider.radius * 1.2f, whatIsGround.value);
                            if (hits.Length > 0 && IsLandableTag(hits[0].collider.tag) && !HasColliderTracker(coll.collider))
                            {
                                standingOnList.Add(new ColliderTracker(coll.collider));
                                return;
                            }
                        }
                    }
                }
            }
        }

        // A non-wall contact on a wall-jumpable surface during wall sliding turns the slide into
        // IDLE, provided something is underfoot, at least wallSlidingTimeBuffer has passed since
        // sliding began, and the body is moving at all.
        if (!LevelLifecycleManager.IsReplay() && state != PLAYERSTATE.DEAD && IsWallJumpableTag(coll.collider.tag))
        {
            if (Mathf.Abs(coll.contacts[0].normal.x) <= minWallJumpingNormal.x || Mathf.Abs(coll.contacts[0].normal.y) >= minWallJumpingNormal.y)
            {
                if (state == PLAYERSTATE.WALL_SLIDING || state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
                {
                    if (standingOnList.Count > 0 && Time.time >= setWallSlidingTime + wallSlidingTimeBuffer)
                    {
                        if (rBody.velocity.magnitude > 0)
                        {
                            state = PLAYERSTATE.IDLE;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Leaving a landable collider untracks it. A wall slide with nothing left underfoot becomes
    /// FLY, and the state is recorded two physics steps later.
    /// </summary>
    public void OnCollisionExit2D(Collision2D coll)
    {
        if (IsLandableTag(coll.collider.tag))
        {
            RemoveColliderTracker(coll.collider);
        }

        if (state == PLAYERSTATE.WALL_SLIDING && standingOnList.Count == 0)
        {
            state = PLAYERSTATE.FLY;
            UpdateWallSliding(100f, false, false);
            StartCoroutine(SaveForceAddingEvent());
            CheckStop();
        }
    }
    #endregion

    #region Stuff


    /// <summary>
    /// Moves the body and clears its velocity; ignored after a win. A checkpoint flagged
    /// overridesTeleport redirects to its own position. Input is disabled for 0.6 s and any grapple
    /// is dropped.
    /// </summary>
    public void TeleportTo(Vector2 newPosition)
    {
        if (state == PLAYERSTATE.CARROT)
        {
            return;
        }

        if (checkpoint != null && checkpoint.overridesTeleport)
        {
            newPosition = checkpoint.GetCheckpointPosition();
        }
        rBody.position = newPosition;
        rBody.velocity = Vector2.zero;
        inputBuffer.StopAndDisableFor(0.6f);
        grapple.StopGrappling();
    }

    // Checkpoint stuff
    public void SetCheckpoint(Checkpoint inCheckpoint)
    {
        checkpoint = inCheckpoint;
    }

    #endregion

    /// <summary>
    /// Waits two physics steps so the recorded event follows the forces applied after the state
    /// change.
    /// </summary>
    private IEnumerator SaveForceAddingEvent()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        eventRecorder.SaveEvent(state, facingRight);
    }

    #region Sounds
    /// <summary>
    /// Each sound helper plays its sound and records it for replay.
    /// </summary>
    public override void PlayYaaySound()
    {
        SoundManager.Play(SoundEventType.Win);
        SoundManager.Play(SoundEventType.WinPlayer);
        eventRecorder.SaveSoundEvent(ACTIONSOUNDSTATE.Yaay);
    }

    public override void PlayLandingSound()
    {
        SoundManager.Play(SoundEventType.LandPlayer);
        eventRecorder.SaveSoundEvent(ACTIONSOUNDSTATE.Landing);
    }

    public override void PlayDyingSound()
    {
        SoundManager.Play(SoundEventType.Die, soundVolume, soundPitch);
        eventRecorder.SaveSoundEvent(ACTIONSOUNDSTATE.Dying);
    }

    public override void PlayJumpSound()
    {
        SoundManager.Play(SoundEventType.Jump, soundVolume, soundPitch);
        eventRecorder.SaveSoundEvent(ACTIONSOUNDSTATE.Jump);
    }
    #endregion
    #endregion

    #region Getters/Setters
    /// <summary>
    /// Flips at most once every 0.2 s.
    /// </summary>
    protected override void FlipFacing()
    {
        if (Time.time - lastTimeFlipped < 0.2f)
        {
            return;
        }
        lastTimeFlipped = Time.time;

        if (facingRight) { FaceLeft(true); }
        else { FaceRight(true); }

        SendPlayerEvent(PlayerEvent.Type.PlayerFacingFlip);
    }

    public override bool isPlayer()
    {
        return true;
    }

    /// <summary>
    /// Enters GRAPPLED and records it.
    /// </summary>
    public override void SetGrappled(Vector3 position)
    {
        state = PLAYERSTATE.GRAPPLED;
        eventRecorder.SaveEvent(state, facingRight);
    }

    /// <summary>
    /// A cutscene with one particular level name forces the default skin, and tutorial levels force
    /// a fixed skin; otherwise the requested skin is used. The trail is refreshed afterwards.
    /// </summary>
    public override void SetSkin(string skinID)
    {
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.isCutscene && SingletonBase<LoadManager>.Instance.currentSceneData.levelData.levelName == "cut_reveal")
        {
            base.SetSkin(Data.GetDefaultSkinID());
        }
        else if (SingletonBase<LoadManager>.Instance.currentSceneData.levelData.isForDummies)
        {
            base.SetSkin("Kill Bill");
        }
        else
        {
            base.SetSkin(skinID);
        }

        SetTrail();
    }

    public int GetRespawnCount()
    {
        return respawnCount;
    }
    #endregion

    /// <summary>
    /// Finds the player by tag and returns null when nothing carries that tag.
    /// </summary>
    public static Player GetPlayer()
    {
        GameObject playerGO = GameObject.FindGameObjectWithTag(TAGS.PLAYER);

        if (playerGO == null)
        {
            return null;
        }

        Player player = playerGO.GetComponent<Player>();

        return player;
    }
    #region Helper Classes

    /// <summary>
    /// Base for helpers that act on a Player. Because it is nested in Player, subclasses can read
    /// and call Player's private members through player.
    /// </summary>
    public class PlayerExt
    {
        protected Player player;

        public PlayerExt(Player parent)
        {
            player = parent;
        }
    }
    #endregion
}
