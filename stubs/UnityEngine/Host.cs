// Stand-in for the Unity player loop: frames of simulated time, messages, coroutines, Invoke, Destroy, scenes, assets,
// and the helper that builds scene objects and prefabs the way Unity's scene data would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Host
	{
		public static TextWriter Out = Console.Out;
		public static float Step = 0.05f;
		public static bool QuitRequested;
		internal static int frame;
		internal static float time;
		internal static int assetDepth;
		internal static List<GameObject> live = new List<GameObject>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static List<Component> deferred;
		static int deferDepth;
		static List<Coroutine> routines = new List<Coroutine>();
		static List<(float due, MonoBehaviour owner, string name)> invokes = new List<(float due, MonoBehaviour owner, string name)>();
		static List<Object> doomed = new List<Object>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string pendingScene;
		static AsyncOperation pendingLoad;

		public static void Scene(string name, Action build) { scenes[name] = build; }
		public static void Asset(string name, Object asset) { assets[name] = asset; }
		internal static Object Asset(string name) { Object a; return assets.TryGetValue(name, out a) ? a : null; }
		public static IEnumerable<GameObject> Roots { get { return live.Where(g => g.transform.parent == null).ToArray(); } }

		public static void Key(KeyCode key) { keys.Add(key); }

		public static void Run(float seconds)
		{
			float end = time + seconds - Step / 2;
			do Frame(); while (time < end && !QuitRequested);
		}

		public static void Frame()
		{
			frame++;
			time += Step;
			RunStarts();
			// FixedUpdate runs exactly once per frame here, unlike Unity, which runs it as many
			// times as its fixed timestep needs. No LateUpdate is sent.
			Broadcast("FixedUpdate");
			Resume(typeof(WaitForFixedUpdate));
			Broadcast("Update");
			foreach (var inv in invokes.Where(i => i.due <= time).ToArray())
			{
				invokes.Remove(inv);
				if (inv.owner != null) Send(inv.owner, inv.name, null);
			}
			Resume(null);
			Resume(typeof(WaitForEndOfFrame));
			keys.Clear();
			RunStarts();
			while (doomed.Count > 0)
			{
				Object[] now = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in now) DestroyNow(o);
			}
			if (pendingScene != null) LoadScene();
		}

		// The app goes to the background (true) and comes back (false).
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		public static void Quit()
		{
			Broadcast("OnApplicationQuit");
			QuitRequested = true;
		}

		// Builds a live scene object with its component; each unset public GameObject or concrete component field gets a
		// child named after the field (fields ending in Prefab get prefab assets), a few levels deep.
		public static T Create<T>(string name, Transform parent = null, Action<T> setup = null, params string[] skip) where T : Component
		{
			BeginDefer();
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			var c = (T)go.AddComponent(typeof(T));
			if (setup != null) setup(c);
			Fill(c, 3, skip);
			EndDefer();
			return c;
		}

		public static T Prefab<T>(string name, Action<T> setup = null, params string[] skip) where T : Component
		{
			assetDepth++;
			try { return Create(name, null, setup, skip); }
			finally { assetDepth--; }
		}

		static void Fill(Component c, int depth, string[] skip)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = f.FieldType;
				if (f.DeclaringType.Namespace == "UnityEngine" || f.IsInitOnly || skip.Contains(f.Name) || f.GetValue(c) != null) continue;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (depth > 0 && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
				{
					bool prefab = f.Name.EndsWith("Prefab");
					if (prefab) assetDepth++;
					var go = new GameObject(f.Name);
					if (!prefab) go.transform.SetParent(c.transform, false);
					object v = go;
					if (t == typeof(Transform)) v = go.transform;
					else if (t != typeof(GameObject))
					{
						Component child = go.AddComponent(t);
						Fill(child, depth - 1, new string[0]);
						v = child;
					}
					if (prefab) assetDepth--;
					f.SetValue(c, v);
				}
			}
		}

		internal static void BeginDefer()
		{
			if (deferDepth++ == 0) deferred = new List<Component>();
		}

		internal static void EndDefer()
		{
			if (--deferDepth > 0) return;
			Component[] all = deferred.ToArray();
			deferred = null;
			foreach (Component c in all) Awaken(c);
		}

		internal static void Awaken(Component c)
		{
			if (c.awake || c.go.asset || c.destroyed) return;
			if (deferred != null) { deferred.Add(c); return; }
			if (!c.go.activeInHierarchy) return;
			c.awake = true;
			Send(c, "Awake", null);
			if (c is Behaviour && ((Behaviour)c).on) Send(c, "OnEnable", null);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.asset) return;
			foreach (Component c in go.components.ToArray())
			{
				if (nowActive) { if (!c.awake) Awaken(c); else if (c is Behaviour && ((Behaviour)c).on) Send(c, "OnEnable", null); }
				else if (c.awake && c is Behaviour)
				{
					if (((Behaviour)c).on) Send(c, "OnDisable", null);
					if (c is MonoBehaviour) StopRoutines((MonoBehaviour)c, null);
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.active) ActiveChanged(child.gameObject, nowActive);
		}

		internal static IEnumerable<Component> Components(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) yield break;
			foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			foreach (Transform child in go.transform.children.ToArray())
				foreach (Component c in Components(child.gameObject, type, includeInactive)) yield return c;
		}

		internal static GameObject Root(Object o)
		{
			Transform t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
			while (t.parent != null) t = t.parent;
			return t.gameObject;
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (GameObject go in live.ToArray())
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour && c.awake && !c.started && ((Behaviour)c).on && go.activeInHierarchy && !c.destroyed)
						{
							c.started = any = true;
							Send(c, "Start", null);
						}
			}
		}

		static void Broadcast(string message, object arg = null)
		{
			foreach (GameObject go in live.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour && c.started && ((Behaviour)c).on && go.activeInHierarchy && !c.destroyed) Send(c, message, arg);
		}

		internal static MethodInfo Method(Type t, string name, int args)
		{
			var key = (t, name, args);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type b = t; b != null && m == null; b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[key] = m;
		}

		// Calls a message by reflection (a one-argument method also takes none); a returned IEnumerator runs as a coroutine.
		internal static bool Send(Component c, string name, object arg)
		{
			MethodInfo m = Method(c.GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? Method(c.GetType(), name, 1) : null);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator) StartRoutine((MonoBehaviour)c, (IEnumerator)r, null);
			}
			catch (TargetInvocationException e) { Exception(e.InnerException); }
			return true;
		}

		internal static void Exception(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Invoke(MonoBehaviour owner, string name, float delay)
		{
			invokes.Add((time + delay, owner, name));
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine, name);
			routines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopRoutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in routines) if (co.owner == (object)owner && (name == null || co.name == name)) co.done = true;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Exception(e); co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine && ((Coroutine)y).done) continue;
				co.wait = y;
				co.from = frame;
				// Waits count simulated time in Step frames, not real time. The half-step margin
				// resumes the coroutine on the frame nearest the due time.
				if (y is WaitForSeconds) co.until = time + ((WaitForSeconds)y).seconds - Step / 2;
				return;
			}
		}

		static void Resume(Type phase)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				object w = co.wait;
				if (co.done || co.owner.destroyed) continue;
				Type kind = w is WaitForFixedUpdate || w is WaitForEndOfFrame ? w.GetType() : null;
				if (kind != phase) continue;
				bool ready = w is Coroutine ? ((Coroutine)w).done : w is WWW ? ((WWW)w).isDone : w is AsyncOperation ? ((AsyncOperation)w).isDone
					: w is WaitForSeconds ? time >= co.until : w is WaitForEndOfFrame || frame > co.from;
				if (ready) Advance(co);
			}
			routines.RemoveAll(co => co.done || co.owner.destroyed);
		}

		internal static void Destroy(Object o)
		{
			if ((object)o != null && !o.destroyed) doomed.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (!(o is GameObject) && !(o is Component)) { o.destroyed = true; return; }
			GameObject go = o as GameObject;
			if (go == null)
			{
				Forget((Component)o);
				((Component)o).go.components.Remove((Component)o);
				return;
			}
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray()) Forget(c);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			go.destroyed = true;
			live.Remove(go);
		}

		static void Forget(Component c)
		{
			if (c.awake && c is Behaviour && ((Behaviour)c).on && c.go.activeInHierarchy) Send(c, "OnDisable", null);
			if (c.awake) Send(c, "OnDestroy", null);
			c.destroyed = true;
			if (c is MonoBehaviour)
			{
				StopRoutines((MonoBehaviour)c, null);
				CancelInvoke((MonoBehaviour)c, null);
			}
		}

		internal static AsyncOperation LoadLevel(string name)
		{
			pendingScene = name;
			return pendingLoad = new AsyncOperation();
		}

		static void LoadScene()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject root in Roots) if (!root.keep) DestroyNow(root);
			Action build;
			if (!scenes.TryGetValue(name, out build)) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else
			{
				BeginDefer();
				build();
				EndDefer();
			}
			pendingLoad.isDone = true;
		}

		internal static string Text(byte[] data)
		{
			string s = Encoding.UTF8.GetString(data);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}
	}

	public sealed class Application
	{
		public static string persistentDataPath { get; set; }
		public static int targetFrameRate { get; set; }
		public static void LoadLevel(string name) { Host.LoadLevel(name); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Host.LoadLevel(levelName); }
		public static void Quit() { Host.Quit(); }
		/// <summary>
		/// Only prints the URL to Host.Out, unlike Unity, which asks the system to open it.
		/// </summary>
		public static void OpenURL(string url) { Host.Out.WriteLine("open: " + url); }
	}

	public class Time
	{
		/// <summary>
		/// time and deltaTime follow the simulated clock and advance exactly Step per frame, unlike
		/// Unity's measured frame times.
		/// </summary>
		public static float time { get { return Host.time; } }
		public static float deltaTime { get { return Host.Step; } }
	}

	public sealed class Screen
	{
		/// <summary>
		/// Always 1280 by 720 here, unlike Unity, which reports the real screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
	}

	public sealed class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Host.keys.Contains(key); }
		/// <summary>
		/// Always Unknown here, unlike Unity, which reports the device's orientation.
		/// </summary>
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
	}

	public sealed class Debug
	{
		/// <summary>
		/// Both write a prefixed line to Host.Out instead of Unity's console.
		/// </summary>
		public static void Log(object message) { Host.Out.WriteLine("log: " + message); }
		public static void LogError(object message) { Host.Out.WriteLine("error: " + message); }
	}

	public sealed class Resources
	{
		public static Object Load(string path)
		{
			Object asset = Host.Asset(path);
			if ((object)asset != null) return asset;
			foreach (string ext in new[] { ".bytes", ".txt", ".json" })
			{
				// Files in a Resources folder beside the program are also found, tried as .bytes,
				// .txt and .json and returned as a TextAsset, unlike Unity, which loads only
				// assets built into the game.
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		/// <summary>
		/// Unloads nothing and is done at once.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	// Nothing is drawn: the host prints the screen as text instead.
	public class GUI
	{
		public static Color color { get; set; }
		/// <summary>
		/// Draws nothing here.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
