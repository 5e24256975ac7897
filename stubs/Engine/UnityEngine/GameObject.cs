// Stand-in for Unity's GameObject: a named, tagged, activatable holder of components with a Transform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true, isPrefab;
		internal string sceneName;
		string tag_ = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			isPrefab = prefab;
			Component.constructing = this;
			components.Add(new Transform());
			if (!prefab) { sceneName = SceneManagement.SceneManager.activeSceneName; PlayerLoop.objects.Add(this); }
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is stored here, whereas Unity rejects layers outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws a UnityException when the tag
		/// is not defined in its tag list.
		/// </summary>
		public string tag { get => tag_; set => tag_ = value; }
		public bool CompareTag(string tag) => tag_ == tag;
		public bool activeSelf => activeSelf_;
		public bool activeInHierarchy => !isPrefab && ActiveChain;
		internal bool ActiveChain => activeSelf_ && (transform.parent == null || transform.parent.gameObject.ActiveChain);
		internal bool IsLive => !isPrefab && !destroyed;

		public void SetActive(bool value)
		{
			if (activeSelf_ == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelf_ = value;
			if (activeInHierarchy != was) PlayerLoop.ActiveChanged(this, !was);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes<RequireComponent>(true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			if (componentType.IsInstanceOfType(transform)) return transform;
			Component.constructing = this;
			var c = (Component)Activator.CreateInstance(componentType, true);
			Component.constructing = null;
			c.gameObject = this;
			if (c is Transform nt) { transform.ReplaceWith(nt); return c; }
			components.Add(c);
			if (activeInHierarchy) PlayerLoop.Activate(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && IsAlive(c));
		public T[] GetComponents<T>() => Of<T>(components);

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		Component GetComponentInChildren(Type type, bool includeInactive) =>
			Tree(includeInactive).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && IsAlive(c));
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Of<T>(Tree(includeInactive).SelectMany(g => g.components));
		public T GetComponentInParent<T>()
		{
			var list = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.ActiveChain) list.AddRange(t.gameObject.components);
			return Of<T>(list).FirstOrDefault();
		}
		static T[] Of<T>(IEnumerable<Component> cs) => cs.Where(c => c is T && IsAlive(c)).Cast<T>().ToArray();

		/// <summary>This object and its descendants, depth first; inactive ones skipped unless asked.</summary>
		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
		}

		// ---- finding live, active objects ----
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			if (rooted) parts = parts.Skip(1).ToArray();
			foreach (GameObject go in PlayerLoop.objects.ToArray())
			{
				if (!IsAlive(go) || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform; bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
				if (ok && (!rooted || t.parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// An undefined tag just yields an empty array here, so FindGameObjectWithTag and
		/// FindWithTag give null, whereas Unity throws a UnityException for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			PlayerLoop.objects.Where(g => IsAlive(g) && g.activeInHierarchy && g.tag_ == tag).ToArray();
	}
}
