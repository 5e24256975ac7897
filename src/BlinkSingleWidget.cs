/*
 * Flips a SingleObjectActivateWidget between its two states every blinkTime seconds of unscaled
 * time, so the blink keeps running when the time scale changes.
 */
using UnityEngine;

public class BlinkSingleWidget : MonoBehaviour
{
	public float blinkTime = 1f;
	private bool state = true;
	private SingleObjectActivateWidget widget;
	private float lastBlink;

	private void Start()
	{
		widget = GetComponent<SingleObjectActivateWidget>();
	}

	private void Update()
	{
		if (Time.unscaledTime - lastBlink > blinkTime)
		{
			state = !state;
			widget.ActivateOption(state);
			lastBlink = Time.unscaledTime;
		}
	}
}
