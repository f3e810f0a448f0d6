// Stand-in for the game engine's input: keys, axes and touches that the host injects frame by frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static int touches;

		internal static void Reset () { held.Clear(); down.Clear(); up.Clear(); queued.Clear(); axes.Clear(); touches = 0; }

		/// <summary>Queues a key change for the next frame (host side).</summary>
		internal static void Queue (KeyCode key, bool pressed) { queued.Add(new KeyValuePair<KeyCode, bool>(key, pressed)); }

		internal static void BeginFrame ()
		{
			foreach (KeyValuePair<KeyCode, bool> k in queued)
			{
				if (k.Value) { if (held.Add(k.Key)) down.Add(k.Key); }
				else if (held.Remove(k.Key)) up.Add(k.Key);
			}
			queued.Clear();
		}

		internal static void EndFrame () { down.Clear(); up.Clear(); }

		/// <summary>A key name as the scripts write it ("h", "space", "escape", "mouse 0").</summary>
		public static KeyCode Parse (string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.Return;
			}
			KeyCode key;
			if (Enum.TryParse(n.Replace(" ", ""), true, out key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKeyDown (KeyCode key) { return down.Contains(key); }
		public static bool GetKeyDown (string name) { return down.Contains(Parse(name)); }
		public static bool GetKey (KeyCode key) { return held.Contains(key); }
		public static bool GetKeyUp (KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButtonUp (int button) { return up.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown (int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButton (int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static bool anyKey { get { return held.Count > 0; } }
		public static int touchCount { get { return touches; } }

		/// <summary>
		/// An axis name that has not been set gives 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis (string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; internal set; }
		internal static bool inFixedStep;
		static float frameDelta;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta * timeScale; } }
		public static float unscaledDeltaTime { get { return frameDelta; } }
		/// <summary>
		/// This stays fixed within a frame and moves only by the time the host passes to Advance.
		/// Unity reads the real clock, so there the value changes even between two calls in the
		/// same frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		internal static void Advance (float dt)
		{
			frameDelta = dt;
			time += dt * timeScale;
			unscaledTime += dt;
		}

		internal static void Reset () { time = unscaledTime = fixedTime = frameDelta = 0; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false; }
	}

	public static class Debug
	{
		public static void Log (object message) { Engine.Log(message?.ToString()); }
		/// <summary>
		/// Warnings and errors go to the same log as plain messages and differ only by a text
		/// prefix. Unity instead tags each entry with its own log type.
		/// </summary>
		public static void LogWarning (object message) { Engine.Log("Warning: " + message); }
		public static void LogError (object message) { Engine.Log("Error: " + message); }
	}
}
