// Stand-in for Unity's SceneManager, Scene and SceneUtility: scenes are names the host registers (with optional content builders); loads happen at the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal readonly string name_, path_;
		internal Scene(string name, string path) { name_ = name; path_ = path; }
		public string name => name_ ?? "";
		public string path => path_ ?? "";
		public int buildIndex => SceneManager.IndexOf(name_);
	}

	public static class SceneManager
	{
		internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";
		static readonly List<(string name, string path, Action build)> registered = new List<(string, string, Action)>();
		static readonly List<string> loaded = new List<string>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, bool unload)> pending = new List<(string, LoadSceneMode, AsyncOperation, bool)>();
		static string active = "", building;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		/// <summary>Host API (not in Unity): the scenes in build order; "Level1" or a path "Assets/Scenes/Level1.unity".</summary>
		public static void RegisterScenes(params string[] namesOrPaths) { foreach (string s in namesOrPaths) RegisterScene(s, null); }
		/// <summary>Host API (not in Unity): a scene whose content is made by build (run when it loads; new objects go into it).</summary>
		public static void RegisterScene(string nameOrPath, Action build)
		{
			string name = Path.GetFileNameWithoutExtension(nameOrPath);
			string path = nameOrPath.EndsWith(".unity") ? nameOrPath : "Assets/Scenes/" + name + ".unity";
			int i = registered.FindIndex(r => r.name == name);
			if (i >= 0) registered[i] = (name, path, build); else registered.Add((name, path, build));
		}

		internal static string activeSceneName => building ?? active;
		internal static int IndexOf(string name) => registered.FindIndex(r => r.name == name);
		static Scene Make(string name)
		{
			if (name == null) return default;
			int i = IndexOf(name);
			return new Scene(name, i >= 0 ? registered[i].path : name == "" ? "" : name);
		}

		public static int sceneCountInBuildSettings => registered.Count;
		public static Scene GetActiveScene() => Make(active);

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Request(NameAt(sceneBuildIndex), mode, sceneBuildIndex.ToString());
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(Resolve(sceneName), mode, sceneName);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Request(Resolve(sceneName), mode, sceneName);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Request(NameAt(sceneBuildIndex), mode, sceneBuildIndex.ToString());
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			string name = Resolve(sceneName);
			// Unloading the last loaded scene goes ahead here, while Unity refuses it and returns
			// null.
			if (name == null || !loaded.Contains(name)) { Debug.LogError("Scene to unload is invalid"); return null; }
			var op = new AsyncOperation();
			pending.Add((name, LoadSceneMode.Additive, op, true));
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);

		internal static string PathAt(int i) => i >= 0 && i < registered.Count ? registered[i].path : "";
		static string NameAt(int i) => i >= 0 && i < registered.Count ? registered[i].name : null;
		static string Resolve(string nameOrPath)
		{
			if (nameOrPath == null) return null;
			int i = registered.FindIndex(r => r.name == nameOrPath || r.path == nameOrPath || r.path == "Assets/" + nameOrPath + ".unity");
			return i >= 0 ? registered[i].name : null;
		}

		static AsyncOperation Request(string name, LoadSceneMode mode, string asked)
		{
			if (name == null)
			{
				Debug.LogError($"Scene '{asked}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
				return null;
			}
			// Progress reads 0.9 from the moment of the request, while Unity's climbs toward 0.9
			// as the scene loads.
			var op = new AsyncOperation { progress = 0.9f };
			pending.Add((name, mode, op, false));
			return op;
		}

		/// <summary>Carries out the loads asked for before this frame (held back while allowSceneActivation is false).</summary>
		internal static void RunPendingLoads()
		{
			while (pending.Count > 0 && pending[0].op.allowSceneActivation)
			{
				(string name, LoadSceneMode mode, AsyncOperation op, bool unload) = pending[0];
				pending.RemoveAt(0);
				if (unload) { Unload(name); op.Complete(); continue; }
				Scene oldActive = GetActiveScene();
				if (mode == LoadSceneMode.Single)
				{
					foreach (string s in loaded.ToArray()) Unload(s);
					Unload(active);
					active = name;
				}
				loaded.Add(name);
				building = name;
				try { registered[IndexOf(name)].build?.Invoke(); }
				catch (Exception e) { Debug.LogException(e); }
				finally { building = null; }
				op.Complete();
				sceneLoaded?.Invoke(Make(name), mode);
				if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(oldActive, GetActiveScene());
			}
		}

		static void Unload(string name)
		{
			foreach (GameObject go in PlayerLoop.objects.ToArray())
				if (Object.IsAlive(go) && go.transform.parent == null && go.sceneName == name) PlayerLoop.DestroyNow(go);
			if (loaded.Remove(name)) sceneUnloaded?.Invoke(Make(name));
			if (active == name && loaded.Count > 0) active = loaded[0];
		}

		/// <summary>Forgets loaded scenes, pending loads and event handlers; the registered scenes stay.</summary>
		internal static void Reset()
		{
			loaded.Clear(); pending.Clear(); active = ""; building = null;
			sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
		}
	}

	public static class SceneUtility
	{
		public static string GetScenePathByBuildIndex(int buildIndex) =>
SceneManager.PathAt(buildIndex);
	}
}
