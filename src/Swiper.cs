/*
 * Detects horizontal one-finger swipes and reports left or right to the ISwiperListener on the
 * same object. Update tracks one touch from its start, measuring movement as fractions of screen
 * width and height. During a move, a drag that turns too vertical ends tracking, and one that
 * reaches swipeMinWidthPercent fires at once. On release, the smaller endMinWidthPercent is
 * enough. Tracking also stops when the touch count leaves one.
 */
using UnityEngine;

public class Swiper : MonoBehaviour
{
    ISwiperListener target;

    public float endMinWidthPercent = 0.15f;
    public float swipeMinWidthPercent = 0.5f;

    /// <summary>
    /// Finger id of the touch being tracked; -1 means no gesture is in progress.
    /// </summary>
    int countID = -1;

    bool sendX = true;
    bool sendY;

    Vector3 firstPosition;
    Vector3 lastPosition;

    void Start()
    {
        target = GetComponent<ISwiperListener>();
        if (target == null)
            Debug.LogError("No Swiper target", this);
    }

    float GetWidthPercent(Vector2 delta)
    {
        float res = delta.x / Screen.width;
        return res;
    }
    
    float GetHeightPercent(Vector2 delta)
    {
        float res = delta.y / Screen.height;
        return res;
    }

	/// <summary>
	/// The test uses screen fractions, not pixels, so on a wide screen the same pixel drag counts
	/// as more vertical. Equal values, including zero movement, are rejected. Example: x 0.3 and y
	/// 0.1 give about 18.4 degrees, which is valid; 35 degrees or more is not.
	/// </summary>
	bool IsValidHorizontalSwipe(float horizontalPercent, float verticalPercent)
	{
		float y = Mathf.Abs (verticalPercent);
		float x = Mathf.Abs (horizontalPercent);

		if (y >= x)
			return false;

		float angleDeg = Mathf.Atan2 (y, x) * Mathf.Rad2Deg;

		if (angleDeg >= 35)
			return false;

		return true;
	}

    void Update()
    {
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                firstPosition = touch.position;
                lastPosition = touch.position;
                countID = touch.fingerId;
                return;
            }
            if (touch.phase == TouchPhase.Moved)
            {
                // Moves from a finger other than the one recorded at Began, or after tracking
                // ended, are ignored.
                if (countID != touch.fingerId)
                    return;
                lastPosition = touch.position;
                float widthPercent = GetWidthPercent((Vector2)lastPosition - (Vector2)firstPosition);
                float heightPercent = GetHeightPercent((Vector2)lastPosition - (Vector2)firstPosition);
				if (!IsValidHorizontalSwipe (widthPercent, heightPercent))
                {
                    countID = -1;
                    return;
                }
                else if (Mathf.Abs(widthPercent) >= swipeMinWidthPercent)
                {
                    // Tracking stops before firing, so one drag sends at most one swipe even if
                    // the finger keeps moving.
                    countID = -1;
                    if (lastPosition.x > firstPosition.x)
						SwipeRight();
                    else
                        SwipeLeft();
                } else
                {
                    Offset (new Vector2(widthPercent, heightPercent));
                }
                return;
            }
            if (touch.phase == TouchPhase.Ended)
            {
                if (countID != touch.fingerId)
                    return;
                lastPosition = touch.position;
                float widthPercent = GetWidthPercent((Vector2)lastPosition - (Vector2)firstPosition);
                float heightPercent = GetHeightPercent((Vector2)lastPosition - (Vector2)firstPosition);
                countID = -1;
				if (!IsValidHorizontalSwipe (widthPercent,heightPercent))
                {
                    countID = -1;
                    return;
                }
                else if (Mathf.Abs(widthPercent) >= endMinWidthPercent)
                {
                    if (lastPosition.x > firstPosition.x)
						SwipeRight();
                    else
                        SwipeLeft();
                } else
                {
                    Offset();
                }
                return;
            }
        } else
        {
            // A second finger or a lifted finger with the gesture still open cancels it rather
            // than treating it as a swipe.
            if (countID != -1)
            {
                countID = -1;
                Offset();
            }
        }
    }

    void Offset(Vector2? offsetPerc = null)
    {
    }

    void SwipeLeft()
    {
        if (target == null)
            return;

        target.OnSwipeLeft();
    }

    void SwipeRight()
    {
        if (target == null)
            return;

        target.OnSwipeRight();
    }
}
