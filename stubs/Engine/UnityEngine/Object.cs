// Stand-in for Unity's Object: identity, names, destroy-equals-null, Destroy/Instantiate/Find helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		readonly int instanceId = --nextId;
		string name_;
		internal bool destroyed;

		public string name
		{
			get => this is Component c ? c.gameObject?.name_ : name_;
			set { if (this is Component c) { if (c.gameObject != null) c.gameObject.name_ = value; } else name_ = value; }
		}
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => instanceId;
		public override int GetHashCode() => instanceId;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
		public override string ToString() => IsAlive(this) ? $"{name} ({GetType().FullName})" : "null";

		internal static bool IsAlive(Object o) => (object)o != null && !o.destroyed;
		public static bool operator ==(Object x, Object y)
		{
			bool ax = IsAlive(x), ay = IsAlive(y);
			return !ax && !ay || ax && ay && ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => IsAlive(exists);

		// ---- destruction ----
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			PlayerLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			PlayerLoop.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!IsAlive(go)) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.sceneName = SceneManagement.SceneManager.DontDestroyOnLoadScene;
		}

		// ---- instantiation ----
		public static Object Instantiate(Object original) => Clone.Make(original, null, false, null);
		public static Object Instantiate(Object original, Transform parent) => Clone.Make(original, parent, false, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone.Make(original, parent, instantiateInWorldSpace, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone.Make(original, null, true, (position, rotation));
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone.Make(original, parent, true, (position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Clone.Make(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone.Make(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone.Make(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone.Make(original, null, true, (position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone.Make(original, parent, true, (position, rotation));

		// ---- finding (live, active scene objects only) ----
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		/// <summary>
		/// Gives the first match in the order objects were registered, with a GameObject ahead of
		/// its own components; Unity promises no particular order.
		/// </summary>
		public static Object FindObjectOfType(Type type) => Found(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Found(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => Found(type).ToArray();
		static IEnumerable<Object> Found(Type type)
		{
			foreach (GameObject go in PlayerLoop.objects.ToArray())
			{
				if (!IsAlive(go) || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (IsAlive(c) && type.IsInstanceOfType(c)) yield return c;
			}
		}
	}
}
