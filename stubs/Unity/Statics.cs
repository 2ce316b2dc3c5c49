// Stand-ins for Unity's static services (Application, Time, Input, Screen, PlayerPrefs, Debug, Resources) and small
// enums. Holds only what the scripts call; runs headless: Host sets time, input and screen, and reads what was asked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, nothing here reaches a device or disk: OpenURL and LogError only record their
	/// arguments, Log drops its message, and PlayerPrefs.Save writes nothing, so stored values last
	/// only while the process runs.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }
	public enum KeyCode { Escape = 27, C = 99, D = 100 }

	public static class Application
	{
		internal static string pending, loaded;
		internal static bool quit;
		internal static readonly List<string> urls = new List<string>();
		public static int targetFrameRate = -1;
		/// <summary>
		/// Always WindowsPlayer here, whatever the machine.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static void LoadLevel(string name) { pending = name; }
		public static void Quit() { quit = true; }
		public static void OpenURL(string url) { urls.Add(url); }
	}

	public static class Time
	{
		internal static double timeD, realD;
		public static float time { get { return (float)timeD; } }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static float realtimeSinceStartup { get { return (float)realD; } }
		internal static int frameCount;
	}

	public static class Input
	{
		internal static bool button, buttonPrev, buttonDown;
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysPrev = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; internal set; }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		/// <summary>
		/// Always zero here, so no touch input ever arrives.
		/// </summary>
		public static int touchCount { get { return 0; } }
		/// <summary>
		/// Only the left button (0) is tracked; Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Input.button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && buttonDown; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		internal static void Edge()
		{
			buttonDown = button && !buttonPrev;
			buttonPrev = button;
			keysDown.Clear();
			foreach (KeyCode k in keys) if (!keysPrev.Contains(k)) keysDown.Add(k);
			keysPrev.Clear();
			keysPrev.UnionWith(keys);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static int sleepTimeout = -2;
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void Save() { }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}

	public static class Debug
	{
		internal static readonly List<string> errors = new List<string>();
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { }
		public static void LogError(object message) { errors.Add(message + ""); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Host.Find(type, true); }
	}
}
