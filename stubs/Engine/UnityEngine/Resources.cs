// Stand-in for Unity's Resources and TextAsset: text files from the Resources folder beside the program; prefabs the host registers; other assets load as blank prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] bytes_;
		public TextAsset() : this("") { }
		public TextAsset(string text) { bytes_ = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { bytes_ = bytes; }
		public string text => Encoding.UTF8.GetString(bytes_).TrimStart('\uFEFF');
	}

	public sealed class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<string, Func<Object>> registered = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		/// <summary>Host API (not in Unity): the prefab at that path, made by build on its first load, as AssetBundleManager.RegisterAsset's;
		/// a load for a component type gives the prefab's component of that type.</summary>
		public static void Register(string path, Func<Object> build) => registered[path] = build;

		/// <summary>The folder Resources beside the running program.</summary>
		public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (loaded.TryGetValue((path, systemTypeInstance), out Object o) && Object.IsAlive(o)) return o;
			if (registered.TryGetValue(path, out Func<Object> build))
			{
				if (!prefabs.TryGetValue(path, out Object p) || !Object.IsAlive(p)) prefabs[path] = p = Prefab(build());
				return p is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance) ? g.GetComponent(systemTypeInstance) : systemTypeInstance.IsInstanceOfType(p) ? p : null;
			}
			string file = FindFile(path);
			if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) o = Text(file);
			else if (systemTypeInstance == typeof(TextAsset)) return null;
			else o = Blank(path, systemTypeInstance);
			if (o != null) loaded[(path, systemTypeInstance)] = o;
			return o;
		}

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return new Object[0];
			string dir = Path.Combine(Folder, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(Text).ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

		static string FindFile(string path)
		{
			string full = Path.Combine(Folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
		}

		static TextAsset Text(string file) => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };

		/// <summary>An asset that is not in the repository: a prefab GameObject named after the path (carrying the component asked for), or a blank asset of the type.</summary>
		internal static Object Blank(string path, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(path ?? "");
			if (type == typeof(Object) || type == typeof(GameObject)) return new GameObject(name, true);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				var go = new GameObject(name, true);
				return type == typeof(Transform) ? go.transform : go.AddComponent(type);
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		/// <summary>Takes a built object tree out of the scene: an active prefab, as an asset is.</summary>
		internal static Object Prefab(Object o)
		{
			if (o is GameObject root)
			{
				foreach (GameObject g in root.Tree(true).ToList()) { g.isPrefab = true; g.sceneName = null; PlayerLoop.objects.Remove(g); }
				root.activeSelf_ = true;
			}
			return o;
		}

		internal static void Reset() { loaded.Clear(); prefabs.Clear(); }
	}
}
