/*
 * Drives the ProCamera2D camera through a level's lifecycle in response to level and UI events.
 * When the intro is being prepared it plays the enter transition, and when the intro starts it
 * plays the cinematics. When those finish or are skipped, it stops them, speeds the camera back to
 * the player, and sends PrepareToStart. At level end it plays the exit transition and then sends
 * LevelEndCameraFinished. On StopLevel it disables most camera components and moves the camera
 * away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CameraManager : MultipleObjectsOnSingleton<LevelManager, CameraManager>
{
	protected override void Awake()
	{
		base.Awake();
		if (this.willBeDestroyedImmedately)
		{
			return;
		}
	}

	/// <summary>
	/// Listeners are registered only in play mode, which matches the check in OnDisable.
	/// </summary>
	void OnEnable()
	{
		if (!Application.isPlaying)
			return;

		LevelManager.AddLevelEventListener(LevelEventRecieved);
		EventManager.AddPlayerEventListener(PlayerEventRecieved);
		UIRoot.AddUIListener(UIEventRecieved);
	}

    void OnDisable()
    {
        if (!Application.isPlaying)
            return;

        LevelManager.RemoveLevelEventListener (LevelEventRecieved);
		EventManager.RemovePlayerEventListener(PlayerEventRecieved);
		UIRoot.RemoveUIListener(UIEventRecieved);
    }

	void LevelEventRecieved (object sender, LevelEvent e)
	{
		if (e.type == LevelEvent.Type.PrepareForLevelIntro)
		{
			if (ProCamera2D.Instance.GetComponent<ProCamera2DTransitionsFX>() != null)
			{
				ProCamera2D.Instance.GetComponent<ProCamera2DTransitionsFX>().TransitionEnter();
			}
		}
		else if (e.type == LevelEvent.Type.StartIntro)
		{
			ProCamera2DCinematics camCin = ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
			if (camCin != null)
			{
				// StopIntroCamera removes this listener again, so stopping the cinematic does not
				// start the return to the player a second time.
				camCin.OnCinematicFinished.AddListener(this.CameraFinished);
				camCin.Play();
			}
		}
		else if (e.type == LevelEvent.Type.IntroPanelSkipped)
		{
			StartCoroutine(StopIntroCamera());
		}
		else if (e.type == LevelEvent.Type.LevelEndCameraRequest)
		{
			// e.obj may carry a float exit duration; LevelEndCamera applies it.
			StartCoroutine(LevelEndCamera(e.obj));
		}
		else if (e.type == LevelEvent.Type.StopLevel)
		{
			HideCameraInGame();
			AndroidStencilFix();
		}
		else if (e.type == LevelEvent.Type.LevelReadyToStart) {
			DisableZoomIn();
		}
	}

	void PlayerEventRecieved (object sender, PlayerEvent e)
	{
	}

	void UIEventRecieved (object sender, UIEvent e)
	{
		if (e.eventType == UIEvent.Type.StartGame)
		{

		}
		else if (e.eventType == UIEvent.Type.SetCanvasModeScreenSpace)
		{
			StopCameraSizeChange();
		}
	}

	/// <summary>
	/// Sets the speed-based zoom-in speed to zero once the level is ready. A UnityException while
	/// reading the instance is handled the same way as a destroyed camera.
	/// </summary>
	void DisableZoomIn() {
			try {
			if (ProCamera2D.Instance == null) { 
				// camera was destroyed
				return;
			}
		} catch (UnityEngine.UnityException ue) {
			return;
		}
		ProCamera2DSpeedBasedZoom speedZoom = ProCamera2D.Instance.GetComponent<ProCamera2DSpeedBasedZoom>();
		if (speedZoom != null)
		{
			speedZoom.ZoomInSpeed = 0f;
		}
	}

	/// <summary>
	/// Disables ProCamera2D and its focus and zoom extensions when the canvas switches to screen
	/// space. If ProCamera2D itself is missing, the extensions are left as they are.
	/// </summary>
	void StopCameraSizeChange ()
	{
		try {
			if (ProCamera2D.Instance == null) { 
				// camera was destroyed
				return;
			}
		} catch (UnityEngine.UnityException ue) {
			return;
		}
		ProCamera2D cam = ProCamera2D.Instance.GetComponent<ProCamera2D>();
		if (cam != null)
		{
			cam.enabled = false;
		}
		else
		{
			return;
		}

		ProCamera2DForwardFocus camD = ProCamera2D.Instance.GetComponent<ProCamera2DForwardFocus>();
		if (camD != null)
		{
			camD.enabled = false;
		}
		ProCamera2DZoomToFitTargets camE = ProCamera2D.Instance.GetComponent<ProCamera2DZoomToFitTargets>();
		if (camE != null)
		{
			camE.enabled = false;
		}
		ProCamera2DSpeedBasedZoom camC = ProCamera2D.Instance.GetComponent<ProCamera2DSpeedBasedZoom>();
		if (camC != null)
		{
			camC.enabled = false;
		}
	}

	/// <summary>
	/// A float parameter overrides the exit duration, and other values keep the configured one.
	/// Without the transitions component, the finished event is sent at once.
	/// </summary>
	IEnumerator LevelEndCamera (object param)
	{
		bool waitForCamExit = false;
		ProCamera2DTransitionsFX cam = ProCamera2D.Instance.GetComponent<ProCamera2DTransitionsFX>();
		if (param is float && cam != null)
		{
			cam.DurationExit = (float)param;
		}
		if (cam != null)
		{
			cam.TransitionExit();
			// The coroutine resumes only after the transition's end callback sets the flag.
			cam.OnTransitionExitEnded = () => {waitForCamExit = true;};
			yield return new WaitUntil(() => waitForCamExit);
		}
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelEndCameraFinished, null));
	}

	IEnumerator StopIntroCamera()
	{
		ProCamera2DCinematics cinematics = ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
		if (cinematics != null)
		{
			cinematics.OnCinematicFinished.RemoveListener(this.CameraFinished);
			cinematics.Stop();
		}
		yield return StartCoroutine(GetCameraBackToPlayer());
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.PrepareToStart, null));
	}

	protected void CameraFinished()
	{
		StartCoroutine(StopIntroCamera());
	}

	/// <summary>
	/// Temporarily divides both follow smoothness values by 30, so 0.3 becomes 0.01 and the camera
	/// catches up quickly. It restores the original values once the player is in range.
	/// </summary>
	protected IEnumerator GetCameraBackToPlayer()
	{
		if (Player.GetPlayer() == null)
		{
			yield break;
		}
		GameObject playerGO = Player.GetPlayer().gameObject;
		if (playerGO == null)
		{
			yield break;
		}

		Transform playerTransform = playerGO.transform;
		Camera cam = Camera.main.GetComponent<Camera>();

		float origHorizontalSmoothness = ProCamera2D.Instance.HorizontalFollowSmoothness;
		float origVerticalSmoothness = ProCamera2D.Instance.VerticalFollowSmoothness;

		float speedupFactor = 30;
		ProCamera2D.Instance.HorizontalFollowSmoothness /= speedupFactor;
		ProCamera2D.Instance.VerticalFollowSmoothness /= speedupFactor;

		while (!InProximityToPlayer(playerTransform, cam))
		{
			yield return null;
		}

		ProCamera2D.Instance.HorizontalFollowSmoothness = origHorizontalSmoothness;
		ProCamera2D.Instance.VerticalFollowSmoothness = origVerticalSmoothness;
	}

	public bool InProximityToPlayer (Transform playerPos, Camera cam)
	{
		// Example: orthographicSize 5 on a 1920x1080 screen gives half-extents 5 and about 8.89, a
		// diagonal near 10.2, and a range of about 15.3 units.
		float diagonal = new Vector2(cam.orthographicSize, (cam.orthographicSize * Screen.width / Screen.height)).magnitude * 1.5f;
		Transform camTransform = cam.transform;
		if (Vector2.Distance(camTransform.position, playerPos.position) <= diagonal)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Components of these types stay enabled when HideCameraInGame runs; every other component is
	/// switched off.
	/// </summary>
	bool NeedToDisable (object item)
	{
		if (item is Transform)
		{
			return false;
		}
		if (item is Camera)
		{
			return false;
		}
		if (item is AudioListener)
		{
			return false;
		}
		if (item is GUILayer)
		{
			return false;
		}
		if (item is FlareLayer)
		{
			return false;
		}
		if (item is AudioReverbFilter)
		{
			return false;
		}
		return true;
	}

	void HideCameraInGame ()
	{
		foreach (Component item in Camera.main.gameObject.GetComponents<Component>())
		{
			if (NeedToDisable(item))
			{
				// A component that is not a MonoBehaviour gives null from the cast; the resulting
				// exception is swallowed and the component stays as it is.
				try
				{
					(item as MonoBehaviour).enabled = false;
				}
				catch (System.Exception)
				{}
			}
		}

		// The main menu camera goes back to the origin; on other levels it is moved far above the
		// board.
		if (LevelLifecycleManager.IsThisMainMenu ()) {
			Camera.main.transform.position = new Vector3 (0, 0, -10f);
		} else { // Just hide the board somewhere far away
			Camera.main.transform.position = new Vector3 (0, 1500,-10f);
		}

		Camera.main.GetComponent<Camera>().backgroundColor = Color.black;
	}

	/// <summary>
	/// Only when ProCamera2D is present, this disables the letterbox and blit components on the
	/// main camera.
	/// </summary>
	void AndroidStencilFix ()
	{
		if (Camera.main.GetComponent<ProCamera2D>() != null)
		{
			foreach (Component item in Camera.main.gameObject.GetComponents<Component>())
			{
				if (item is ProCamera2DLetterbox)
				{
					(item as ProCamera2DLetterbox).enabled = false;
				}
				if (item is BasicBlit)
				{
					(item as BasicBlit).enabled = false;
				}
			}
		}

	}
}
