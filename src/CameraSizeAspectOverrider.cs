/*
 * Picks the camera's orthographic size from its aspect ratio in Awake. A square view gets 13.5,
 * 4:3 gets 9, and any other aspect gets sizeDefault if it is positive. GetStartingCameraSize
 * checks only for 4:3, so for a square camera it returns sizeDefault.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AspectRatioSize
{
	public Vector2 aspect;
	public float size;
}

public class CameraSizeAspectOverrider : MonoBehaviour
{
	public List<AspectRatioSize> sizeList;
	public float sizeDefault = 6.5f;

	private float four_3_forced = 9;
	private float screenshot = 13.5f;

	void Awake()
	{
		Camera cam = GetComponent<Camera>();

		// An exact float comparison, so only an exactly 1:1 aspect matches.
		if (cam.aspect == 1)
		{
			cam.orthographicSize = screenshot;//super high on screenshots
		}
		else
		if (Mathf.Approximately((4f / 3f), cam.aspect))
		{
			cam.orthographicSize = four_3_forced;
		}
		else
		{
			// A zero or negative sizeDefault leaves the camera's existing size untouched.
			if (sizeDefault > 0)
				cam.orthographicSize = sizeDefault;
		}
	}

	public float GetStartingCameraSize()
	{
		Camera cam = GetComponent<Camera>();

		if (Mathf.Approximately((4f / 3f), cam.aspect))
		{
			return four_3_forced;
		}
		else
		{
			return sizeDefault;
		}
	}
}
