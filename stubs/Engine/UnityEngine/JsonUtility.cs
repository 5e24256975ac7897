// Stand-in for Unity's JsonUtility on Newtonsoft.Json with Unity's rules: public or [SerializeField] fields of serializable types, no properties, null strings as "", custom classes never null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFields(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			FloatParseHandling = FloatParseHandling.Double,
		};

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sw = new StringWriter();
			using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
				JsonSerializer.Create(settings).Serialize(w, obj);
			return sw.ToString();
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (type == null) throw new ArgumentNullException(nameof(type));
			object o;
			// Newtonsoft also reads a top-level array or primitive, and creates MonoBehaviour or
			// ScriptableObject types through New. Unity throws ArgumentException in both cases.
			try { o = JsonConvert.DeserializeObject(json, type, settings) ?? New(type); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
			Fill(o, 0);
			return o;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			try { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
			Fill(objectToOverwrite, 0);
		}

		/// <summary>As Unity: the parameterless constructor where there is one, else an object with no constructor run.</summary>
		static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

		/// <summary>As Unity's serializer: a field of a custom serializable class is never left null.</summary>
		static void Fill(object o, int depth)
		{
			if (o == null || depth > 7) return;
			foreach (FieldInfo f in UnityFields.Serialized(o.GetType()))
			{
				if (!UnityFields.IsCustomClass(f.FieldType)) continue;
				object v = f.GetValue(o);
				if (v == null && !UnityFields.Recursive(f.FieldType)) f.SetValue(o, v = New(f.FieldType));
				Fill(v, depth + 1);
			}
		}

		sealed class UnityFields : DefaultContractResolver
		{
			static readonly Dictionary<Type, bool> recursive = new Dictionary<Type, bool>();

			internal static IEnumerable<FieldInfo> Serialized(Type t)
			{
				var chain = new List<Type>();
				for (Type x = t; x != null && x != typeof(object) && x != typeof(ValueType); x = x.BaseType) chain.Insert(0, x);
				foreach (Type x in chain)
					foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType))
							yield return f;
			}

			static bool Serializable(Type t)
			{
				if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
				if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
				return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
					&& !(t.Namespace ?? "").StartsWith("System");
			}
			static bool Element(Type e) => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);

			internal static bool IsCustomClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

			/// <summary>Whether the class can contain itself through its fields (then a missing one stays null).</summary>
			internal static bool Recursive(Type t)
			{
				lock (recursive)
				{
					if (recursive.TryGetValue(t, out bool r)) return r;
					var seen = new HashSet<Type>();
					var todo = new Stack<Type>(new[] { t });
					while (todo.Count > 0 && !r)
						foreach (FieldInfo f in Serialized(todo.Pop()))
						{
							if (!IsCustomClass(f.FieldType)) continue;
							if (f.FieldType == t) { r = true; break; }
							if (seen.Add(f.FieldType)) todo.Push(f.FieldType);
						}
					return recursive[t] = r;
				}
			}

			protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Serialized(objectType).Cast<MemberInfo>().ToList();

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				var f = (FieldInfo)member;
				p.Readable = p.Writable = true;
				p.ValueProvider = new NullsAsUnity(f);
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract c = base.CreateObjectContract(objectType);
				c.MemberSerialization = MemberSerialization.Fields;
				if (!objectType.IsValueType && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
					c.DefaultCreator = () => New(objectType);
				return c;
			}
		}

		/// <summary>Writes a null string as "", a null array or list as [] and a null custom class as its defaults, as Unity does.</summary>
		sealed class NullsAsUnity : IValueProvider
		{
			readonly FieldInfo f;
			public NullsAsUnity(FieldInfo f) { this.f = f; }
			public void SetValue(object target, object value) => f.SetValue(target, value);
			public object GetValue(object target)
			{
				object v = f.GetValue(target);
				if (v != null) return v;
				Type t = f.FieldType;
				if (t == typeof(string)) return "";
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				if (typeof(IList).IsAssignableFrom(t)) return Activator.CreateInstance(t);
				if (UnityFields.IsCustomClass(t) && !UnityFields.Recursive(t)) return New(t);
				return null;
			}
		}
	}
}
