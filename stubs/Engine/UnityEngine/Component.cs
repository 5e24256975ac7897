// Stand-in for Unity's Component and Behaviour: parts attached to a GameObject; lookups forward to the GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject constructing;
		GameObject gameObject_;
		internal bool awoken, started, enabledState;

		/// <summary>
		/// Unity makes components only through AddComponent; here the owner comes from the
		/// thread-static constructing, which the caller sets just before construction and the
		/// constructor clears.
		/// </summary>
		public Component() { gameObject_ = constructing; constructing = null; }

		public GameObject gameObject { get => gameObject_; internal set => gameObject_ = value; }
		public Transform transform => gameObject_?.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public bool CompareTag(string tag) => gameObject.CompareTag(tag);

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		bool enabled_ = true;
		/// <summary>Switching it raises OnEnable/OnDisable on a live, active object as Unity does.</summary>
		public bool enabled
		{
			get => enabled_;
			set { if (enabled_ == value) return; enabled_ = value; PlayerLoop.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled => enabled_ && enabledState && IsAlive(this);
	}
}
