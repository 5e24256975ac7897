// Part of the Object stand-in: Instantiate copies an object, its children and its components' fields (references inside the copied tree remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Clone
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Make(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? pose)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Type t = original.GetType();
				var o = (Object)New(t);
				map[original] = o;
				CopyFields(original, o, t, typeof(Object), map);
				o.name = original.name + "(Clone)";
				return o;
			}

			var pairs = new List<(Component, Component)>();
			GameObject copy = CopyTree(src, null, map, pairs);
			foreach ((Component s, Component d) in pairs)
			{
				CopyFields(s, d, s.GetType(), s is Transform ? typeof(Transform) : typeof(Component), map);
				if (d is MonoBehaviour) Deserialized(d);
			}
			copy.name = src.name + "(Clone)";
			Transform ct = copy.transform, st = src.transform;
			if (pose != null) { ct.SetParent(parent, false); ct.position = pose.Value.position; ct.rotation = pose.Value.rotation; }
			else if (parent != null && !worldSpace) ct.SetParent(parent, false);
			else
			{
				ct.position = st.position; ct.rotation = st.rotation; ct.localScale = st.lossyScale;
				if (parent != null) ct.SetParent(parent, true);
			}
			if (copy.activeInHierarchy) PlayerLoop.ActiveChanged(copy, true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name, false) { activeSelf_ = src.activeSelf_, tag = src.tag, layer = src.layer };
			map[src] = go;
			foreach (Component s in src.components)
			{
				if (!Object.IsAlive(s)) continue;
				Component d;
				if (s is Transform)
				{
					d = go.transform;
					if (s.GetType() != typeof(Transform)) { Component.constructing = go; var nt = (Transform)New(s.GetType()); nt.gameObject = go; go.transform.ReplaceWith(nt); d = nt; }
					((Transform)d).CopyLocal((Transform)s, parent);
				}
				else
				{
					Component.constructing = go;
					d = (Component)New(s.GetType());
					d.gameObject = go;
					go.components.Add(d);
				}
				Component.constructing = null;
				map[s] = d;
				pairs.Add((s, d));
			}
			if (parent != null) go.sceneName = null;
			foreach (Transform child in src.transform.children.ToArray())
				CopyTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		/// <summary>As Unity's serializer leaves a copy: an empty serialized field of a [Serializable] class or a List gets a new one.</summary>
		static void Deserialized(Component c)
		{
			for (Type x = c.GetType(); x != typeof(MonoBehaviour); x = x.BaseType)
				foreach (FieldInfo f in x.GetFields(Fields))
				{
					Type t = f.FieldType;
					if (f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
						&& (t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) : t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")))
						f.SetValue(c, New(t));
				}
		}

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		/// <summary>
		/// Every instance field is copied, private or public, serialized or not, whereas Unity's
		/// Instantiate carries over only serialized fields.
		/// </summary>
		static void CopyFields(object from, object to, Type t, Type stopAt, Dictionary<object, object> map)
		{
			for (Type x = t; x != null && x != stopAt && x != typeof(object); x = x.BaseType)
				foreach (FieldInfo f in x.GetFields(Fields))
					f.SetValue(to, Value(f.GetValue(from), map));
		}

		/// <summary>A call on an object of the copied tree (or a closure over such objects) calls its copy, as Unity remaps the targets
		/// of an event's persistent calls.</summary>
		static Delegate Listener(Delegate d, Dictionary<object, object> map)
		{
			object target = d.Target == null || d.GetInvocationList().Length > 1 ? null : Closure(d.Target, map);
			return target == null ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
		}

		/// <summary>The copy of an object of the tree, or of a closure (or closures nested in it) that holds one; else null.</summary>
		static object Closure(object o, Dictionary<object, object> map)
		{
			if (map.TryGetValue(o, out object copy)) return copy;
			if (!o.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) return null;
			FieldInfo[] fields = o.GetType().GetFields(Fields);
			object[] values = fields.Select(f => f.GetValue(o) is object x && !x.GetType().IsValueType ? Closure(x, map) : null).ToArray();
			if (values.All(v => v == null)) return null;
			map[o] = copy = RuntimeHelpers.GetUninitializedObject(o.GetType());
			for (int i = 0; i < fields.Length; i++) fields[i].SetValue(copy, values[i] ?? fields[i].GetValue(o));
			return copy;
		}

		/// <summary>Objects inside the copied tree map to their copies; lists, arrays and [Serializable] classes are copied; the rest is shared.</summary>
		static object Value(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out object m)) return m;
			Type t = v.GetType();
			// Unity's serializer does not copy plain C# delegate fields, so a clone there holds
			// null; here they are kept and pointed at the copy where possible.
			if (v is Delegate d) return Listener(d, map);
			if (v is Object || t.IsValueType || v is string || v is Type || v is MemberInfo) return v;
			if (v is Array a)
			{
				Type et = t.GetElementType();
				if (et.IsPrimitive || et == typeof(string)) return a.Clone();
				Array na = Array.CreateInstance(et, a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object item in (IList)v) nl.Add(Value(item, map));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
			{
				object o = RuntimeHelpers.GetUninitializedObject(t);
				// The copy is registered before its fields are filled, so an instance shared by
				// two fields, or one that refers back to itself, stays shared in the clone;
				// Unity's serializer writes such classes inline, giving each field its own
				// instance.
				map[v] = o;
				CopyFields(v, o, t, typeof(object), map);
				return o;
			}
			return v;
		}
	}
}
