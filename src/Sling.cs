/*
 * Lets a UI graphic be dragged like a slingshot pull: only left-button drags are handled, and the
 * graphic follows the pointer inside a fan of allowed angles below its start. OnBeginDrag records
 * the pointer point in centerReference space and the graphic's anchored position. Each later drag
 * event turns the pointer movement into a clamped offset from those start values. Drag begin,
 * progress and end are forwarded to the ISling found on iSlingHolder.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Sling : MonoBehaviour, IInitializePotentialDragHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	[SerializeField] public RectTransform graphic;
	[SerializeField] public RectTransform centerReference;
	[SerializeField] public GameObject iSlingHolder;
	[Space]
	[SerializeField] public float maxAngle = 45;

	/// <summary>
	/// Found once in Start from iSlingHolder; it is null if that object has no ISling, and every
	/// forward checks for that.
	/// </summary>
	ISling eventReciever;

	Vector2 startDragPos;
	Vector2 contentStartPosition;

	void Start() 
	{
		eventReciever = iSlingHolder.GetComponent<ISling>();
	}

	public void OnInitializePotentialDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
	}

	/// <summary>
	/// Both start values must be set here before OnDrag or OnEndDrag, because GetCurrentPosition
	/// measures from them.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		
		startDragPos = Vector2.zero;        
		RectTransformUtility.ScreenPointToLocalPointInRectangle(centerReference, eventData.position, eventData.pressEventCamera, out startDragPos);
		contentStartPosition = graphic.anchoredPosition;
		if(eventReciever != null)
		{
			eventReciever.DragBegin();
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		
		Vector2 currentPos = GetCurrentPosition(eventData);
		graphic.anchoredPosition = currentPos;
		if(eventReciever != null)
		{
			eventReciever.DragInProgress(contentStartPosition, currentPos);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		
		Vector2 currentPos = GetCurrentPosition(eventData);
		graphic.anchoredPosition = currentPos;
		if(eventReciever != null)
		{
			eventReciever.DragEnd(graphic, currentPos, contentStartPosition);
		}
	}

	/// <summary>
	/// Angles are measured from straight down, positive toward the right. Inside ±maxAngle the raw
	/// offset is used. Up to 90 degrees past that limit the offset is projected onto the limit
	/// line, and beyond it the graphic returns to its start. Example with maxAngle 45 and a raw
	/// offset of (10, 0): the angle is 90, 45 past the limit, so the length becomes 10·cos 45° ≈
	/// 7.07 along (0.707, -0.707), giving about (5, -5).
	/// </summary>
	private Vector2 GetCurrentPosition(PointerEventData eventData)
	{
		Vector2 endDragPos;
		// A failed conversion is only logged; the returned point is still used.
		if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(centerReference, eventData.position, eventData.pressEventCamera, out endDragPos))
		{
			Debug.LogError("ScreenPointToLocalPointInRectangle return false");
		}
		
		Vector3 ret = endDragPos - startDragPos;

		Vector3 delta = ret;

		Vector2 down = Vector2.down;
		// SignedAngle from left to down is 90, so downAngle ± maxAngle gives the direction of each
		// limit line.
		float downAngle = Vector2.SignedAngle(Vector2.left, down);
		float angle = Vector2.SignedAngle(down, ret);

		if(angle >= 0 && angle > maxAngle + 90)
		{
			delta = Vector2.zero;
		}else if(angle >= 0 && angle > maxAngle)
		{
			float deltaAngle = angle - maxAngle;
			float deltaMag = ret.magnitude * Mathf.Cos(deltaAngle * Mathf.Deg2Rad);
			float steeringAngle = (downAngle + maxAngle) * Mathf.Deg2Rad;
			Vector2 steeringVectorNormalized = new Vector2(-Mathf.Cos(steeringAngle), -Mathf.Sin(steeringAngle)).normalized;			
			delta = steeringVectorNormalized * deltaMag;
		}

		if(angle < 0 && angle < -maxAngle - 90)
		{
			delta = Vector2.zero;
		}else if(angle < 0 && -angle > maxAngle)
		{
			float deltaAngle = -angle - maxAngle;
			float deltaMag = ret.magnitude * Mathf.Cos(deltaAngle * Mathf.Deg2Rad);
			float steeringAngle = (downAngle - maxAngle) * Mathf.Deg2Rad;
			Vector2 steeringVectorNormalized = new Vector2(-Mathf.Cos(steeringAngle), -Mathf.Sin(steeringAngle)).normalized;			
			delta = steeringVectorNormalized * deltaMag;
		}

		// For limits up to 90 degrees the graphic may never rise above its start position.
		if(maxAngle <= 90)
		{
			delta.y = Mathf.Min(0, delta.y);
		}

		Vector2 currentPos = contentStartPosition + (Vector2)delta;

		return currentPos;
	}
}
