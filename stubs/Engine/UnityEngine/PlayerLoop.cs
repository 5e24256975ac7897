// Host API of the engine stand-in (not in Unity): runs frames in Unity's order and drives the script messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> behaviours = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
		static readonly List<Task> awaited = new List<Task>();
		enum Phase { Update, Fixed, EndOfFrame }

		/// <summary>Raised each frame after MonoBehaviour.Update and the coroutines.</summary>
		public static event Action Updating;
		/// <summary>Raised each frame after LateUpdate.</summary>
		public static event Action LateUpdating;
		/// <summary>Raised after each FixedUpdate step.</summary>
		public static event Action FixedUpdating;
		/// <summary>Longest real wait for a task handed to Await before the next frame starts anyway.</summary>
		public static TimeSpan AwaitTimeout = TimeSpan.FromSeconds(15);

		/// <summary>The next frame starts only once t has ended (or AwaitTimeout passed).</summary>
		public static void Await(Task t) { if (t != null) lock (awaited) awaited.Add(t); }

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) { if (done()) return true; RunFrame(); }
			return done();
		}

		public static void RunFrame()
		{
			Task[] tasks;
			lock (awaited) { tasks = awaited.ToArray(); awaited.Clear(); }
			DateTime deadline = DateTime.UtcNow + AwaitTimeout;
			foreach (Task t in tasks)
				try { TimeSpan left = deadline - DateTime.UtcNow; if (left > TimeSpan.Zero) t.Wait(left); } catch (Exception) { }

			// Each frame adds exactly 0.02 s to unscaled time and 0.02 × timeScale to scaled time,
			// whatever the wall clock does, while Unity measures real elapsed time. For example,
			// after 50 frames unscaledTime is 1.0, and with timeScale 0.5 time has grown by 0.5
			// over them.
			Time.frameCount++;
			Time.unscaledTime_ = Time.frameCount * 0.02;
			Time.time_ += 0.02 * Time.timeScale_;
			Input.BeginFrame();
			SceneManager.RunPendingLoads();
			RunStarts();

			// Fixed steps catch up with scaled time: with timeScale 2 and fixedDeltaTime 0.02,
			// each frame adds 0.04 s, so two steps run. Unlike Unity, no physics is simulated
			// after these steps.
			while (Time.fixedTime_ + (double)(decimal)Time.fixedDeltaTime_ <= Time.time_ + 1e-7)
			{
				Time.fixedTime_ += (double)(decimal)Time.fixedDeltaTime_;
				Time.inFixedStep = true;
				try
				{
					foreach (Component c in behaviours.ToArray()) if (Runs(c)) Call(c, Messages.Of(c.GetType()).FixedUpdate);
					Raise(FixedUpdating);
					Resume(Phase.Fixed);
				}
				finally { Time.inFixedStep = false; }
			}

			foreach (Component c in behaviours.ToArray()) if (Runs(c)) Call(c, Messages.Of(c.GetType()).Update);
			RunInvokes();
			Resume(Phase.Update);
			Raise(Updating);
			foreach (Component c in behaviours.ToArray()) if (Runs(c)) Call(c, Messages.Of(c.GetType()).LateUpdate);
			Raise(LateUpdating);
			RunDestroys();
			Resume(Phase.EndOfFrame);
			RunDestroys();
			behaviours.RemoveAll(c => c.destroyed);
			objects.RemoveAll(g => g.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		static void Raise(Action a)
		{
			if (a == null) return;
			foreach (Action d in a.GetInvocationList().Cast<Action>())
				try { d(); } catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>Destroys every object (silently: no OnDisable/OnDestroy) and clears time, scenes, input, coroutines, prefs cache and the frame events.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			lock (awaited) awaited.Clear();
			Updating = null; LateUpdating = null; FixedUpdating = null;
			Time.Reset();
			SceneManager.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			Random.Reset();
			Resources.Reset();
		}

		/// <summary>Calls a message (e.g. "OnApplicationPause", true) on every script of every active object.</summary>
		public static void SendToAll(string message, params object[] args)
		{
			foreach (GameObject go in objects.ToArray())
				if (Object.IsAlive(go) && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c.enabledState) Send(c, message, args);
		}

		// ---- messages ----
		internal sealed class Messages
		{
			internal MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
			internal bool loops;
			static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
			static readonly Dictionary<(Type, string, int), MethodInfo> found = new Dictionary<(Type, string, int), MethodInfo>();

			internal static Messages Of(Type t)
			{
				if (cache.TryGetValue(t, out Messages m)) return m;
				m = new Messages
				{
					Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
					FixedUpdate = Find(t, "FixedUpdate"), LateUpdate = Find(t, "LateUpdate"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
				};
				m.loops = m.Start != null || m.Update != null || m.FixedUpdate != null || m.LateUpdate != null;
				return cache[t] = m;
			}

			/// <summary>An instance method of that name and parameter count, most derived first, any access.</summary>
			internal static MethodInfo Find(Type t, string name, int argc = 0)
			{
				if (found.TryGetValue((t, name, argc), out MethodInfo mi)) return mi;
				for (Type x = t; mi == null && x != null && x != typeof(Component) && x != typeof(Object); x = x.BaseType)
					mi = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition);
				return found[(t, name, argc)] = mi;
			}
		}

		internal static object Call(Component c, MethodInfo m, object[] args = null)
		{
			if (m == null) return null;
			try { return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}

		internal static void Send(Component c, string message, object[] args)
		{
			if (!Object.IsAlive(c)) return;
			MethodInfo m = Messages.Find(c.GetType(), message, args.Length);
			if (m != null) Call(c, m, args);
		}

		static bool Runs(Component c) => c.started && c.enabledState && !c.destroyed;

		static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (Component c in behaviours.ToArray())
				{
					if (c.started || !c.enabledState || c.destroyed) continue;
					c.started = any = true;
					if (Call(c, Messages.Of(c.GetType()).Start) is IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
						mb.StartCoroutine(e);
				}
			}
		}

		// ---- activation ----
		internal static void Activate(Component c)
		{
			if (c.destroyed || c.gameObject == null || !c.gameObject.activeInHierarchy) return;
			Messages m = Messages.Of(c.GetType());
			if (!c.awoken)
			{
				c.awoken = true;
				if (m.loops) behaviours.Add(c);
				Call(c, m.Awake);
				if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			}
			if (!c.enabledState && (!(c is Behaviour b) || b.enabled)) { c.enabledState = true; Call(c, m.OnEnable); }
		}

		static void Deactivate(Component c)
		{
			if (!c.enabledState) return;
			c.enabledState = false;
			Call(c, Messages.Of(c.GetType()).OnDisable);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || !b.awoken || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Activate(b); else Deactivate(b);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (go.isPrefab || go.destroyed) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!active) Deactivate(c);
				else if (go.activeInHierarchy) Activate(c);
			}
			if (!active) foreach (Component c in go.components) if (c is MonoBehaviour mb) StopCoroutines(mb);
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf_) ActiveChanged(t.gameObject, active);
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time_ + delay));

		static void RunDestroys()
		{
			var due = destroyQueue.Where(d => d.at <= Time.time_ + 1e-7).ToList();
			destroyQueue.RemoveAll(d => d.at <= Time.time_ + 1e-7);
			foreach ((Object obj, double _) in due) if (Object.IsAlive(obj)) DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				List<GameObject> all = go.Tree(true).ToList();
				foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) Deactivate(c);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray()) DestroyComponent(c);
				foreach (GameObject g in all) g.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				Deactivate(c);
				DestroyComponent(c);
				c.gameObject?.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => i.target == mb); }
			if (c.awoken) Call(c, Messages.Of(c.GetType()).OnDestroy);
			c.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.owner == owner) c.Finish(false);
		}

		/// <summary>Runs a coroutine on until it yields something to wait for, or ends.</summary>
		internal static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.Finish(false); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { c.Finish(true); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (y is Coroutine other)
				{
					if (other.done) continue;
					other.waiters.Add(c);
				}
				c.wait = y;
				c.waitFrame = Time.frameCount;
				if (y is WaitForSeconds w) c.waitUntil = Time.time_ + w.seconds;
				return;
			}
		}

		static void Resume(Phase phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (!Object.IsAlive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.Finish(false); continue; }
				bool ready = c.wait switch
				{
					WaitForEndOfFrame _ => phase == Phase.EndOfFrame,
					WaitForFixedUpdate _ => phase == Phase.Fixed,
					_ when phase != Phase.Update => false,
					null => Time.frameCount > c.waitFrame,
					WaitForSeconds _ => Time.frameCount > c.waitFrame && Time.time_ >= c.waitUntil - 1e-7,
					YieldInstruction yi => !yi.Waiting,
					_ => Time.frameCount > c.waitFrame,
				};
				if (ready) { c.wait = null; Step(c); }
			}
		}

		// ---- Invoke ----
		internal sealed class Invocation { internal MonoBehaviour target; internal string method; internal double at; }

		internal static void AddInvoke(MonoBehaviour target, string method, float time) =>
			invokes.Add(new Invocation { target = target, method = method, at = Time.time_ + time });

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!Object.IsAlive(i.target)) { invokes.Remove(i); continue; }
				if (i.at > Time.time_ + 1e-7) continue;
				invokes.Remove(i);
				MethodInfo m = Messages.Find(i.target.GetType(), i.method);
				if (m == null) Debug.LogError($"Trying to Invoke method: {i.target.GetType().Name}.{i.method} couldn't be called.");
				else Call(i.target, m);
			}
		}
	}
}
