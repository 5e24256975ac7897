// Stand-in for uGUI's layout and scrolling components: keep their settings; nothing is laid out or scrolled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public class HorizontalLayoutGroup : LayoutGroup { }

	public class LayoutElement : UIBehaviour { }

	public static class LayoutRebuilder
	{
		/// <summary>Would lay out layoutRoot at once; there is nothing to lay out.</summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	[RequireComponent(typeof(RectTransform))]
	public class RectMask2D : UIBehaviour { }

	[RequireComponent(typeof(RectTransform))]
	public class AspectRatioFitter : UIBehaviour
	{
		public float aspectRatio { get; set; } = 1f;
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public Vector2 velocity { get; set; }
		public float verticalNormalizedPosition { get; set; }

		public void StopMovement() { velocity = Vector2.zero; }
	}
}
