// The headless driver: NOT part of Unity's API. It does the Unity player's part for a host (the example, the tests):
// steps frames and calls the scripts' lifecycle methods by reflection, builds scenes through SceneBuilder when a level
// is loaded, holds assets and resources, sets time, pointer, keys and screen, and shows what the game asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(double time, Object obj)> destroyQueue = new List<(double, Object)>();

		public static Action<string> SceneBuilder;
		public static bool QuitAsked { get { return Application.quit; } }
		public static IReadOnlyList<string> OpenedURLs { get { return Application.urls; } }
		public static string LastLevel { get { return Application.loaded; } }
		public static IReadOnlyList<string> Errors { get { return Debug.errors; } }
		public static IReadOnlyList<Texture> Drawn { get { return GUI.drawn; } } // what OnGUI drew in the last frame

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) Kill(go);
			objects.Clear(); destroyQueue.Clear(); Coroutine.running.Clear();
			Resources.assets.Clear(); PlayerPrefs.values.Clear(); Debug.errors.Clear(); GUI.drawn.Clear();
			Time.timeD = Time.realD = 0; Time.deltaTime = 0; Time.timeScale = 1; Time.frameCount = 0;
			Input.button = Input.buttonPrev = Input.buttonDown = false; Input.mousePosition = Vector3.zero;
			Input.keys.Clear(); Input.keysPrev.Clear(); Input.axes.Clear(); Input.keysDown.Clear();
			Application.pending = Application.loaded = null; Application.quit = false; Application.urls.Clear();
			SetScreen(1280, 720);
		}

		public static void MarkAsset(GameObject go)
		{
			go.asset = true;
			foreach (MonoBehaviour mb in Behaviours(go, true)) Coroutine.Stop(mb);
		}
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) MarkAsset(go);
			Resources.assets[path] = asset;
		}
		public static void SetPointer(Vector3 position, bool down) { Input.mousePosition = position; Input.button = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
		public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

		public static void Tap(GameObject go)
		{
			if (!go.Live) return;
			// In this stub, a tapped live object gets OnMouseDown and then OnMouseUp with no
			// collider or ray test, unlike Unity, which sends mouse events only to objects that
			// have a collider under the pointer.
			foreach (MonoBehaviour mb in Behaviours(go, false)) Call(mb, "OnMouseDown");
			foreach (MonoBehaviour mb in Behaviours(go, false)) Call(mb, "OnMouseUp");
		}

		public static void Run(float seconds) { for (double t = 0; t < seconds - 1e-6; t += 1.0 / 30) Frame(); }

		public static void Frame(float realSeconds = 1f / 30)
		{
			Time.frameCount++;
			Time.realD += realSeconds;
			Time.deltaTime = realSeconds * Time.timeScale;
			Time.timeD += Time.deltaTime;
			Input.Edge();
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in Behaviours(null, false))
					if (!mb.started && mb.on && mb.go.Live)
					{
						any = mb.started = true;
						if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
					}
			}
			Each("Update");
			Coroutine.ResumeAll();
			Each("LateUpdate");
			// Engine components such as Animation advance here, after LateUpdate, unlike Unity,
			// which evaluates animation between Update and LateUpdate. As a result, a LateUpdate
			// here still sees the previous frame's animation time.
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.comps.ToArray())
					if (go.Live && !c.destroyed && (!(c is Behaviour b) || b.on)) c.EngineUpdate();
			GUI.drawn.Clear();
			// OnGUI runs once per frame in this stub, unlike Unity, which calls it several times
			// each frame, at least once for layout and once for repaint.
			Each("OnGUI");
			foreach (var d in destroyQueue.ToArray())
				if (d.time <= Time.timeD + 1e-6) { destroyQueue.Remove(d); Kill(d.obj); }
			if (Application.pending != null) { string level = Application.pending; Application.pending = null; Load(level); }
		}

		// Loads a level now, as LoadLevel does at the end of a frame: removes the scene objects not kept by
		// DontDestroyOnLoad, lets SceneBuilder build the level, then wakes what it built (as Unity, once all is set).
		public static void Load(string level)
		{
			Application.loaded = level;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.p == null && !go.asset && !go.keep) Kill(go);
			int first = objects.Count;
			building = true;
			try { SceneBuilder?.Invoke(level); }
			finally { building = false; }
			foreach (GameObject go in objects.GetRange(first, objects.Count - first))
				if (go.transform.p == null && go.Live) WakeTree(go);
		}
		static bool building;

		static void Each(string method)
		{
			foreach (MonoBehaviour mb in Behaviours(null, false))
				if (mb.started && mb.on && !mb.destroyed && mb.go.Live) Call(mb, method);
		}

		// The live behaviours of one object and its children (or of the whole scene), in order.
		static List<MonoBehaviour> Behaviours(GameObject root, bool tree)
		{
			var r = new List<MonoBehaviour>();
			foreach (GameObject go in root == null ? objects : new List<GameObject> { root })
			{
				if (root == null && !go.Live) continue;
				foreach (Component c in go.comps) if (c is MonoBehaviour mb) r.Add(mb);
				if (tree) foreach (Transform k in go.transform.kids) r.AddRange(Behaviours(k.gameObject, true));
			}
			return r;
		}

		internal static void Wake(Component c)
		{
			if (building || !(c is MonoBehaviour mb)) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.on && !mb.destroyed && mb.go.Live) Call(mb, "OnEnable");
		}
		internal static void WakeTree(GameObject go)
		{
			if (building) return;
			foreach (Component c in go.comps.ToArray()) if (!c.destroyed && go.Live) Wake(c);
			foreach (Transform k in go.transform.kids.ToArray()) if (k.gameObject.self) WakeTree(k.gameObject);
		}
		internal static void SleepTree(GameObject go)
		{
			foreach (Component c in go.comps.ToArray())
				if (c is MonoBehaviour mb) { Coroutine.Stop(mb); if (mb.awoken && mb.on) Call(mb, "OnDisable"); }
			foreach (Transform k in go.transform.kids.ToArray()) if (k.gameObject.self) SleepTree(k.gameObject);
		}

		internal static void Kill(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				foreach (Transform k in go.transform.kids.ToArray()) Kill(k.gameObject);
				foreach (Component c in go.comps.ToArray()) if (!(c is Transform)) Kill(c);
				go.transform.Attach(null);
				go.transform.destroyed = go.destroyed = true;
				objects.Remove(go);
			}
			else if (o is Component c)
			{
				if (c is Transform) return;
				if (c is MonoBehaviour mb)
				{
					Coroutine.Stop(mb);
					// OnDestroy is called here only when the object is live at that moment, unlike
					// Unity, which also calls it on a destroyed object that was active before but
					// is inactive now.
					if (mb.awoken && c.go.Live) { if (mb.on) Call(mb, "OnDisable"); Call(mb, "OnDestroy"); }
				}
				c.go.comps.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		internal static Object[] Find(Type type, bool inactive)
		{
			var r = new List<Object>();
			foreach (GameObject go in objects)
			{
				if (go.destroyed || go.IsAsset || !inactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (Component c in go.comps) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			Array a = Array.CreateInstance(type, r.Count);
			for (int i = 0; i < r.Count; i++) a.SetValue(r[i], i);
			return (Object[])a;
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && x.GetParameters().Length == args) { m = x; break; }
			return methods[(type, name, args)] = m;
		}

		internal static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method(mb.GetType(), name, 0);
			return m?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (MonoBehaviour mb in go.Live ? Behaviours(go, false) : new List<MonoBehaviour>())
			{
				int n = value != null ? 1 : 0;
				MethodInfo m = Method(mb.GetType(), name, n) ?? Method(mb.GetType(), name, 1 - n);
				if (m == null || mb.destroyed) continue;
				found = true;
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					Type p = m.GetParameters()[0].ParameterType;
					object v = value == null ? (p.IsValueType ? Activator.CreateInstance(p) : null)
						: !p.IsInstanceOfType(value) && value is IConvertible && p.IsPrimitive ? Convert.ChangeType(value, p, CultureInfo.InvariantCulture) : value;
					args = new[] { v };
				}
				if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e && go.Live) mb.StartCoroutine(e);
			}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
