// Stand-in for the game engine's scene loading, resources and immediate-mode GUI, plus EngineHost, the host-facing side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene (string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		/// <summary>The scene is built at the end of the frame, after every object but DontDestroyOnLoad ones is gone.</summary>
		public static void LoadScene (string sceneName, LoadSceneMode mode)
		{
			if (!Engine.scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
			Engine.pendingScene = sceneName;
		}

		public static Scene GetActiveScene () { return new Scene { name = Engine.sceneName }; }
	}
}

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load (string path)
		{
			Object asset;
			return Engine.resources.TryGetValue(path, out asset) ? asset : null;
		}

		public static T Load<T> (string path) where T : Object { return Load(path) as T; }
	}

	public static class GUI
	{
		internal static readonly List<string> drawn = new List<string>();
		internal static readonly HashSet<string> clicks = new HashSet<string>();
		static readonly List<string> frame = new List<string>();

		internal static void BeginFrame () { frame.Clear(); }

		internal static void EndFrame ()
		{
			drawn.Clear();
			drawn.AddRange(frame);
			clicks.Clear();
		}

		public static void Label (Rect position, string text) { frame.Add(text); }

		public static void Label (Rect position, string text, GUIStyle style) { frame.Add(text); }

		/// <summary>True in the frame the host clicks a button with this text.</summary>
		public static bool Button (Rect position, string text)
		{
			frame.Add("[" + text + "]");
			return clicks.Contains(text);
		}
	}

	/// <summary>
	/// The host's side of the engine stand-in: scene and asset registries, platform and data folder,
	/// injected input and the frame loop.
	/// </summary>
	public static class EngineHost
	{
		/// <summary>Forgets every object, scene, asset, time and input state, for a new run in the same process.</summary>
		public static void Reset ()
		{
			Engine.Reset();
			GUI.drawn.Clear();
			GUI.clicks.Clear();
			Application.ResetPlatform();
			Random.InitState(0);
		}

		public static void RegisterScene (string name, Action build) { Engine.scenes[name] = build; }

		public static void RegisterResource (string path, Object asset) { Engine.resources[path] = asset; }

		/// <summary>Builds a prefab template: objects made inside never run and are never found.</summary>
		public static GameObject Prefab (Func<GameObject> build)
		{
			Engine.buildingPrefab++;
			try { return build(); }
			finally { Engine.buildingPrefab--; }
		}

		public static void LoadScene (string name) { Engine.LoadNow(name); }

		public static string ActiveScene { get { return Engine.sceneName; } }

		public static void Frame (float seconds) { Engine.Frame(seconds); }

		public static void SetPlatform (RuntimePlatform platform, bool mobile)
		{
			Application.platformValue = platform;
			Application.mobile = mobile;
		}

		public static void SetDataPath (string path) { Application.dataPath = path; }

		public static void SetSeed (int seed) { Random.InitState(seed); }

		public static void Key (KeyCode key, bool pressed) { Input.Queue(key, pressed); }

		public static void Axis (string name, float value) { Input.axes[name] = value; }

		public static void Touches (int count) { Input.touches = count; }

		/// <summary>Clicks the GUI.Button with this text in the next frame.</summary>
		public static void ClickGui (string text) { GUI.clicks.Add(text); }

		public static IReadOnlyList<string> GuiDrawn { get { return GUI.drawn; } }

		public static bool QuitRequested { get { return Application.quitRequested; } }

		public static IReadOnlyList<string> LogLines { get { return Engine.log; } }

		public static IReadOnlyList<Exception> Exceptions { get { return Engine.exceptions; } }

		/// <summary>Logs an exception thrown by a script the host called, as the engine's event system does.</summary>
		public static void Report (Exception e) { Engine.Report(e); }

		public static event Action<string> Logged { add { Engine.Logged += value; } remove { Engine.Logged -= value; } }

		public static event Action<AudioSource, AudioClip> SoundPlayed { add { AudioSource.Played += value; } remove { AudioSource.Played -= value; } }

		public static event Action<Video.VideoPlayer, Video.VideoClip> VideoPlayed { add { Video.VideoPlayer.Played += value; } remove { Video.VideoPlayer.Played -= value; } }

		/// <summary>Active, live scene objects in creation order.</summary>
		public static IEnumerable<GameObject> Objects { get { return Engine.SceneObjects().Where(g => g.activeInHierarchy); } }

		/// <summary>Sends a script message (such as OnMouseDown) to every script on the object.</summary>
		public static void Send (GameObject target, string message, object arg = null)
		{
			foreach (Component c in target.components.ToList()) Engine.Call(c, message, arg);
		}
	}
}
