// Stand-in for Unity's PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		static Store store;
		static string loadedFrom;

		/// <summary>
		/// Unity keeps prefs in platform storage, such as the registry on Windows and a plist on
		/// macOS, but this stub keeps them in a single JSON file.
		/// </summary>
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		/// <summary>The values of the current data folder; read again whenever the folder changes.</summary>
		static Store Data
		{
			get
			{
				string file = FilePath;
				if (store == null || file != loadedFrom)
				{
					loadedFrom = file;
					store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
				}
				return store;
			}
		}

		static void Write() => File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(store, Formatting.Indented));
		static void Set<T>(Dictionary<string, T> d, string key, T value)
		{
			Store s = Data;
			s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key);
			d[key] = value;
			// Each change is written to disk at once, while Unity holds changes in memory until
			// Save or quit.
			Write();
		}

		public static void SetInt(string key, int value) => Set(Data.ints, key, value);
		public static void SetFloat(string key, float value) => Set(Data.floats, key, value);
		public static void SetString(string key, string value) => Set(Data.strings, key, value ?? "");
		public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static int GetInt(string key) => GetInt(key, 0);
		public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static bool HasKey(string key) { Store s = Data; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); }
		public static void DeleteKey(string key)
		{
			Store s = Data;
			if (s.ints.Remove(key) | s.floats.Remove(key) | s.strings.Remove(key)) Write();
		}
		public static void DeleteAll() { Store s = Data; s.ints.Clear(); s.floats.Clear(); s.strings.Clear(); Write(); }
		public static void Save() { _ = Data; Write(); }

		/// <summary>Forgets the values held in memory; the next call reads the file again.</summary>
		internal static void Reset() { store = null; loadedFrom = null; }
	}
}
