/*
 * Base 2D physics character: a state property drives the animator, tag checks classify surfaces,
 * and helpers detect landing, cap speed, manage wall sliding and turn the sprite. Colliders
 * currently under the character are kept in standingOnList, which CheckStop, CheckFacing,
 * UpdateMaterial and RemoveColliderTracker all read to tell ground from air. Awake must run before
 * any state change, because the state setter plays animations on the animator it finds. Wall
 * sliding swaps friction and bounciness on a per-instance material, and the virtual members let
 * derived types add their own behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
	#region Exposed fields
	/// <summary>
	/// Kept in step with the sign of playerImage's x scale by FaceRight and FaceLeft.
	/// </summary>
	public bool facingRight = true;

	public float soundVolume = .6f;
	public float soundPitch = 3.8f;
	protected float wallJumpStickTime = .6f;
	public float roofBounceMultiplier = 0.5f;
	/// <summary>
	/// Seconds the body must stay nearly still, or touch a tracked collider, before CheckStop
	/// counts it as landed.
	/// </summary>
	protected float timeToStop = 0.011f;
	/// <summary>
	/// Used both as the speed cap in MaxSpeedLimit and as the divisor that sizes the landing
	/// effect.
	/// </summary>
	public float maxSpeed = 100f;
	#endregion

	protected Rigidbody2D rBody;
	protected PlayerCoins playerCoins;
	protected PlayerWeapon playerWeapon;

	public GameObject playerImage;
	[HideInInspector]
	public Animator animator;

	[Header("Particles")]
	public ParticleSystem windUpEffect;
	public ParticleSystem landEffect;
	public ParticleSystem deathEffect;

	[Header("")]
	public GameObject selected;
	public GameObject namePlate;
	public LayerMask whatIsGround;
	public Grapple grapple;
	protected bool playerWon;

	/// <summary>
	/// Passed to the landing effect to size it; StopJump resets it to 0 after starting the effect.
	/// </summary>
	protected float lastMaxSpeed;
	protected Vector2 lastCollisionNormal;
	protected Vector2 lastWallJumpNormal;
	protected float lastWallJumpTime;

	public ActionReplayer eventReplayer;

	public PhysicsMaterial2D defaultMaterial;
	public PhysicsMaterial2D wallSlidingMaterial;

	public GameObject trailHolder;
	private string mySkinID;

	protected CircleCollider2D myCircleCollider;
	private PhysicsMaterial2D myMaterial;

	/// <summary>
	/// BOUNCYWALL counts as landable but not as roof-bouncable. The wall-jumpable set is narrower
	/// still and leaves out moving platforms.
	/// </summary>
	public bool IsLandableTag(string tag)
	{
		return tag == TAGS.BOX || tag == TAGS.WALL || tag == TAGS.FLOOR || tag == TAGS.STICKYWALL ||
			tag == TAGS.GRAPPLE_POINT || tag == TAGS.MOVING_PLATFORM || tag == TAGS.MOVING_PLATFORM_GRAPPLE_POINT ||
			tag == TAGS.BOUNCYWALL;
	}

	public bool isRoofBouncableTag(string tag)
	{
		return tag == TAGS.BOX || tag == TAGS.WALL || tag == TAGS.FLOOR || tag == TAGS.STICKYWALL ||
			tag == TAGS.GRAPPLE_POINT || tag == TAGS.MOVING_PLATFORM || tag == TAGS.MOVING_PLATFORM_GRAPPLE_POINT;
	}

	public bool IsWallJumpableTag(string tag)
	{
		return tag == TAGS.BOX || tag == TAGS.WALL || tag == TAGS.FLOOR || tag == TAGS.STICKYWALL ||
			tag == TAGS.GRAPPLE_POINT;
	}

	public bool IsMovingPlatformTag(string tag)
	{
		return tag == TAGS.MOVING_PLATFORM || tag == TAGS.MOVING_PLATFORM_GRAPPLE_POINT;
	}

	protected PLAYERSTATE _state = PLAYERSTATE.FLY;
	/// <summary>
	/// Once DEAD, every later assignment is ignored, so death cannot be undone here. Assigning the
	/// current state again replays its animation. Entering FLY or WALL_JUMPING straight from a
	/// wind-up plays "Jump"; otherwise "Fly" is played.
	/// </summary>
	public virtual PLAYERSTATE state
	{
		get { return _state; }
		set
		{
			if (_state == PLAYERSTATE.DEAD)
				return;
			PLAYERSTATE prevState = _state;
			_state = value;
			if (_state == PLAYERSTATE.IDLE)
				animator.Play("Land");
			else if (_state == PLAYERSTATE.FLY || _state == PLAYERSTATE.WALL_JUMPING)
			{
				if (prevState == PLAYERSTATE.WIND_UP || prevState == PLAYERSTATE.WALL_SLIDING_WIND_UP)
				{
					animator.Play("Jump");
				}
				else
				{
					animator.Play("Fly");
				}
			}
			else if (_state == PLAYERSTATE.WIND_UP)
				animator.Play("WindUp");
			else if (_state == PLAYERSTATE.GRAPPLED)
				animator.Play("Grappled");
			else if (_state == PLAYERSTATE.WALL_SLIDING || _state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
				animator.Play("WallJumping");
			else if (_state == PLAYERSTATE.DEAD)
				animator.Play("Dead");
		}
	}

	/// <summary>
	/// The collider gets its own material copied from defaultMaterial, so later friction and
	/// bounciness changes affect only this character and leave the shared asset untouched.
	/// </summary>
	protected virtual void Awake()
	{
		rBody = GetComponent<Rigidbody2D>();
		playerCoins = GetComponent<PlayerCoins>();
		myCircleCollider = GetComponent<CircleCollider2D>();

		myMaterial = new PhysicsMaterial2D("CodeBasedCharacterMaterial");
		myMaterial.friction = defaultMaterial.friction;
		myMaterial.bounciness = defaultMaterial.bounciness;

		myCircleCollider.enabled = false;
		myCircleCollider.sharedMaterial = myMaterial;
		myCircleCollider.enabled = true;

		animator = playerImage.GetComponentInChildren<Animator>();

		playerWeapon = GetComponent<PlayerWeapon>();
	}

	/// <summary>
	/// Plays each effect for one frame, then stops and clears it, so nothing is left visible.
	/// deathEffect is optional, but landEffect and windUpEffect must be assigned.
	/// </summary>
	protected IEnumerator InitParticles()
	{
		if (deathEffect)
			deathEffect.Play();
		landEffect.Play();
		windUpEffect.Play();
		yield return null;
		if (deathEffect)
		{
			deathEffect.Stop();
			deathEffect.Clear();
		}

		landEffect.Stop();
		landEffect.Clear();

		windUpEffect.Stop();
		windUpEffect.Clear();
	}

	protected bool playingLandEffect;
	/// <summary>
	/// The effect is detached to world space so it stays where the landing happened while the
	/// character moves. It is restored to its original local pose and unit scale once duration plus
	/// startLifetime have passed.
	/// </summary>
	protected IEnumerator PlayLandEffect(ParticleSystem selectedLandEffect, float lastMaxSpeed, Vector2 lastCollisionNormal)
	{
		Vector3 landOrigPos = selectedLandEffect.transform.localPosition;
		Quaternion landOrigRotation = selectedLandEffect.transform.localRotation;
		selectedLandEffect.transform.SetParent(null, true);
		// Size scales with impact speed, e.g. 50 / 100 * 2 = 1.
		selectedLandEffect.startSize = lastMaxSpeed / maxSpeed * 2f;
		// Angle from straight up to the surface normal, signed by the normal's x: a wall normal of
		// (1,0) gives 90, a floor normal gives 0.
		float angle = Vector2.Angle(new Vector2(0, 1), lastCollisionNormal) * Mathf.Sign(lastCollisionNormal.x);
		selectedLandEffect.transform.Rotate(0, angle, 0);
		selectedLandEffect.Play();
		yield return new WaitForSeconds(selectedLandEffect.duration + selectedLandEffect.startLifetime);
		selectedLandEffect.transform.SetParent(transform);
		selectedLandEffect.transform.localScale = Vector3.one;
		selectedLandEffect.transform.localPosition = landOrigPos;
		selectedLandEffect.transform.localRotation = landOrigRotation;
		playingLandEffect = false;
	}

	/// <summary>
	/// The playingLandEffect guard keeps a second landing from starting another effect coroutine
	/// while the first one still holds the particle system.
	/// </summary>
	protected void StopJump()
	{
		state = PLAYERSTATE.IDLE;
		lastTimePotentialStop = 0;
		if (!playingLandEffect)
		{
			playingLandEffect = true;

			StartCoroutine(PlayLandEffect(landEffect, lastMaxSpeed, lastCollisionNormal));
		}
		lastMaxSpeed = 0;
	}

	/// <summary>
	/// Records a collider together with the time it was first touched, so CheckStop can require
	/// sustained contact.
	/// </summary>
	protected class ColliderTracker
	{
		public Collider2D collider;
		public float timeEntered;
		public bool flagForDeletion;
		public ColliderTracker(Collider2D inCollider)
		{
			collider = inCollider;
			timeEntered = Time.time;
		}
	}
	/// <summary>
	/// Empty means airborne for facing, material and take-off checks.
	/// </summary>
	protected List<ColliderTracker> standingOnList = new List<ColliderTracker>();
	protected float lastTimePotentialStop;
	/// <summary>
	/// A nearly still body (speed 0.1 or less) starts a timer, where 0 means no timer is running.
	/// After timeToStop has passed, it casts a circle 1.1 times the collider radius downward over
	/// twice the radius, and any ground hit at or below the centre lands the character. A moving
	/// body instead lands once any tracked collider has been touched longer than timeToStop.
	/// </summary>
	protected void CheckStop()
	{
		if (rBody.velocity.magnitude <= .1f)
		{
			if (lastTimePotentialStop == 0)
				lastTimePotentialStop = Time.time;
			else if (Time.time - lastTimePotentialStop > timeToStop)
			{
				RaycastHit2D[] hits = Physics2D.CircleCastAll(rBody.position, myCircleCollider.radius * 1.1f, Vector2.down, myCircleCollider.radius * 2f, whatIsGround);
				if (hits.Length > 0)
				{
					foreach (RaycastHit2D hit in hits)
					{
						if (hit.point.y <= rBody.position.y)
						{
							StopJump();
							break;
						}
					}
				}
			}
		}
		else
		{
			foreach (ColliderTracker ct in standingOnList)
			{
				if (Time.time - ct.timeEntered > timeToStop)
				{
					StopJump();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Rescales the velocity so its direction is kept, e.g. (120,160) with magnitude 200 becomes
	/// (60,80).
	/// </summary>
	protected void MaxSpeedLimit()
	{
		if (rBody.velocity.magnitude > maxSpeed)
		{
			rBody.velocity = rBody.velocity.normalized * maxSpeed;
		}
		
		// While wall sliding downward, the fall cap starts at wallSlidingSpeed.x (0) and
		// SmoothDamp eases it toward wallSlidingSpeed.y (20) over about wallSlidingSpeedTime. On
		// the first downward frame the cap is 0, so the velocity is zeroed and then allowed to
		// grow. Moving upward resets this ramp.
		if (state == PLAYERSTATE.WALL_SLIDING || state == PLAYERSTATE.WALL_SLIDING_WIND_UP)
		{
			if (startedWallSlidingDown)
			{
				maxWallSlidingSpeed = Mathf.SmoothDamp(maxWallSlidingSpeed, wallSlidingSpeed.y, ref speedChange, wallSlidingSpeedTime, wallSlidingSpeed.y);
			}
			if (rBody.velocity.y < 0)
			{
				if (!startedWallSlidingDown)
				{
					maxWallSlidingSpeed = wallSlidingSpeed.x;
				}
				startedWallSlidingDown = true;
			}
			else
			{
				startedWallSlidingDown = false;
			}
			if (-(rBody.velocity.y) > maxWallSlidingSpeed)
			{
				rBody.velocity = rBody.velocity.normalized * maxWallSlidingSpeed;
			}
		}
	}
	
	#region Abstracts
	/// <summary>
	/// Unless forced, does nothing when dead, idle, or already facing right. Using Abs keeps
	/// repeated calls from flipping the scale back.
	/// </summary>
	public void FaceRight(bool forceChange = false)
	{
		if(!forceChange)
		{
			if (state == PLAYERSTATE.DEAD || state == PLAYERSTATE.IDLE || facingRight)
				return;
		}
		facingRight = true;
		Vector3 theScale = playerImage.transform.localScale;
		theScale.x = Mathf.Abs(theScale.x);
		playerImage.transform.localScale = theScale;

		theScale = windUpEffect.transform.localScale;
		theScale.x = Mathf.Abs(theScale.x);
		windUpEffect.transform.localScale = theScale;
	}

	public void FaceLeft(bool forceChange = false)
	{
		if(!forceChange)
		{
			if (state == PLAYERSTATE.DEAD || state == PLAYERSTATE.IDLE || !facingRight)
				return;
		}
		facingRight = false;
		Vector3 theScale = playerImage.transform.localScale;
		theScale.x = -Mathf.Abs(theScale.x);
		playerImage.transform.localScale = theScale;

		theScale = windUpEffect.transform.localScale;
		theScale.x = -Mathf.Abs(theScale.x);
		windUpEffect.transform.localScale = theScale;
	}

	protected float lastTimeFlipped;
	/// <summary>
	/// Forces a flip past the state guards, but at most once every 0.2 seconds.
	/// </summary>
	protected virtual void FlipFacing()
	{
		if (Time.time - lastTimeFlipped < .2f)
			return;
		lastTimeFlipped = Time.time;
		if (facingRight)
			FaceLeft(true);
		else
			FaceRight(true);
	}

	protected float minSpeedToFace = 0.05f;
	/// <summary>
	/// Turns the character only while it is airborne and free-moving, with a dead zone of ±0.05
	/// horizontal speed so tiny drift does not flip it.
	/// </summary>
	protected void CheckFacing()
	{
		if (state != PLAYERSTATE.IDLE &&
			state != PLAYERSTATE.WIND_UP &&
			state != PLAYERSTATE.WALL_SLIDING_WIND_UP &&
			state != PLAYERSTATE.WALL_SLIDING &&
			standingOnList.Count == 0 &&
			state != PLAYERSTATE.GRAPPLED)
		{
			if (rBody.velocity.x > minSpeedToFace)
				FaceRight();
			else if (rBody.velocity.x < -minSpeedToFace)
				FaceLeft();
		}
	}

	/// <summary>
	/// Removes the first matching entry. If no colliders remain while idle, the character has left
	/// the ground, so it switches to FLY and plays the jump sound.
	/// </summary>
	protected void RemoveColliderTracker(Collider2D collider)
	{
		for (int i = 0; i < standingOnList.Count; ++i)
		{
			if (standingOnList[i].collider == collider)
			{
				standingOnList.Remove(standingOnList[i]);
				break;
			}
		}
		if (standingOnList.Count == 0 && state == PLAYERSTATE.IDLE)
		{
			state = PLAYERSTATE.FLY;
			PlayJumpSound();
		}
	}

	protected bool HasColliderTracker(Collider2D collider)
	{
		return standingOnList.Exists(c => c.collider == collider);
	}

	protected ColliderTracker GetColliderTrackerByCollider(Collider2D collider)
	{
		return standingOnList.Find(c => c.collider == collider);
	}

	/// <summary>
	/// During a replay, death is ignored unless forced. A player who has won only shows the death
	/// effect and keeps its state. Otherwise DEAD is set, which locks the state setter, and
	/// clearing the constraints lets the body rotate and move freely.
	/// </summary>
	public virtual void Die(GameObject killer, bool bzzt = false, bool playSound = true, bool force = false)
	{
		if (state == PLAYERSTATE.DEAD)
			return;
		if (LevelLifecycleManager.IsReplay() && !force)
		{
			return;
		}
		else
		{
			if (playerWon)
			{
				if (deathEffect)
					deathEffect.Play();
				return;
			}
		}

		state = PLAYERSTATE.DEAD;
		PlayDyingSound();

		rBody.constraints = 0;

		if (deathEffect)
			deathEffect.Play();
	}

	protected Vector2 wallSlidingInverseNormal;
	/// <summary>
	/// The slide speed is the downward impact speed, at least 2. For example, a relativeVelocity.y
	/// of -10 gives 10, and +5 gives 2. The slide vector is perpendicular to the normal and points
	/// upward: a normal of (0.8,0.6) gives (-0.6,0.8). The state must be set before UpdateMaterial,
	/// which reads it.
	/// </summary>
	public void WallSlidingStart(Vector2 collisionPoint, Vector2 collisionNormal, Vector2 relativeVelocity)
	{
		float mag = Mathf.Clamp(-relativeVelocity.y, 2, Mathf.Abs(relativeVelocity.y));
		wallSlidingInverseNormal = -collisionNormal;
		float x = Mathf.Sign(collisionNormal.x) * -collisionNormal.y;
		float y = Mathf.Abs(collisionNormal.x);
		Vector2 slideVector = new Vector2(x, y);
		transform.position = collisionPoint;
		Debug.DrawLine(transform.position, transform.position +(Vector3)slideVector, Color.white, 2f);
		rBody.velocity = slideVector * mag * wallJumpingSlideMultiplier;
		state = PLAYERSTATE.WALL_SLIDING;
		UpdateMaterial();
	}

	/// <summary>
	/// Copies the values into the per-instance material and reassigns it to the collider.
	/// </summary>
	void UpdateMyMaterial(PhysicsMaterial2D mat)
	{
		myMaterial.friction = mat.friction;
		myMaterial.bounciness = mat.bounciness;
		myCircleCollider.sharedMaterial = myMaterial;
	}

	/// <summary>
	/// Tracks which material values are currently loaded, so UpdateMaterial only rewrites them on a
	/// change.
	/// </summary>
	private bool isDefaultMaterial = true;
	/// <summary>
	/// The sliding material applies only while wall sliding with nothing tracked underneath, or
	/// when forceSlide is set; every other case goes back to the default values.
	/// </summary>
	public void UpdateMaterial(bool forceSlide = false)
	{
		if (((state == PLAYERSTATE.WALL_SLIDING || state == PLAYERSTATE.WALL_SLIDING_WIND_UP) && standingOnList.Count == 0)
			|| forceSlide)
		{
			if (isDefaultMaterial)
			{
				isDefaultMaterial = false;
				UpdateMyMaterial(wallSlidingMaterial);
			}
		}
		else
		{
			if (!isDefaultMaterial)
			{
				isDefaultMaterial = true;
				UpdateMyMaterial(defaultMaterial);
			}
		}
	}

	/// <summary>
	/// Presses the body into the wall with minBoost plus |velocity.y| times |normal.y| times 100.
	/// On a vertical wall normal.y is 0, so only minBoost is applied. inverse pushes away from the
	/// wall instead. The character then turns to face the wall.
	/// </summary>
	public void UpdateWallSliding(float minBoost = 0, bool impulse = false, bool inverse = false)
	{
		float upForce = minBoost + Mathf.Abs(rBody.velocity.y) * Mathf.Abs(wallSlidingInverseNormal.y) * 100;
		ForceMode2D fMode = ForceMode2D.Force;
		if (impulse) fMode = ForceMode2D.Impulse;
		if (inverse) upForce *= -1;
		rBody.AddForce(wallSlidingInverseNormal * upForce, fMode);
		rBody.AddForce(new Vector2(-Physics2D.gravity.x, 0));
		if (wallSlidingInverseNormal.x > 0)
		{
			FaceRight();
		}
		else
		{
			FaceLeft();
		}
	}

	protected Coroutine timedWallJumpRoutine;

	protected TargetJoint2D stickyWallJoint;
	/// <summary>
	/// The base version ignores the position and only changes state.
	/// </summary>
	public virtual void SetGrappled(Vector3 position)
	{
		state = PLAYERSTATE.GRAPPLED;
	}

	public virtual void ClearGrappled()
	{
		state = PLAYERSTATE.FLY;
	}

	#endregion

	public GameObject GetSelectedIndicator()
	{
		return selected;
	}

	/// <summary>
	/// Expects a UI Text somewhere under namePlate.
	/// </summary>
	public void SetName(string inName)
	{
		namePlate.SetActive(true);
		namePlate.GetComponentInChildren<UnityEngine.UI.Text>().text = inName;
	}

	public bool GetFacingRight()
	{
		return facingRight;
	}

	public virtual bool isPlayer()
	{
		return false;
	}

	public virtual void PlayYaaySound()
	{
		SoundManager.Play(SoundEventType.Win, 1f, 1f);
	}

	public virtual void PlayLandingSound()
	{
		SoundManager.Play(SoundEventType.Land, soundVolume, 1f);
	}

	public virtual void PlayDyingSound()
	{
		SoundManager.Play(SoundEventType.Die, soundVolume, soundPitch);
	}

	public virtual void PlayJumpSound()
	{
		SoundManager.Play(SoundEventType.Jump, soundVolume, soundPitch);
	}

	public Rigidbody2D GetRigidBody2D()
	{
		return rBody;
	}

	public PlayerCoins GetPlayerCoins()
	{
		return playerCoins;
	}

	public PlayerWeapon GetPlayerWeapon()
	{
		return playerWeapon;
	}

	/// <summary>
	/// The skin ID is stored even when no SkeletonAnimator is found, and SetTrail reads it later.
	/// </summary>
	public virtual void SetSkin(string skinID)
	{
		mySkinID = skinID;
		var skelAnim = GetComponentInChildren<Spine.Unity.SkeletonAnimator>();
		if (skelAnim == null)
		{
			Debug.LogError("No SkeletonAnimator found to set skin for.");
			return;
		}
		skelAnim.initialSkinName = skinID;
		skelAnim.Initialize(true);
	}

	/// <summary>
	/// The sorting order is applied one frame later by the coroutine below.
	/// </summary>
	public void SetSpineLayer(int sortingOrder)
	{
		StartCoroutine(_LayerSettingJob(sortingOrder));
	}

	IEnumerator _LayerSettingJob(int sortingOrder)
	{
		yield return null;
		var skelAnim = GetComponentInChildren<Spine.Unity.SkeletonAnimator>();
		var meshR = skelAnim.GetComponent<MeshRenderer>();
		if (meshR == null)
		{
			Debug.LogError("No Mesh Renderer found to set layer order on.");
			yield break;
		}
		meshR.sortingOrder = sortingOrder;
	}

	public ParticleSystem trail;
	protected ParticleSystem.EmissionModule trailEmmision;

	/// <summary>
	/// Call this after SetSkin, because it looks up skin data by the stored ID. Old trails under
	/// trailHolder are destroyed. The new one is parented with worldPositionStays false, so the
	/// prefab's world position and rotation become local offsets.
	/// </summary>
	public virtual void SetTrail()
	{
		var skinData = SingletonBase<GlobalSettings>.Instance.GetSkinDataFromSpineID(mySkinID);
		foreach (Transform t in trailHolder.transform)
		{
			GameObject.Destroy(t.gameObject);
		}

		var goParticleS = Instantiate<GameObject>(skinData.trail, skinData.trail.transform.position, skinData.trail.transform.rotation);
		goParticleS.transform.SetParent(trailHolder.transform, false);
		goParticleS.transform.localScale = skinData.trail.transform.localScale;
		goParticleS.SetActive(true);
		trail = goParticleS.GetComponent<ParticleSystem>();
		trailEmmision = trail.emission;
	}

	public bool GetPlayerWon()
	{
		return playerWon;
	}

	#region WALL JUMP
	protected float wallJumpingSlideMultiplier = 1f;
	/// <summary>
	/// x is the starting fall cap when a downward slide begins, and y is the target cap and the
	/// largest rate SmoothDamp may use.
	/// </summary>
	private Vector2 wallSlidingSpeed = new Vector2(0, 20);
	private float wallSlidingSpeedTime = 1f;
	private float maxWallSlidingSpeed = 0f;
	private float speedChange = 0f;
	private bool startedWallSlidingDown = false;
	#endregion
}
