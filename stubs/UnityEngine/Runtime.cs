// A plain stand-in for the Unity engine (written from the game's callers): Time, Input, Screen, Application, Debug, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static float levelLoad;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad => time - levelLoad;
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		internal static void Advance(float dt)
		{
			frameCount++; unscaledDeltaTime = dt; deltaTime = dt * timeScale;
			time += deltaTime; realtimeSinceStartup += dt;
		}
		internal static void LevelLoaded() => levelLoad = time;
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = levelLoad = 0; frameCount = 0; timeScale = 1f; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Input state set by the host (holds until changed); Down/Up edges are derived at the start of each frame.</summary>
	public static class Input
	{
		static Vector3 mouse, frameMouse;
		static readonly bool[] buttons = new bool[3], now = new bool[3], before = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0], frameTouches = new Touch[0];

		public static void SetMousePosition(Vector3 screenPos) { mouse = screenPos; frameMouse = screenPos; }
		public static void SetMouseButton(int button, bool down) => buttons[button] = down;
		public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; frameTouches = touchList; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetAxis(string name, float value) => axes[name] = value;

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++) { before[i] = now[i]; now[i] = buttons[i]; }
			keysBefore.Clear(); keysBefore.UnionWith(keysNow); keysNow.Clear(); keysNow.UnionWith(keys);
			frameMouse = mouse; frameTouches = touchList;
		}
		internal static void Reset()
		{
			mouse = frameMouse = Vector3.zero;
			for (int i = 0; i < 3; i++) buttons[i] = now[i] = before[i] = false;
			keys.Clear(); keysNow.Clear(); keysBefore.Clear(); axes.Clear();
			touchList = frameTouches = new Touch[0];
		}

		public static Vector3 mousePosition => frameMouse;
		public static bool GetMouseButton(int b) => now[b];
		public static bool GetMouseButtonDown(int b) => now[b] && !before[b];
		public static bool GetMouseButtonUp(int b) => !now[b] && before[b];
		public static bool GetKey(KeyCode k) => keysNow.Contains(k);
		public static bool GetKeyDown(KeyCode k) => keysNow.Contains(k) && !keysBefore.Contains(k);
		static int Button(string name) => name == "Fire1" ? 0 : name == "Fire2" ? 1 : name == "Fire3" ? 2 : throw new ArgumentException("Input Button " + name + " is not setup.");
		public static bool GetButton(string name) => GetMouseButton(Button(name));
		public static bool GetButtonDown(string name) => GetMouseButtonDown(Button(name));
		public static bool GetButtonUp(string name) => GetMouseButtonUp(Button(name));
		/// <summary>
		/// An axis that was never set reads 0 here, whereas Unity throws an ArgumentException for
		/// an axis name not set up.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
		public static int touchCount => frameTouches.Length;
		public static Touch[] touches => (Touch[])frameTouches.Clone();
		public static Touch GetTouch(int index) => frameTouches[index];
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 by 1920 unless the host sets them; in Unity these are read-only and report
		/// the real window or display.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		internal static void Reset() { width = 1080; height = 1920; }
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void Reset() { logMessageReceived = null; quitRequested = false; }
		internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".pairs-solitaire");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		static string assets;
		/// <summary>The Assets folder: GAME_ASSETS_PATH, else the first folder upwards from the working folder (or the program's) holding Assets/Resources.</summary>
		public static string dataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");
				if (!string.IsNullOrEmpty(env)) return env;
				if (assets != null) return assets;
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return assets = Path.Combine(d.FullName, "Assets");
				return assets = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
			}
		}
		/// <summary>
		/// These are fixed answers here, while Unity reports the real platform, editor state,
		/// system language and network state.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>Set when the game asks to quit; the host may stop on it.</summary>
		public static bool quitRequested { get; private set; }
		/// <summary>
		/// Only sets the flag; Unity's Quit shuts the player down.
		/// </summary>
		public static void Quit() => quitRequested = true;
		/// <summary>
		/// Only prints the address to the console; Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
		public static string loadedLevelName => Engine.activeScene;
		public static int loadedLevel => Engine.activeSceneIndex;
		public static void LoadLevel(string name) => Engine.RequestScene(name);
		public static void LoadLevel(int index) => Engine.RequestScene(Engine.SceneName(index) ?? "#" + index);
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here; Unity gives false in non-development player builds.
		/// </summary>
		public static bool isDebugBuild => true;
		static void Write(string s, LogType t, string stack = "")
		{
			Console.WriteLine(t == LogType.Log ? s : t + ": " + s);
			if (t == LogType.Exception) Console.Error.WriteLine(stack);
			Application.Raise(s, stack, t);
		}
		public static void Log(object message) => Write(message?.ToString() ?? "Null", LogType.Log);
		/// <summary>
		/// The context object is dropped; in Unity it links the message to that object in the
		/// Console.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => Write(message?.ToString() ?? "Null", LogType.Warning);
		public static void LogError(object message) => Write(message?.ToString() ?? "Null", LogType.Error);
		public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace ?? "");
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Stand-in";
	}
}
