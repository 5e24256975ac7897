/*
 * Shows or hides objectToHide each frame, depending on whether a vertical position built from four
 * ancestor RectTransforms lies inside the canvas height taken from the UIRoot singleton.
 */
using UnityEngine;

public class UIDeactivateOffScreen : MonoBehaviour
{
	public GameObject	objectToHide;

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
			// Expects four RectTransform ancestors; the offsets summed are each one's
			// anchoredPosition relative to its own parent.
			RectTransform one = transform.parent as RectTransform;
			RectTransform two = one.parent as RectTransform;
			RectTransform three = two.parent as RectTransform;
			RectTransform four = three.parent as RectTransform;


			// halfMyHeight holds the full rect height, so topOfMe adds half of it to the summed
			// offsets.
			float halfMyHeight = gameObject.GetComponent<RectTransform>().rect.height;
			float topOfMe = four.anchoredPosition.y + three.anchoredPosition.y + two.anchoredPosition.y + one.anchoredPosition.y + (halfMyHeight / 2);

			float myCanvasHeight = (cv.transform as RectTransform).rect.height;

			// Example: offsets summing to -300 and a height of 100 give topOfMe -250; -350 < 0 and
			// -250 > -1920, so the object is shown.
			if (topOfMe - halfMyHeight < 0 && topOfMe > -myCanvasHeight)
			{
                // Only calls SetActive when the state changes.
                if (!objectToHide.activeSelf)
                    objectToHide.SetActive(true);
			}
			else
			{
                if (objectToHide.activeSelf)
                    objectToHide.SetActive(false);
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
