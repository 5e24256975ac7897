/*
 * Moves a kinematic Rigidbody2D back and forth between its starting position and a child "Target"
 * transform. A hand-stepped iterator is advanced once per FixedUpdate after the level starts. It
 * drives two speed-based DOTween tweens that write the desired position into newPos, and
 * FixedUpdate turns the gap between newPos and the body into a velocity. The TimerFixedUpdate in
 * timerClass times each leg and pause, and its isActive flag gates everything; Use, UnUse and
 * SetIsActive toggle that flag, and CheckIsActive mirrors it onto the running tween. In the editor
 * a faded copy parented to the target previews the far end of the path.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

[ExecuteInEditMode]
public class ElevatorMover : MonoBehaviour, IUsable
{
    /// <summary>
    /// With SetSpeedBased the tweens treat this as units per second, and it also divides each leg's
    /// distance to give that leg's timer length.
    /// </summary>
    public float speed = 1;
    public Ease ease = Ease.InQuad;
    public float pause = 0.5f;
    public float initialPause; // pause before starting the pattern
    public GameObject image;
    public FlipFacing flipFacing;
    public bool oneWay;
    /// <summary>
    /// When false, SetIsActive ignores unforced calls while a tween is moving.
    /// </summary>
    public bool canMoveBeInterrupted = true;
    /// <summary>
    /// Starts timing as soon as the component is enabled in play mode, instead of waiting for a
    /// GameStart or ReplayStart level event.
    /// </summary>
    public bool startWhenActivated;

    private Rigidbody2D rBody;
    private Transform target;
    private Vector3 origPosition;
    private Vector3 origTargetPosition;
    /// <summary>
    /// Set by the tween play callback and cleared on pause or completion; only SetIsActive reads
    /// it.
    /// </summary>
    private bool moving;

    private bool timeStarted;
    /// <summary>
    /// Enumerator of FixedUpdateRoutine, created in Start and stepped by hand from FixedUpdate so
    /// the pattern advances in fixed-time steps.
    /// </summary>
    private IEnumerator FixedUpdateRoutineGenerator;

    [HideInInspector] public TimerFixedUpdate timerClass;
    
    /// <summary>
    /// Passed to timerClass.Tick each fixed step; CheckIsActive sets it true when it pauses the
    /// tween and false when it resumes it.
    /// </summary>
    private bool globalPause;
    /// <summary>
    /// Position the tweens write to; FixedUpdate steers the body toward it.
    /// </summary>
    private Vector2 newPos;
    /// <summary>
    /// Tween of the leg in progress, or null during pauses, so CheckIsActive knows what to pause or
    /// resume.
    /// </summary>
    private Tween activeTween;

    private string GHOST_NAME = "_MyGhost";
    
    [HideInInspector] public GameObject ghost;
    [HideInInspector] public bool showGhost = true;
    [HideInInspector] public bool showTrail = true;

    private void OnEnable()
    {
        if (!Application.isPlaying) return;
        LevelManager.AddLevelEventListener(LevelEventRecieved);

        CheckIsActive();
        if (startWhenActivated)
        {
            timeStarted = true;
        }
    }

    private void OnDisable()
    {
        if (!Application.isPlaying) return;
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
        CheckIsActive();
    }


    private void LevelEventRecieved(object sender, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.GameStart || e.type == LevelEvent.Type.ReplayStart)
        {
            timeStarted = true;
        }
    }

    void Awake()
    {
        rBody = GetComponent<Rigidbody2D>();
    }

    void Start()
    {
        // Created first so FixedUpdate can step it; its first step happens only after timeStarted
        // is set.
        FixedUpdateRoutineGenerator = FixedUpdateRoutine().GetEnumerator();
        
        CreateGhost();
        
        // The body is made kinematic so that only the velocity set in FixedUpdate moves it, with
        // rotation frozen and continuous collision detection.
        if (rBody == null) rBody = gameObject.AddComponent<Rigidbody2D>();
        rBody.interpolation = RigidbodyInterpolation2D.Interpolate;
        rBody.isKinematic = true;
        rBody.constraints = RigidbodyConstraints2D.FreezeRotation;
        rBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        // This world position is the far end of the backwards leg.
        origPosition = transform.position;
        newPos = rBody.position;
        
        CreateTarget();

        // The ghost is hidden in play mode; in the editor it follows showGhost.
        if (ghost != null)
        {
            if (Application.isPlaying)
            {
                ghost.SetActive(false);
            }
            else
            {
                ghost.SetActive(showGhost);
            }
        }
    }

    void Update()
    {
        // In play mode both lines run from the current position to the recorded ends of the path.
        // In edit mode only the line to the live target is drawn, and the method returns before
        // CheckIsActive.
        if (showTrail && Application.isEditor)
        {
            if (Application.isPlaying)
            {
                Debug.DrawLine(transform.position, origTargetPosition);
                Debug.DrawLine(transform.position, origPosition);
            }
            else
            {
                Debug.DrawLine(transform.position, target.position);
                return;
            }
        }

        CheckIsActive();
    }

    void PauseCallback()
    {
        moving = false;
    }

    void CompleteCallback()
    {
        moving = false;
    }

    void PlayCallback()
    {
        moving = true;
    }
    
    private IEnumerable FixedUpdateRoutine()
    {
        // Nothing moves until the timer is active, so an elevator that starts inactive waits here
        // for Use or SetIsActive.
        while (!timerClass.isActive)
        {
            yield return null;
        }

        var initPause = false;
        // The initial pause uses the same pattern as every later wait: the timer runs and its
        // callback sets a flag the routine polls.
        timerClass.Start(initialPause, finished =>
        {
            initPause = true;
        });
        while (!initPause)
        {
            yield return null;
        }

        // Resynced with the body so the forward leg starts from where the body actually is.
        newPos = rBody.position;

        bool waitFlag = false;

        // Both tweens are built once, paused and never auto-killed, so they can be restarted each
        // cycle. Their end values are read now, so moving the target later does not change the
        // path.
        var forward = DOTween.To(() => newPos, x => newPos = x, (Vector2) target.position, speed)
            .SetEase(ease)
            .SetSpeedBased(true)
            .SetUpdate(UpdateType.Fixed)
            .OnPlay(PlayCallback)
            .OnPause(PauseCallback)
            .OnComplete(CompleteCallback)
            .SetAutoKill(false)
            .Pause();
        var backwards = DOTween.To(() => newPos, x => newPos = x, (Vector2) origPosition, speed)
            .SetEase(ease)
            .SetSpeedBased(true)
            .SetUpdate(UpdateType.Fixed)
            .OnPlay(PlayCallback)
            .OnPause(PauseCallback)
            .OnComplete(CompleteCallback)
            .SetAutoKill(false)
            .Pause();

        while (true)
        {
            forward.Restart();
            activeTween = forward;
            waitFlag = false;
            // The timer length is the remaining distance over speed; for example, 3 units at speed
            // 1 gives 3 seconds. When it fires, the leg is treated as done.
            timerClass.Start((newPos - ((Vector2) target.position)).magnitude/speed, (finished) =>
            {
                waitFlag = true;
            });

            forward.Play();

            while (!waitFlag)
            {
                yield return null;
            }
            
            // Complete jumps newPos to the end value so the leg finishes exactly on the endpoint.
            // Clearing activeTween keeps CheckIsActive from resuming a finished tween during the
            // pause.
            forward.Complete();
            activeTween = null;

            // Runs at each end of the path: it flips the image and, for oneWay, forcibly
            // deactivates so the elevator stops after this leg.
            CheckEndOfDirection();

            waitFlag = false;
            // Pause at the target end before the return leg.
            timerClass.Start(pause, (finished) =>
            {
                waitFlag = true;
            });

            while (!waitFlag)
            {
                yield return null;
            }

            backwards.Restart();
            activeTween = backwards;
            waitFlag = false;
            // Same timing as the forward leg, measured to the start position.
            timerClass.Start((newPos - ((Vector2)origPosition)).magnitude / speed, (finished) =>
            {
                waitFlag = true;
            });
            
            backwards.Play();

            while (!waitFlag)
            {
                yield return null;
            }

            backwards.Complete();
            activeTween = null;

            CheckEndOfDirection();

            waitFlag = false;
            timerClass.Start(pause, (finished) =>
            {
                waitFlag = true;
            });

            while (!waitFlag)
            {
                yield return null;
            }
        }
    }

    private void CheckEndOfDirection()
    {
        DoFlipFacing();
        
        if (oneWay)
        {
            SetIsActive(false, true);
        }
    }

    /// <summary>
    /// Negates the chosen scale axes of image, so one call per leg alternates the facing.
    /// </summary>
    private void DoFlipFacing()
    {
        if (flipFacing != FlipFacing.None && image != null)
        {
            var imageScale = image.transform.localScale;
            if (flipFacing == FlipFacing.X || flipFacing == FlipFacing.Both)
            {
                imageScale.x *= -1;
            }

            if (flipFacing == FlipFacing.Y || flipFacing == FlipFacing.Both)
            {
                imageScale.y *= -1;
            }

            image.transform.localScale = imageScale;
        }
    }

    public void FixedUpdate()
    {
        // Once timing has started, each fixed step ticks the timer and advances the routine by one
        // yield.
        if ( timeStarted)
        {
            timerClass.Tick(globalPause);
            FixedUpdateRoutineGenerator.MoveNext();
        }

        // The velocity covers the whole gap in one fixed step; for example, an offset of (0.1, 0)
        // with a fixed delta of 0.02 gives (5, 0). When newPos equals the body position, the body
        // is stopped.
        if (newPos != rBody.position)
        {
            Vector2 posOffset = (newPos - rBody.position);
            rBody.velocity = posOffset / Time.fixedDeltaTime;
        }
        else
        {
            rBody.velocity = Vector2.zero;
        }
    }

    public void SetIsActive(bool newActive, bool force = false)
    {
        // force lets CheckEndOfDirection stop a oneWay elevator even when interruption is
        // disabled.
        if (!canMoveBeInterrupted && moving && !force)
        {
            print("cannot be interrupted while moving unless forced");
            return;
        }

        timerClass.isActive = newActive;
        CheckIsActive();
    }

    private void CheckIsActive()
    {
        // Resumes the current tween only when the timer is active and timing has started.
        // Otherwise it pauses the tween, sets globalPause and zeroes the velocity.
        if (timerClass.isActive && timeStarted)
        {
            if (activeTween != null)
            {
                globalPause = false;
                activeTween.Play();
            }
        }
        else
        {
            if (activeTween != null)
            {
                globalPause = true;

                activeTween.Pause();
            }

            if (rBody != null)
            {
                rBody.velocity = Vector2.zero;
            }
        }
    }

    public bool Use(GameObject caller)
    {
        // Use and UnUse behave the same: each toggles the active state, so a hold button's press
        // and release start and stop the elevator.
        SetIsActive(!timerClass.isActive);
        return true;
    }

    public bool UnUse(GameObject caller)
    {
        SetIsActive(!timerClass.isActive);
        return true;
    }

    public void OnValidate()
    {
        
    }

    public void DeleteGhost()
    {
        var existingGhost = transform.FindDeepChild(GHOST_NAME);
        DestroyImmediate(existingGhost.gameObject);
    }

    public void CreateGhost()
    {
        // One ghost per elevator: if a child with the ghost name already exists, nothing is
        // created.
        var existingGhost = transform.FindDeepChild(GHOST_NAME);

        if (existingGhost != null) return;
        
        CreateTarget();

        // The copy includes the whole hierarchy, so its Target child and its ElevatorMover are
        // removed at once. That leaves a passive visual parented to the target at zero offset,
        // drawn at the far end of the path.
        ghost = Instantiate(gameObject);
        ghost.name = GHOST_NAME;
        
        DestroyImmediate(ghost.transform.Find("Target").gameObject);
        
        DestroyImmediate(ghost.GetComponent<ElevatorMover>());
        ghost.transform.SetParent(target);
        ghost.transform.localPosition = Vector3.zero;
        ghost.transform.localScale = Vector3.one;
        
        
        // Every sprite in the copy is set to 40% opacity to mark it as a preview.
        foreach ( var sRend in ghost.GetComponentsInChildren<SpriteRenderer>())
        {
            var col = sRend.color;
            col.a = 0.4f;
            sRend.color = col;
        }
        
    }

    private void CreateTarget()
    {
        if (target != null) return;
        
        // Reuses a direct child named "Target" if there is one; otherwise creates one 3 units up
        // in local space.
        target = transform.Find("Target");

        if (target == null)
        {
            target = new GameObject("Target").transform;
            target.SetParent(transform);
            target.localScale = Vector3.one;
            target.localPosition = new Vector3(0, 3, 0);
        }

        // Recorded only on the first successful call, because later calls return early.
        origTargetPosition = target.position;
    }
    
    public void SetShowTrail(bool newShowTrail)
    {
        showTrail = newShowTrail;
    }

    public void SetShowGhost(bool newShowGhost)
    {
        //ghost can only be shown in editor, not playing
        if (Application.isPlaying && newShowGhost)
        {
            return;
        }

        showGhost = newShowGhost;
        ghost.SetActive(showGhost);
    }
}
