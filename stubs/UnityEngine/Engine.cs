// Stand-in for the Unity engine: the frame loop (EngineHost, driven by the host), time, input,
// random numbers, saved preferences, resources, scene loading and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static List<GameObject> roots = new List<GameObject>();
		public static int touchCount;
		public static Action<int> onLoadLevel;

		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static double clock;
		internal static int frame;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool inStep;
		static int pendingLevel = -1;

		// One frame: Start, Update, coroutines, due invokes; then a pending level load
		public static void Step(float dt)
		{
			inStep = true;
			frame++;
			Time.unscaledDeltaTime = dt;
			// Not capped here: a long step gives its full length, while Unity limits deltaTime to
			// Time.maximumDeltaTime.
			Time.deltaTime = dt * Time.timeScale;
			clock += (double)dt * Time.timeScale;
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.live && !b.startCalled)
				{
					b.startCalled = true;
					Call(b.info.start, b);
				}
			}
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.live && b.startCalled)
					Call(b.info.update, b);
			}
			n = coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine co = coroutines[i];
				if (!co.done && !co.stopped && co.ready)
					co.Advance();
			}
			coroutines.RemoveAll(co => co.done || co.stopped);
			if (invokes.Count > 0)
			{
				List<Invocation> due = invokes.FindAll(v => clock >= v.at - 1e-5);
				invokes.RemoveAll(v => due.Contains(v));
				foreach (Invocation v in due)
					if (!v.target.destroyed)
						Call(Find(v.target.GetType(), v.method), v.target);
			}
			Time.frameCount++;
			inStep = false;
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				onLoadLevel?.Invoke(level);
			}
		}

		// Steps until that much game time has passed (real time while the game is paused)
		public static void Run(float seconds)
		{
			const float dt = 0.05f;
			double passed = 0;
			while (passed < seconds - 1e-6)
			{
				Step(dt);
				passed += Time.deltaTime > 0f ? Time.deltaTime : dt;
			}
		}

		// The prefab becomes an asset: out of the scene, never active, answered by Resources.Load
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			prefabs[path] = prefab;
			prefab.transform.Unlink();
			prefab.asset = true;
			prefab.Walk(g => g.components.ForEach(c =>
			{
				if (c is Behaviour b)
					b.live = false;
				if (c is MonoBehaviour m)
					Stop(m);
			}));
		}

		public static void Focus(bool focus)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.gameObject.activeInHierarchy)
					Call(b.info.focus, b, focus);
		}

		// Unloads the scene (OnDestroy on what has awoken) and starts the clock again
		public static void Reset()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.awoken)
					Call(b.info.destroy, b);
				b.destroyed = true;
				b.live = false;
			}
			behaviours.Clear();
			roots.Clear();
			coroutines.Clear();
			invokes.Clear();
			prefabs.Clear();
			Time.timeScale = 1f;
			Time.deltaTime = 0f;
			Time.unscaledDeltaTime = 0f;
			Time.frameCount = 0;
			clock = 0;
			frame = 0;
			touchCount = 0;
			pendingLevel = -1;
		}

		internal static void Stop(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == owner)
					co.stopped = true;
		}

		internal static void LoadLevel(int index)
		{
			if (inStep)
				pendingLevel = index;
			else
				onLoadLevel?.Invoke(index);
		}

		// The instance method of that name with at most one parameter, declared in the type or a base (private too)
		internal static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
			methods[(type, name)] = found;
			return found;
		}

		// Calls as the engine does: an exception is logged and the frame goes on
		internal static void Call(MethodInfo m, object target, object arg = null)
		{
			if (m == null)
				return;
			try
			{
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}
		}

		internal sealed record Invocation(MonoBehaviour target, string method, double at);

		// What the engine finds by reflection on a component type, looked up once per type
		internal sealed class Info
		{
			static Dictionary<Type, Info> infos = new Dictionary<Type, Info>();

			internal MethodInfo awake, start, update, onEnable, onDisable, destroy, focus;
			internal List<FieldInfo> fields = new List<FieldInfo>();

			internal static Info Of(Type type)
			{
				if (infos.TryGetValue(type, out Info info))
					return info;
				info = new Info();
				info.awake = Lifecycle(type, "Awake", 0);
				info.start = Lifecycle(type, "Start", 0);
				info.update = Lifecycle(type, "Update", 0);
				info.onEnable = Lifecycle(type, "OnEnable", 0);
				info.onDisable = Lifecycle(type, "OnDisable", 0);
				info.destroy = Lifecycle(type, "OnDestroy", 0);
				info.focus = Lifecycle(type, "OnApplicationFocus", 1);
				for (Type t = type; t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serialized(f.FieldType))
							info.fields.Add(f);
				infos[type] = info;
				return info;
			}

			static MethodInfo Lifecycle(Type type, string name, int parameters)
			{
				MethodInfo m = Find(type, name);
				return m != null && m.GetParameters().Length == parameters ? m : null;
			}

			// Public, string, enum, struct, engine object, or an array or List<T> of those
			static bool Serialized(Type t)
			{
				if (t.IsArray)
					return t.GetArrayRank() == 1 && Plain(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					return Plain(t.GetGenericArguments()[0]);
				return Plain(t);
			}

			static bool Plain(Type t)
			{
				return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
			}
		}
	}

	public static class Time
	{
		public static float time { get { return (float)EngineHost.clock; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		public static int touchCount { get { return EngineHost.touchCount; } }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed)
		{
			rng = new System.Random(seed);
		}

		// In [0, 1], both ends included
		public static float value { get { return rng.Next(16777217) / 16777216f; } }

		public static int Range(int min, int max)
		{
			return min < max ? rng.Next(min, max) : min;
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Held in memory only, so values vanish when the program ends; Unity writes them to disk.
		/// </summary>
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
		public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { prefs[key] = value; }
	}

	public static class Resources
	{
		// A registered prefab, else a text file under Resources beside the program, else null
		public static T Load<T>(string path) where T : Object
		{
			if (EngineHost.prefabs.TryGetValue(path, out GameObject prefab))
				return prefab as T;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir))
				return null;
			string[] found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*");
			if (found.Length == 0)
				return null;
			return new TextAsset(File.ReadAllText(found[0])) { name = Path.GetFileName(file) } as T;
		}
	}

	public static class Application
	{
		// Asks the host to load the scene anew (after the current frame)
		public static void LoadLevel(int index)
		{
			EngineHost.LoadLevel(index);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}
	}
}
