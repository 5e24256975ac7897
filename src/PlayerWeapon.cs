/*
 * Runs a limited shuriken supply tied to a slow-motion shooting phase. StartShootingPhase slows
 * time and puts the player in SHOOTING. Shoot spends one shuriken per call by launching a clone of
 * a template toward the aimed point, and ends the phase early once none are left. Update ends the
 * phase after shootingPhaseDuration of real time and regenerates one shuriken every
 * newShoorikenTime of game time. During the phase, regenerated shuriken wait in a pending list and
 * are added only after it ends. The phase end runs as a coroutine guarded by coroutineStarted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerWeapon : MonoBehaviour
{
    public int maxShoorikens = 3;
    public float shootingPhaseDuration = 3f;
    public float shoorikenSpeed = 50f;
    public float slowDownFactor = 0.01f;
    public float speedUpDuration = 0.6f;
    public float newShoorikenTime = 3;
    private bool disableShoorikens = true;

    private int _shoorikenCount;
    public GameObject shoorikenMaster;
    private Rigidbody2D rBody;
    private Player player;
    /// <summary>
    /// -1 means no regeneration timer is running; Shoot starts it, and Update stops it once the
    /// supply plus pending shuriken reach the cap.
    /// </summary>
    private float shoorikenRespawnStartTime = -1;
    private float shootingPhaseStartTime = -1f;
    /// <summary>
    /// Holds shuriken regenerated during a phase until Update can credit them; only the list's
    /// length matters.
    /// </summary>
    private List<bool> shoorikenToAddList = new List<bool>();

    private int shoorikenCount
    {
        get
        {
            return _shoorikenCount;
        }
        set
        {
            // Values above maxShoorikens are dropped rather than clamped; with a cap of 3 and a
            // count of 3, an increment leaves 3.
            if (value > maxShoorikens) return;
            _shoorikenCount = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        rBody = GetComponent<Rigidbody2D>();
        player = GetComponent<Player>();
        shoorikenCount = maxShoorikens;
        InitStuff();
    }

    void InitStuff()
    {
        try
        {
            if (shoorikenMaster == null)
            {
                // The template is parked far from the play area; SpawnShooriken clones it for
                // every throw.
                shoorikenMaster = Instantiate(Resources.Load("shoorikenMaster"), new Vector3(-66666f, -66666f, 0), Quaternion.identity) as GameObject;
            }
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    public bool Shoot(Vector2 mouseWorld)
    {
        if (!IsInShootingPhase())
            return false;
        if (shoorikenCount > 0)
        {
			shoorikenCount--;
			// A timer that is already running keeps its start time, so rapid shots do not delay
			// regeneration.
			if(shoorikenRespawnStartTime == -1)
			{
            	shoorikenRespawnStartTime = Time.time;
			}
            SpawnShooriken(mouseWorld - rBody.position);
            if (shoorikenCount <= 0)
            {
                // An empty supply ends the phase after a 0.5 s real-time pause instead of waiting
                // out the full duration.
                StopShootingPhase(0.5f);
            }
            return true;
        }
        return false;
    }

    void Update()
    {
        // Uses unscaled real time, so the phase length does not depend on the slowed game clock.
        if (IsInShootingPhase() && Time.realtimeSinceStartup - shootingPhaseStartTime >= shootingPhaseDuration)
        {
            StopShootingPhase();
        }
        if (shoorikenRespawnStartTime != -1 && Time.time - shoorikenRespawnStartTime >= newShoorikenTime)
        {
            shoorikenToAddList.Add(true);
            // Restarts the timer while the supply plus pending shuriken are below the cap, and
            // stops it otherwise; with a count of 1, one pending and a cap of 3, the sum is 2 < 3,
            // so another arrives after a further newShoorikenTime.
            if (shoorikenCount + shoorikenToAddList.Count < maxShoorikens)
                shoorikenRespawnStartTime = Time.time;
            else
                shoorikenRespawnStartTime = -1;
        }
        if(!IsInShootingPhase())
        {
            // Each pending entry adds one, and the setter ignores any increment that would exceed
            // maxShoorikens.
            foreach (var s in shoorikenToAddList)
            {
                shoorikenCount++;
            }
            shoorikenToAddList.Clear();
        }
    }

    public void SpawnShooriken(Vector2 d)
    {
        {
            GameObject instance = Instantiate(shoorikenMaster);
            instance.GetComponent<Shooriken>().Init(rBody, shoorikenSpeed);
            Rigidbody2D rbody = instance.GetComponent<Rigidbody2D>();
            rbody.position = rBody.position;
            rbody.isKinematic = false;
            rbody.velocity = Vector2.zero;
            // Only the direction of d is used, so every shuriken gets an impulse of exactly
            // shoorikenSpeed however far away the aim point is.
            Vector2 vel = d.normalized * shoorikenSpeed;
            rbody.AddForce(vel, ForceMode2D.Impulse);
        }
        if (player != null)
        {
            // Sends the player's position and the unnormalized aim vector to listeners, and
            // records the same vector as a control event.
            player.SendPlayerEvent(PlayerEvent.Type.SpawnShooriken, player.GetRigidBody2D().position, d);
            player.eventRecorder.SaveControlEvent(ACTIONCONTROLSTATE.SpawnShooriken, d);
        }
    }

    public void StartShootingPhase()
    {
        if (disableShoorikens == true) return;
        if (IsInShootingPhase() || shoorikenCount == 0)
            return;

        // Stored in real time to match the duration check in Update; any value other than -1 marks
        // the phase as active.
        shootingPhaseStartTime = Time.realtimeSinceStartup;
        player.state = PLAYERSTATE.SHOOTING;
        TimeManager.Instance.SlowDownTime(slowDownFactor, 0.1f);
        // The animator speed is the inverse of the slow-down factor, so 0.01 gives 100, offsetting
        // the slowed time for the player's animation.
        player.animator.SetFloat("Speed", 1f / slowDownFactor);
    }

    public bool IsInShootingPhase()
    {
        return shootingPhaseStartTime != -1 ? true : false;
    }

    public void StopShootingPhase(float initialPause = 0f)
    {
        if (disableShoorikens == true) return;
        if (!IsInShootingPhase()) return;
        // Prevents a second stop request made during the pause from scheduling another coroutine;
        // the phase stays active until the pause ends.
        if (coroutineStarted)
            return;
        coroutineStarted = true;
        StartCoroutine(_StopShootingPhase(initialPause));
    }


    bool coroutineStarted = false;
    IEnumerator _StopShootingPhase(float pause)
    {
        yield return new WaitForSecondsRealtime(pause);
        // Clearing the start time ends the phase, which lets Update credit pending shuriken on its
        // next run.
        shootingPhaseStartTime = -1f;
        player.animator.SetFloat("Speed", 1f);
        TimeManager.Instance.SpeedUpTime(speedUpDuration);
        // Only a player still in SHOOTING returns to FLY, so a state set elsewhere during the
        // phase is kept.
        if (player.state == PLAYERSTATE.SHOOTING)
            player.state = PLAYERSTATE.FLY;

        coroutineStarted = false;
    }

}
