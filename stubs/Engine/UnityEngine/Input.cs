// Stand-in for Unity's Input: nothing is pressed or touched unless a host/test presses it with the Set* hooks (not in Unity).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<(KeyCode key, bool press)> pending = new List<(KeyCode, bool)>();
		static Touch[] touches = new Touch[0], pendingTouches;

		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);

		/// <summary>Host/test hook: the key goes down at the next frame and up at the frame after (a tap).</summary>
		public static void SetKeyDown(KeyCode key) { pending.Add((key, true)); pending.Add((key, false)); }
		/// <summary>Host/test hook: from the next frame the key is held (true) or released (false).</summary>
		public static void SetKey(KeyCode key, bool pressed) => pending.Add((key, pressed));
		/// <summary>Host/test hook: a mouse/finger tap with button 0..6 at the next frame.</summary>
		public static void SetMouseButtonDown(int button) => SetKeyDown(KeyCode.Mouse0 + button);
		/// <summary>Host/test hook: the touches seen during the next frame only.</summary>
		public static void SetTouches(params Touch[] next) => pendingTouches = next;

		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			var taken = new HashSet<KeyCode>();
			for (int i = 0; i < pending.Count;)
			{
				(KeyCode key, bool press) = pending[i];
				if (taken.Contains(key)) { i++; continue; }
				taken.Add(key);
				pending.RemoveAt(i);
				if (press && held.Add(key)) down.Add(key);
				else if (!press && held.Remove(key)) up.Add(key);
			}
			touches = pendingTouches ?? new Touch[0];
			pendingTouches = null;
		}

		internal static void Reset()
		{
			held.Clear(); down.Clear(); up.Clear(); pending.Clear();
			touches = new Touch[0]; pendingTouches = null;
			mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}
}
