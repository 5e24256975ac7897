/*
 * Runs the same vertical on-canvas test as UIDeactivateOffScreen but sets a CanvasGroup's alpha to
 * 1 or 0, so the object stays active and keeps its layout.
 */
using UnityEngine;

public class UIDeactivateOffScreenHorizontal : MonoBehaviour
{

	public CanvasGroup	cg;

	public bool			debugInfo;

	private Canvas		cv;

	private void Start()
	{
		cv = SceneSingletonBase<UIRoot>.Instance.GetCanvas();
	}

	

	// Update is called once per frame
	void Update ()
	{
		if (cv != null)
		{
			RectTransform one = transform.parent as RectTransform;
			RectTransform two = one.parent as RectTransform;
			RectTransform three = two.parent as RectTransform;
			RectTransform four = three.parent as RectTransform;


			float halfMyHeight = gameObject.GetComponent<RectTransform>().rect.height;
			// Only y offsets are summed here; horizontal position does not enter the test.
			float topOfMe = four.anchoredPosition.y + three.anchoredPosition.y + two.anchoredPosition.y + one.anchoredPosition.y + (halfMyHeight / 2);

			float myCanvasHeight = (cv.transform as RectTransform).rect.height;

			// Visible when topOfMe - halfMyHeight is below zero and topOfMe is above minus the
			// canvas height.
			if (topOfMe - halfMyHeight < 0 && topOfMe > -myCanvasHeight)
			{
				cg.alpha = 1f;
			}
			else
			{
				cg.alpha = 0f;
			}

			if (debugInfo)
			{
				print(topOfMe);
				print(halfMyHeight);
				print(myCanvasHeight);
			}

		}
	}
}
