/*
 * Zooms the ProCamera2D camera out to a fixed size and back again. DoCircusProCameraZoom disables
 * speed-based zoom and forward focus and registers this object as a size overrider. It then tweens
 * currentZoom to circusCameraSize and holds that size until animStop is true. Finally it tweens to
 * the speed zoom's maximum zoomed-out size, unregisters, and re-enables and resets both
 * extensions. OverrideSize feeds currentZoom to the camera while a run is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

using DG.Tweening;

public class CameraPlayerCircus : MonoBehaviour, ISizeOverrider
{
    public int SOOrder { get { return 190000; } set { } }

	bool animStarted = false;
	bool animStop = false;

	Player player;

	float cameraDefaultSize;

	public float zoomOutDuration = 0.3f;
	public float circusCameraSize = 10;
	bool active = true;

	/// <summary>
	/// -1 means no zoom value, and OverrideSize then passes the camera's own size through.
	/// </summary>
	float currentZoom = -1f;

	void Start()
	{
		player = GetComponent<Player>();
		cameraDefaultSize = Camera.main.GetComponent<Camera>().orthographicSize;
	}

	void OnEnable()
	{
		active = true;
		if (!Application.isPlaying) {
			return;
		}

		EventManager.AddPlayerEventListener(PlayerEventRecieved);
	}

	void OnDisable()
	{
		active = false;
		if (!Application.isPlaying) {
			return;
		}

		EventManager.RemovePlayerEventListener(PlayerEventRecieved);
	}

	void PlayerEventRecieved(System.Object sender, PlayerEvent e)
	{
		if (!active) { return; }
	}

	public IEnumerator DoCircusProCameraZoom()
	{ 
		// A second call during a run exits at once, so runs never overlap.
		if (animStarted) { yield break; }
		animStarted = true;
		animStop = false;

		// This is the size to return to; for example, MaxZoomOutAmount 2 and a default size of 6.5
		// give 13.
		float proCameraOriginalSize = ProCamera2D.Instance.GetComponent<ProCamera2DSpeedBasedZoom>().MaxZoomOutAmount * cameraDefaultSize;
		float targetZoom = circusCameraSize;

		// Starting from the current size avoids a jump when the overrider takes over.
		currentZoom = Camera.main.orthographicSize;

		ProCamera2D.Instance.GetComponent<ProCamera2DSpeedBasedZoom>().enabled = false;
		ProCamera2D.Instance.GetComponent<ProCamera2DForwardFocus>().enabled = false;

		ProCamera2D.Instance.AddSizeOverrider(this);
		yield return DOTween.To(() => currentZoom, x => currentZoom = x, targetZoom, zoomOutDuration).WaitForCompletion();

		// Keeps the zoomed-out size until animStop is set true.
		yield return new WaitUntil(() => animStop);

		yield return DOTween.To(() => currentZoom, x => currentZoom = x, proCameraOriginalSize, zoomOutDuration).WaitForCompletion();

        ProCamera2D.Instance.RemoveSizeOverrider(this);

		ProCamera2D.Instance.GetComponent<ProCamera2DSpeedBasedZoom>().enabled = true;
		ProCamera2D.Instance.GetComponent<ProCamera2DSpeedBasedZoom>().OnReset();

		ProCamera2D.Instance.GetComponent<ProCamera2DForwardFocus>().enabled = true;
		ProCamera2D.Instance.GetComponent<ProCamera2DForwardFocus>().OnReset();

		// Clearing the flags lets the next call run the whole sequence again.
		currentZoom = -1f;
		animStarted = false;
		animStop = false;
	}

	public float OverrideSize(float deltaTime, float originalSize)
	{
		if (!active || !animStarted)
		{
			return originalSize;
		}
		if (currentZoom != -1f)
		{
			return currentZoom;
		}		
		return originalSize;
	}
}
