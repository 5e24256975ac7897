// Stand-in for Unity's Transform: the parent/child tree with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parent_;
		Vector3 localPosition_, localScale_ = Vector3.one;
		Quaternion localRotation_ = Quaternion.identity;

		protected internal Transform() { }

		public Vector3 localPosition { get => localPosition_; set { localPosition_ = value; hasChanged = true; } }
		public Quaternion localRotation { get => localRotation_; set { localRotation_ = value; hasChanged = true; } }
		public Vector3 localScale { get => localScale_; set { localScale_ = value; hasChanged = true; } }
		public bool hasChanged { get; set; }

		public Vector3 position
		{
			get => parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_);
			set => localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parent_ == null ? localRotation_ : parent_.rotation * localRotation_;
			set => localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
		}
		public Vector3 lossyScale => parent_ == null ? localScale_ : Vector3.Scale(parent_.lossyScale, localScale_);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
		static Vector3 Div(Vector3 v, Vector3 s) => new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

		/// <summary>Turns about the object's own axes, as Unity's Space.Self default.</summary>
		public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation_ * Quaternion.Euler(xAngle, yAngle, zAngle);

		// ---- hierarchy ----
		public Transform parent { get => parent_; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t.parent_ != null) t = t.parent_; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == parent_) return;
			for (Transform t = p; t != null; t = t.parent_) if (t == this) { Debug.LogError("Cannot set a Transform as its own ancestor."); return; }
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			string scene = go.sceneName ?? root.gameObject.sceneName;
			parent_?.children.Remove(this);
			parent_ = p;
			if (p != null) { p.children.Add(this); go.sceneName = null; }
			else go.sceneName = scene;
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				localScale = p == null ? scale : Div(scale, p.lossyScale);
			}
			hasChanged = true;
			if (go.activeInHierarchy != wasActive) PlayerLoop.ActiveChanged(go, !wasActive);
		}
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		/// <summary>
		/// A root object gives 0 here, while Unity gives its index among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => parent_ == null ? 0 : parent_.children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here, where Unity would reorder the scene's root
			// objects.
			if (parent_ == null) return;
			List<Transform> list = parent_.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		/// <summary>
		/// This walks a copy of the child list, so children reparented inside the loop are each
		/// still visited; Unity's enumerator reads children by index as it goes.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>Puts another Transform (e.g. a RectTransform) in this one's place on the same object.</summary>
		internal void ReplaceWith(Transform other)
		{
			other.parent_ = parent_;
			other.localPosition_ = localPosition_; other.localRotation_ = localRotation_; other.localScale_ = localScale_;
			if (parent_ != null) parent_.children[parent_.children.IndexOf(this)] = other;
			other.children.AddRange(children);
			foreach (Transform c in children) c.parent_ = other;
			children.Clear(); parent_ = null;
			gameObject.components[0] = other;
			destroyed = true;
		}
		internal void CopyLocal(Transform from, Transform newParent)
		{
			parent_ = newParent; newParent?.children.Add(this);
			localPosition_ = from.localPosition_; localRotation_ = from.localRotation_; localScale_ = from.localScale_;
		}
	}
}
