// Stand-in for Unity's coroutine and yield instruction types; PlayerLoop resumes them in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		/// <summary>For yield instructions of other stand-ins: the coroutine stays suspended while this is true.</summary>
		internal virtual bool Waiting => false;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal object wait;
		internal int waitFrame;
		internal double waitUntil;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; stack.Push(routine); }
		internal override bool Waiting => !done;

		internal void Finish(bool completed)
		{
			if (done) return;
			done = true;
			stack.Clear();
			if (!completed) return;
			foreach (Coroutine w in waiters.ToArray())
				if (!w.done && w.wait == this) { w.wait = null; PlayerLoop.Step(w); }
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double until = -1;
		readonly float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Time.unscaledTime_ + waitTime;
				if (Time.unscaledTime_ < until - 1e-6) return true;
				until = -1;
				return false;
			}
		}
		public override void Reset() => until = -1;
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> completed_;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>Raised when done; a handler added after completion runs at once, as in Unity.</summary>
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value?.Invoke(this); else completed_ += value; }
			remove => completed_ -= value;
		}
		internal override bool Waiting => !isDone;
		/// <summary>Marks the operation done and raises completed (used by the stand-ins that run operations).</summary>
		internal void Complete()
		{
			if (isDone) return;
			progress = 1f; isDone = true;
			Action<AsyncOperation> c = completed_; completed_ = null;
			try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
