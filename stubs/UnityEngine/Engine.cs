// Stand-in for the game engine's player loop, coroutines and scene manager. The host (the example
// program or a test) builds the scenes in code, registers them by name and plays the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Frame runs one fixed-length tick in this order: pending async loads, Start for unstarted
	/// live behaviours, Rigidbody2D.Step, FixedUpdate, Update, coroutines, deferred actions,
	/// callbacks posted to the main-thread context, OnGUI and due destroys. Each coroutine keeps a
	/// stack of nested enumerators and a wait object, which Ready checks each frame. Activate
	/// builds a scene by running its registered builder while new objects are routed to that scene,
	/// then awakens the scene's objects in creation order.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double resumeAt;
		internal long yieldFrame;
		internal bool done;
	}

	/// <summary>What the host (example program or test) uses to drive the stand-in engine.</summary>
	public static class Host
	{
		public static bool quitRequested;

		/// <summary>Registers the code that builds a scene, as the scene file would; "*" builds every scene that has no builder of its own.</summary>
		public static void RegisterScene(string name, Action build) { Engine.builders[name] = build; }

		/// <summary>An object outside every scene, as a prefab asset is: not found, not updated.</summary>
		public static GameObject Prefab(string name) { return new GameObject(name, null); }

		public static void Frame() { Engine.Frame(); }

		public static void Play(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !quitRequested; i++)
				Engine.Frame();
		}

		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
		public static void Focus(bool hasFocus) { Engine.Broadcast("OnApplicationFocus", hasFocus); }
		public static void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

		/// <summary>Unloads every scene and forgets pending work, so that a test starts clean.</summary>
		public static void Reset()
		{
			foreach (Scene.Data s in Engine.loaded.ToList())
				Engine.Unload(s);
			Engine.pendingLoads.Clear();
			Engine.coroutines.Clear();
			Engine.destroys.Clear();
			Engine.later.Clear();
			Engine.mainThread.posted.Clear();
			Engine.active = null;
			quitRequested = false;
		}
	}

	internal static class Engine
	{
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<Scene.Data> loaded = new List<Scene.Data>();
		internal static readonly List<(AsyncOperation op, string name, LoadSceneMode mode)> pendingLoads = new List<(AsyncOperation, string, LoadSceneMode)>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(Object target, double due)> destroys = new List<(Object, double)>();
		internal static Scene.Data active, building;
		internal static long frame;
		internal static double time;
		private static long serial;
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static readonly List<(long frame, Action action)> later = new List<(long, Action)>();

		internal static void NextFrame(Action action) { later.Add((frame + 1, action)); }

		/// <summary>The main thread's context, as the engine has one: what other threads post to it runs in the next frame.</summary>
		internal sealed class MainThread : SynchronizationContext
		{
			internal readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
			public override void Post(SendOrPostCallback d, object state) { posted.Enqueue((d, state)); }
		}

		internal static readonly MainThread mainThread = new MainThread();

		internal static long NextSerial() { return ++serial; }
		internal static Scene.Data SceneForNew() { return building ?? active; }
		internal static void Register(GameObject go) { objects.Add(go); }

		internal static bool IsLive(GameObject go)
		{
			Scene.Data s = go.Scene;
			return !go.destroyed && s != null && s.loaded && go.activeInHierarchy;
		}

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(IsLive).ToList(); }

		private static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToList())
				if (IsLive(go))
					foreach (Component c in go.components.ToList())
						if (c is MonoBehaviour mb && mb.enabled && mb.awakened && !mb.destroyed)
							list.Add(mb);
			return list;
		}

		internal static void AwakeTree(GameObject go)
		{
			if (!IsLive(go))
				return;
			foreach (Component c in go.components.ToList())
				AwakeComponent(c);
			foreach (Transform child in go.transform.children.ToList())
				AwakeTree(child.gameObject);
		}

		internal static void AwakeComponent(Component c)
		{
			if (c.awakened)
				return;
			c.awakened = true;
			if (c is MonoBehaviour mb)
			{
				Call(mb, "Awake");
				if (mb.enabled && !mb.destroyed)
				{
					mb.enabledCalled = true;
					Call(mb, "OnEnable");
				}
			}
		}

		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			Type t = mb.GetType();
			if (!methods.TryGetValue((t, name), out MethodInfo m))
			{
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					args.Select(a => a.GetType()).ToArray(), null);
				methods[(t, name)] = m;
			}
			if (m == null)
				return;
			try
			{
				m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static void Broadcast(string name, params object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours())
				Call(mb, name, args);
		}

		internal static void Frame()
		{
			SynchronizationContext.SetSynchronizationContext(mainThread);
			frame++;
			time += Time.deltaTime;
			ProcessLoads();
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && !mb.destroyed)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			Rigidbody2D.Step();
			// Behaviours added after Start are not started, so one list serves the frame's phases.
			List<MonoBehaviour> live = Behaviours();
			// FixedUpdate runs exactly once per frame, where Unity runs it zero or more times on a
			// fixed timestep; LateUpdate is never called here.
			foreach (MonoBehaviour mb in live)
				if (mb.started && mb.enabled && IsLive(mb.gameObject))
					Call(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in live)
				if (mb.started && mb.enabled && IsLive(mb.gameObject))
					Call(mb, "Update");
			Input.pressed.Clear();
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && Ready(c))
					Advance(c);
			coroutines.RemoveAll(c => c.done);
			foreach (var l in later.Where(l => l.frame <= frame).ToList())
			{
				later.Remove(l);
				l.action();
			}
			while (mainThread.posted.TryDequeue(out var p))
			{
				try
				{
					p.callback(p.state);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			foreach (MonoBehaviour mb in live)
				if (mb.started && mb.enabled && IsLive(mb.gameObject))
					Call(mb, "OnGUI");
			foreach (var d in destroys.ToList())
				if (d.due <= time + 1e-6)
				{
					destroys.Remove(d);
					DestroyNow(d.target);
				}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		private static bool Ready(Coroutine c)
		{
			if (c.owner.destroyed || !IsLive(c.owner.gameObject))
			{
				c.done = true;
				return false;
			}
			if (c.yieldFrame == frame)
				return false;
			switch (c.wait)
			{
				case WaitForSeconds _: return time + 1e-6 >= c.resumeAt;
				case WWW w: w.WaitUntilDone(); return true;
				case AsyncOperation op: return op.isDone;
				case Coroutine other: return other.done;
				default: return true;
			}
		}

		private static void Advance(Coroutine c)
		{
			while (true)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					c.done = true;
					Debug.LogException(e);
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						c.done = true;
						return;
					}
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.wait = top.Current;
				c.yieldFrame = frame;
				if (c.wait is WaitForSeconds w)
					c.resumeAt = time + w.seconds;
				return;
			}
		}

		internal static void ScheduleDestroy(Object o, float delay) { destroys.Add((o, time + delay)); }

		internal static void DestroyNow(Object o)
		{
			if (o == null)
				return;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList())
					DestroyComponent(c);
				go.transform.SetParent(null, false);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
		}

		private static void DestroyComponent(Component c)
		{
			// OnDestroy here needs enabledCalled and a live object, where Unity calls it for any
			// behaviour whose object was once active, even if the behaviour is disabled.
			if (c is MonoBehaviour mb && mb.enabledCalled && IsLive(mb.gameObject))
			{
				Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		private static void ProcessLoads()
		{
			foreach (var load in pendingLoads.ToList())
			{
				load.op.progress = Math.Min(0.9f, load.op.progress + 0.1f);
				if (load.op.progress >= 0.9f && load.op.allowSceneActivation)
				{
					pendingLoads.Remove(load);
					Activate(load.name, load.mode);
					load.op.progress = 1;
					load.op.isDone = true;
				}
			}
		}

		internal static Scene.Data Activate(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (Scene.Data s in loaded.ToList())
					Unload(s);
			var data = new Scene.Data { name = name };
			building = data;
			try
			{
				(builders.TryGetValue(name, out Action build) ? build : builders["*"])();
			}
			finally
			{
				building = null;
			}
			data.loaded = true;
			loaded.Add(data);
			if (mode == LoadSceneMode.Single || active == null)
				active = data;
			foreach (GameObject go in objects.Where(g => g.Scene == data).OrderBy(g => g.serial).ToList())
				if (IsLive(go))
					foreach (Component c in go.components.ToList())
						AwakeComponent(c);
			return data;
		}

		internal static void Unload(Scene.Data s)
		{
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && g.scene == s).ToList())
				DestroyNow(go);
			s.loaded = false;
			loaded.Remove(s);
			if (active == s)
				active = loaded.FirstOrDefault();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal class Data
		{
			public string name;
			public bool loaded;
		}

		internal Data data;
		public string name { get { return data?.name; } }
		public bool isLoaded { get { return data != null && data.loaded; } }
	}

	public static class SceneManager
	{
		/// <summary>
		/// Loads at once, where Unity finishes the load in the next frame.
		/// </summary>
		public static void LoadScene(string sceneName) { Engine.Activate(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			Engine.pendingLoads.Add((op, sceneName, mode));
			return op;
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene { data = Engine.loaded.FirstOrDefault(s => s.name == name) };
		}

		public static bool SetActiveScene(Scene scene)
		{
			// Sets the active scene even when it is not loaded, where Unity returns false and
			// keeps the current one.
			Engine.active = scene.data;
			return scene.isLoaded;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			// Unloads at once, where Unity unloads over later frames.
			foreach (Scene.Data s in Engine.loaded.Where(s => s.name == sceneName).ToList())
				Engine.Unload(s);
			return new AsyncOperation { isDone = true, progress = 1 };
		}
	}
}
