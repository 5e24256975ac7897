// Runs the game on the engine stand-in against the stand-in server, as the start does: each test begins
// as a fresh launch (no objects, the game's statics at their first values, an empty data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public static class GameHost
{
	public static readonly GameServer Server = StartServer();

	static GameServer StartServer()
	{
		GameServer server = GameServer.Start(0);
		// Read by ZenririoNetwork's static constructor, so set before any game type is touched.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		return server;
	}

	/// <summary>A fresh launch on a new, empty data folder; the build's scenes are registered.</summary>
	public static void NewLaunch(string dataDir = null)
	{
		PlayerLoop.Reset();
		ResetStatics();
		dataDir ??= NewDir();
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		RabbitNetwork.hostName = Server.BaseUrl;
		HostScenes.RegisterAll();
	}

	/// <summary>Loads Preload, as the player does, and runs frames until done() or the cap.</summary>
	public static bool Boot(Func<bool> done, int maxFrames = 3000)
	{
		SceneManager.LoadScene("Preload");
		return PlayerLoop.RunUntil(done, maxFrames);
	}

	public static bool Run(Func<bool> done, int maxFrames = 3000) => PlayerLoop.RunUntil(done, maxFrames);

	/// <summary>A new, unused data folder path.</summary>
	public static string NewDir() => Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	/// <summary>A player name no other test uses: the prefix and eight hex digits.</summary>
	public static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

	/// <summary>A fresh launch holding what Preload holds but the loader: camera, LevelSettings, a bare "+UIRoot" with its canvas
	/// (unless uiRoot is false: the game loads its own then), what before makes, then InitManager; two frames run.</summary>
	public static void Launch(string dataDir = null, bool uiRoot = true, Action before = null)
	{
		NewLaunch(dataDir);
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("LevelSettings") { tag = TAGS.LEVEL_SETTINGS }.AddComponent<LevelSettings>();
		if (uiRoot)
		{
			var root = new GameObject("+UIRoot");
			root.SetActive(false);
			root.AddComponent<UIRoot>().myCanvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
			root.SetActive(true);
		}
		before?.Invoke();
		new GameObject("+InitManager").AddComponent<InitManager>();
		PlayerLoop.RunFrames(2);
	}

	/// <summary>A new player registered through the network manager, as InputPanel does it, once the start sync is done (it ends by
	/// sending the push token) and the calls after it (device, experience, daily boxes) have ended.</summary>
	public static StateUser Register(string name)
	{
		PreloaderManager.ResetCanContinue();
		bool done = false;
		ZenririoNetworkManager.Instance.Register(name, () => done = true);
		Assert.True(Run(() => done && PreloaderManager.canContinue && AppStateManager.Instance.GetUser().device.notificationsEnabled, 600), "registration and sync");
		PlayerLoop.RunFrames(20);
		return AppStateManager.Instance.GetUser();
	}

	/// <summary>The id of the route on top.</summary>
	public static string Current => Router.Instance.GetCurrentRouteCall()?.routeId;

	/// <summary>Starts a route and runs frames until it is on top.</summary>
	public static void Open(string id, object param = null)
	{
		Router.Instance.StartRoute(id, param);
		Assert.True(Run(() => Current == id, 600), "route " + id);
	}

	static List<(FieldInfo field, object value)> firstValues;

	/// <summary>The game's static fields back to their first values (copied anew), as in a new process.</summary>
	static void ResetStatics()
	{
		if (firstValues == null)
		{
			firstValues = new List<(FieldInfo, object)>();
			// The platform stand-ins (sign-in, billing, push, ads) are part of the process too.
			string[] platform = { "SA.", "Firebase.", "VoxelBusters.", "Ads", "Facebook." };
			Type[] types = typeof(InitManager).Assembly.GetTypes()
				.Concat(typeof(SPFacebook).Assembly.GetTypes().Where(t => t.Namespace == null || platform.Any(p => t.Namespace.StartsWith(p))))
				.Where(t => !t.IsGenericTypeDefinition && !t.Name.StartsWith("<")).ToArray();
			// The closed generic bases too (SingletonBase<T>, SceneSingletonBase<T>, ...): each has its own statics.
			foreach (Type t in types.Concat(types.SelectMany(t => Bases(t))).Distinct())
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) firstValues.Add((f, Copy(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance))));
		}
		foreach ((FieldInfo f, object value) in firstValues) f.SetValue(null, Copy(value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
	}

	static IEnumerable<Type> Bases(Type t)
	{
		for (Type b = t.BaseType; b != null; b = b.BaseType)
			if (b.IsGenericType) yield return b;
	}

	static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

	static object Copy(object o, Dictionary<object, object> seen)
	{
		if (o == null || o is string || o is Type || o is Delegate || o is MemberInfo || o is UnityEngine.Object || o.GetType().IsPrimitive || o.GetType().IsEnum) return o;
		if (seen.TryGetValue(o, out object c)) return c;
		if (o is Array a)
		{
			var b = (Array)a.Clone();
			seen[o] = b;
			if (a.Rank == 1 && !a.GetType().GetElementType().IsPrimitive)
				for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), seen), i);
			return b;
		}
		seen[o] = c = memberwiseClone.Invoke(o, null);
		for (Type t = o.GetType(); t != null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.FieldType.IsPrimitive) f.SetValue(c, Copy(f.GetValue(c), seen));
		return c;
	}
}
