// Stand-in for Unity's EventSystem and event data: the event system processes no input here; events are sent with ExecuteEvents.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		/// <summary>Would poll the input modules each frame; there are none.</summary>
		protected virtual void Update() { }
	}

	public abstract class AbstractEventData
	{
		public bool used { get; private set; }
		public virtual void Use() { used = true; }
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Camera pressEventCamera { get; set; }
		public bool dragging { get; set; }
		public int clickCount { get; set; }
	}
}
