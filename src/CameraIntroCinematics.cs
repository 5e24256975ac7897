/*
 * Drives the camera during a level intro through ProCamera2D's pre-mover and position and size
 * overrider hooks, and does nothing when the level is a replay. Level events arrive through
 * LevelEventRecieved. FirstCollectionOpen saves the camera's position and size and the enabled
 * state of speed-based zoom, forward focus and soft boundaries, then switches them off.
 * IntroCountdownStart, or reaching the last cinematic target, pushes a horizontal offset toward
 * the player's facing side. GameStart restores the saved settings and eases that offset back to
 * zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Com.LuisPedroFonseca.ProCamera2D;

public class CameraIntroCinematics : MonoBehaviour, IPreMover, IPositionOverrider, ISizeOverrider
{	

	/// <summary>
	/// The setters are empty, so these orders stay fixed whatever ProCamera2D assigns.
	/// </summary>
	public int PrMOrder { get { return 3000; } set { } }
	public int POOrder { get { return 1; } set {} }
	public int SOOrder { get { return 1; } set { } }

	/// <summary>
	/// World units of horizontal shift, signed by facing; for example 5 while facing left gives -5.
	/// </summary>
	public float initialOffset = 5f;
	public float InitalOffsetReturnTime = 2f;
	/// <summary>
	/// These default to true, so GameStarted re-enables the extensions even if InitialCameraSetup
	/// never saved their state.
	/// </summary>
	private bool speedBasedEnabled = true;
	private bool numericSoftBoundariesEnabled = true;
	
	private Vector3 startingPosition = Vector3.zero;
	private Vector3 myCurrentPosition = Vector3.zero;
	private float backToStartDuration = 0.6f;

	private bool active;
	Player player;
	bool forwardFocusEnabled;
	float startingOrtoSize;
	float myCurrentOrthoSize;

	ProCamera2D pCam;
	ProCamera2DCinematics cinematics;
	ProCamera2DSpeedBasedZoom speedBased;
	ProCamera2DForwardFocus forwardFocus;
	ProCamera2DNumericBoundaries numBoundaries;
	bool introDone = false;
	List<CameraTarget> oldTargets;
	float HOffset;

	void Start()
	{
		// A replay returns before any references are fetched, and OnEnable's matching check keeps
		// the listener unregistered, so no method later touches the null fields.
		if (LevelLifecycleManager.IsReplay()) { return; }

		player = GetComponent<Player>();

		pCam = ProCamera2D.Instance;
		cinematics = pCam.GetComponent<ProCamera2DCinematics>();
		speedBased = pCam.GetComponent<ProCamera2DSpeedBasedZoom>();
		forwardFocus = pCam.GetComponent<ProCamera2DForwardFocus>();
		
		// OnEnable runs before Start, so setting active false here overrides its true and silences
		// every event and hook.
		if (cinematics == null)
        {
			Debug.LogWarning("Cinematics is null, but PlayerIntroCinematics is on the Player. Disabling it.");
			active = false;
        }
        else
        {
			cinematics.OnCinematicFinished.AddListener(CinematicEnd);
			cinematics.OnCinematicTargetReached.AddListener(TargetReached);
        }

		numBoundaries = ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>();
	}

	void OnEnable()
	{
		if (LevelLifecycleManager.IsReplay()) { return; }

		active = true;
		if (!Application.isPlaying) {
			return;
		}

        LevelManager.AddLevelEventListener(LevelEventRecieved);
	}

	void OnDisable()
	{
		active = false;
		if (!Application.isPlaying) {
			return;
		}

		LevelManager.RemoveLevelEventListener(LevelEventRecieved);
	}

	void LevelEventRecieved(System.Object sender, LevelEvent e)
	{
        if (!active || LevelLifecycleManager.IsReplay()) { return; }

		if (e.type == LevelEvent.Type.IntroCountdownStart)
		{
			IntroCountdownStarted();
		}
		else if (e.type == LevelEvent.Type.FirstCollectionOpen)
		{
			InitialCameraSetup();
		}
        else if (e.type == LevelEvent.Type.GameStart)
        {
            StartCoroutine(GameStarted());
        }
	}

	void InitialCameraSetup()
	{
		
        if (ProCamera2D.Instance == null)
        {
			return;
        }


		if (speedBased != null)
        {
			speedBasedEnabled = speedBased.enabled;
			speedBased.enabled = false;
        }
		if (forwardFocus != null)
        {
			forwardFocusEnabled = forwardFocus.enabled;
			forwardFocus.enabled = false;
        }

		startingPosition = pCam.transform.position;
		// Half the world-space height equals the orthographic size; a view 13 units high gives
		// 6.5.
		startingOrtoSize = pCam.ScreenSizeInWorldCoordinates.y / 2f;

		if (numBoundaries != null)
        {
			numericSoftBoundariesEnabled = numBoundaries.UseSoftBoundaries;
			numBoundaries.UseSoftBoundaries = false;
        }
	}

	void IntroCountdownStarted()
	{
		// Both the countdown event and the last cinematic target call this, and only the first
		// call applies the offset.
		if (introDone)
		{
			return;
		}
		introDone = true;
		ProCamera2D.Instance.AddPreMover(this);
		float facingMod = player.facingRight ? 1f : -1f;
		HOffset = initialOffset * facingMod;
	}

	IEnumerator GameStarted()
	{
		// Runs as its own coroutine so the extensions below are restored at once, without waiting
		// out the offset's return time.
		StartCoroutine(GoBackFromInitalOffset());
		if (speedBased != null)
        {
			speedBased.enabled = speedBasedEnabled;
			speedBased.OnReset();
        }

		if (forwardFocus != null)
        {
			forwardFocus.enabled = forwardFocusEnabled;
			forwardFocus.OnReset();
        }

		if (numBoundaries != null)
        {
			numBoundaries.UseSoftBoundaries = numericSoftBoundariesEnabled;
        }
		yield break;
	}

	IEnumerator TweenCameraBackToStartingPosition()
    {
		pCam.AddPositionOverrider(this);
		pCam.AddSizeOverrider(this);

		myCurrentPosition = pCam.transform.position;
		myCurrentOrthoSize = pCam.ScreenSizeInWorldCoordinates.y / 2f;

		// The position tween is not awaited because it shares its duration and ease with the size
		// tween, so both finish together; true makes both ignore Time.timeScale.
		DOTween.To(() => myCurrentPosition, x => myCurrentPosition = x, startingPosition, backToStartDuration).SetUpdate(UpdateType.Fixed, true).SetEase(Ease.InOutSine);
		yield return DOTween.To(() => myCurrentOrthoSize, x => myCurrentOrthoSize = x, startingOrtoSize, backToStartDuration).SetUpdate(UpdateType.Fixed, true).SetEase(Ease.InOutSine).WaitForCompletion();

		// Until this point, OverridePosition and OverrideSize return the tweened values.
		pCam.RemovePositionOverrider(this);
		pCam.RemoveSizeOverrider(this);
		yield break;
	}	
	
	void CinematicEnd()
    {
    }

	void TargetReached(int a)
    {
		// The last target has index Count - 1; with three targets, reaching index 2 starts the
		// offset.
		if (a == cinematics.CinematicTargets.Count - 1)
        {			
			IntroCountdownStarted();
		}
	}

	IEnumerator GoBackFromInitalOffset()
    {
		// Passing false makes this tween follow Time.timeScale, unlike the return-to-start tweens.
		yield return DOTween.To(() => HOffset, x => HOffset = x, 0f, InitalOffsetReturnTime).SetUpdate(UpdateType.Fixed, false).SetEase(Ease.InOutSine).WaitForCompletion();
		// Sets exactly zero before the pre-mover is removed.
		HOffset = 0f;
		pCam.RemovePreMover(this);
    }

	public void PreMove(float deltaTime)
	{
		if (!active)
			return;

		// The influence is applied on every camera step, so a zero HOffset shifts nothing.
		pCam.ApplyInfluence(new Vector2(HOffset, 0));
	}

	#region IPositionOverrider implementation

	public Vector3 OverridePosition(float deltaTime, Vector3 originalPosition)
	{
		// Returns the input unchanged when inactive, so a registration left in place has no
		// effect.
		if (!active)
			return originalPosition;

		return myCurrentPosition;
	}

	#endregion

	#region ISizeOverrider implementation

	public float OverrideSize(float deltaTime, float originalSize)
	{
		if (!active)
			return originalSize;

		return myCurrentOrthoSize;
	}

	#endregion
}
