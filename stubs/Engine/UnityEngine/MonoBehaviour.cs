// Stand-in for Unity's MonoBehaviour: coroutines, Invoke and print; the messages (Awake, Update, ...) are driven by PlayerLoop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!IsAlive(this) || gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			return PlayerLoop.Start(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Finish(false); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in PlayerLoop.coroutines.ToArray()) if (c.owner == this && c.routine == routine) c.Finish(false);
		}
		public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);

		public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time);

		public static void print(object message) => Debug.Log(message);
	}
}
