// Stand-in for Unity's UnityEvent: runs the listeners added in code when invoked (the host adds those that the editor wires); no persistent calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

	public abstract class UnityEventBase
	{
		readonly List<Delegate> listeners = new List<Delegate>();

		/// <summary>Listeners wired in the editor: none exist here.</summary>
		public int GetPersistentEventCount() { return 0; }

		public void SetPersistentListenerState(int index, UnityEventCallState state)
		{
			throw new ArgumentOutOfRangeException(nameof(index));
		}

		public void RemoveAllListeners() { listeners.Clear(); }

		protected void Add(Delegate call) { listeners.Add(call); }
		protected void Remove(Delegate call) { listeners.Remove(call); }

		/// <summary>A copy, so a listener may add or remove listeners while the event runs.</summary>
		protected Delegate[] Listeners() { return listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }

		public void Invoke()
		{
			foreach (UnityAction call in Listeners()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Listeners()) call(arg0);
		}
	}
}
