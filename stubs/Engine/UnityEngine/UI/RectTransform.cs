// Stand-in for Unity's RectTransform: a Transform with a rectangle laid out against its parent's rectangle.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		/// <summary>The pivot's place relative to the reference point between the anchors.</summary>
		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - AnchorReference(); }
			set
			{
				Vector2 p = value + AnchorReference();
				localPosition = new Vector3(p.x, p.y, localPosition.z);
			}
		}

		/// <summary>Size is sizeDelta plus the part of the parent's rectangle between the anchors; the pivot sits at the origin.</summary>
		public Rect rect
		{
			get
			{
				RectTransform p = parent as RectTransform;
				Vector2 size = sizeDelta + (p != null ? p.rect.size * (anchorMax - anchorMin) : Vector2.zero);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin { get { return anchoredPosition - sizeDelta * pivot; } }
		public Vector2 offsetMax { get { return anchoredPosition + sizeDelta * (Vector2.one - pivot); } }

		Vector2 AnchorReference()
		{
			RectTransform p = parent as RectTransform;
			if (p == null) return Vector2.zero;
			Rect r = p.rect;
			Vector2 a = anchorMin + (anchorMax - anchorMin) * pivot;
			return r.position + r.size * a;
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>The screen point in the rectangle's local space, through the camera when one is given.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
