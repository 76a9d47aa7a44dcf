// Stand-in for the game engine's static services (UnityEngine): time, screen, input, logging,
// level loading, audio listener, saved prefs (kept in memory), immediate-mode GUI and gizmos.
using System.Collections.Generic;

namespace UnityEngine {

	public static class Time {
		public static float time, deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
		public static int frameCount;
		internal static void Reset() { time = 0; deltaTime = 0; fixedDeltaTime = 0.02f; timeScale = 1; }
	}

	public static class Screen {
		/// <summary>
		/// A fixed size, unlike Unity, which reports the real screen.
		/// </summary>
		public static int width = 1920, height = 1080;
	}

	public enum KeyCode { None, Escape }

	public static class Input {
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<string> heldLastFrame = new HashSet<string>();

		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
		public static bool GetButton(string name) => buttons.TryGetValue(name, out bool v) && v;
		public static bool GetButtonDown(string name) => GetButton(name) && !heldLastFrame.Contains(name);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

		internal static void EndFrame() {
			keysDown.Clear();
			heldLastFrame.Clear();
			foreach (var b in buttons) if (b.Value) heldLastFrame.Add(b.Key);
		}

		internal static void Reset() { axes.Clear(); buttons.Clear(); keysDown.Clear(); heldLastFrame.Clear(); }
	}

	public static class Debug {
		public static void Log(object message) => System.Console.WriteLine(message);
	}

	public static class Application {
		public static int loadedLevel => Host.LevelIndex(Host.loadedLevel);
		public static string loadedLevelName => Host.loadedLevel;
		public static void LoadLevel(string name) => Host.RequestLoad(name);
		public static void LoadLevel(int index) => Host.RequestLoad(Host.LevelName(index));
		public static AsyncOperation LoadLevelAsync(string name) => Host.RequestLoad(name);
		public static void Quit() => Host.quitRequested = true;
	}

	public class AsyncOperation {
		public bool isDone { get; internal set; }
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class AudioListener {
		public static bool pause;
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Prefs are held only in memory and vanish when the process ends, unlike Unity, which
		/// saves them to disk.
		/// </summary>
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static bool HasKey(string key) => ints.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => ints[key] = value;
		public static void DeleteAll() => ints.Clear();
	}

	public static class GUI {
		internal static float? moved;
		public static void Label(Rect position, string text) { }
		/// <summary>Returns the value the host moved the slider to, if any, clamped to the range.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			float v = moved ?? value;
			moved = null;
			return Mathf.Clamp(v, leftValue, rightValue);
		}
	}

	public static class Gizmos {
		public static Color color;
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
