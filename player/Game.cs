// One run of the game in this process: the scenes built, frames stepped, input applied and a trace of what changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public class Options
	{
		public string scene = "MainMenu";
		public bool mobile;
		public RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public int seed;
		public string dataPath;
		/// <summary>
		/// The fixed step per frame, in seconds.
		/// </summary>
		public float frameTime = 1f / 60f;
	}

	public class Game
	{
		/// <summary>
		/// Every line printed is kept here, whether or not output is given.
		/// </summary>
		public readonly List<string> Trace = new List<string>();
		readonly TextWriter output;
		readonly Options options;
		/// <summary>
		/// The last text printed for each Text component, so a text is printed again only when it
		/// changes.
		/// </summary>
		readonly Dictionary<Text, string> texts = new Dictionary<Text, string>();
		/// <summary>
		/// The last write time seen for each file in the data folder.
		/// </summary>
		readonly Dictionary<string, DateTime> files = new Dictionary<string, DateTime>();
		/// <summary>
		/// Keys pressed by a tap, released after the next frame.
		/// </summary>
		readonly List<KeyCode> release = new List<KeyCode>();
		/// <summary>
		/// scene, gui and status are the values last printed, compared in Snapshot.
		/// </summary>
		string scene, gui, status;

		public string DataPath { get; private set; }
		public float Now { get { return Time.unscaledTime; } }
		public bool Quit { get { return EngineHost.QuitRequested; } }

		/// <summary>
		/// Start sets this, so only the most recently started game receives engine events.
		/// </summary>
		static Game current;

		/// <summary>The engine's log, the music and the videos go to the trace of the game running now.</summary>
		static Game ()
		{
			// The static constructor subscribes once per process; with no game started, current is
			// null and nothing is printed.
			EngineHost.Logged += line => current?.Print(line);
			// Only sounds from a source with an AudioManager are printed, as music.
			EngineHost.SoundPlayed += (source, clip) => { if (source.GetComponent<AudioManager>() != null) current?.Print("music " + clip.name); };
			EngineHost.VideoPlayed += (player, clip) => current?.Print(string.Format(CultureInfo.InvariantCulture, "video {0} at speed {1:0.00}", clip.name, player.playbackSpeed));
		}

		Game (Options options, TextWriter output)
		{
			this.options = options;
			this.output = output;
		}

		/// <summary>Starts a run at the options' scene, with the data folder ./data unless one is given.</summary>
		public static Game Start (Options options, TextWriter output = null)
		{
			Game game = new Game(options, output);
			EngineHost.Reset();
			EngineHost.SetSeed(options.seed);
			// The mobile option forces Android whatever platform is set.
			EngineHost.SetPlatform(options.mobile ? RuntimePlatform.Android : options.platform, options.mobile);
			// A relative path such as the default "data" is resolved against the current
			// directory.
			game.DataPath = Path.GetFullPath(options.dataPath ?? "data");
			EngineHost.SetDataPath(game.DataPath);
			current = game;
			// The first snapshot only records the files already present, so the trace later names
			// only files written during the run.
			game.Snapshot(false);
			Scenes.Register();
			EngineHost.LoadScene(options.scene);
			// After the first scene loads, everything it shows is printed, because nothing has
			// been recorded yet.
			game.Snapshot(true);
			return game;
		}

		public void Print (string line)
		{
			// Time is right-aligned to six characters, so 3.5 seconds gives "[  3.50] " before the
			// line.
			string entry = string.Format(CultureInfo.InvariantCulture, "[{0,6:0.00}] {1}", Now, line);
			Trace.Add(entry);
			output?.WriteLine(entry);
		}

		public void Frame ()
		{
			EngineHost.Frame(options.frameTime);
			// Tapped keys are released after the frame has run, so they are down for exactly one
			// frame.
			foreach (KeyCode k in release) EngineHost.Key(k, false);
			release.Clear();
			Snapshot(true);
		}

		public void Run (float seconds)
		{
			// The 1e-4 margin absorbs float rounding; Run(1) at 1/60 s per frame stops after 60
			// frames, not 61 when the sum lands just below the end time.
			float end = Now + seconds;
			while (Now < end - 1e-4f && !Quit) Frame();
		}

		/// <summary>Runs frames until the condition holds; false when it did not within the time.</summary>
		public bool RunUntil (Func<bool> condition, float maxSeconds)
		{
			float end = Now + maxSeconds;
			// The condition is checked before each frame, so it returns true without running a
			// frame when it already holds; the time limit is checked only while the condition
			// fails.
			while (!condition())
			{
				if (Now >= end || Quit) return false;
				Frame();
			}
			return true;
		}

		/// <summary>Applies one action (see Program's usage); key changes take effect in the next frame.</summary>
		public void Do (string action)
		{
			int eq = action.IndexOf('=');
			string verb = eq < 0 ? action : action.Substring(0, eq);
			// "slide=SliderMPS,0.5" gives verb "slide" and args ["SliderMPS", "0.5"]; with no '='
			// there are no arguments.
			string[] args = eq < 0 ? new string[0] : action.Substring(eq + 1).Split(',');
			Print("do " + action);
			// This check runs outside the try, so a UI target that Find cannot locate throws its
			// ArgumentException to the caller.
			if ((verb == "click" || verb == "pick" || verb == "slide" || verb == "drag") && !Reachable(Find(args[0])))
			{
				Print("ignored: no event system takes UI input");
				return;
			}
			try
			{
				switch (verb)
				{
					case "key": EngineHost.Key(Input.Parse(args[0]), true); break;
					case "up": EngineHost.Key(Input.Parse(args[0]), false); break;
					// The key goes down now and is queued in release for Frame to lift.
					case "tap": EngineHost.Key(Input.Parse(args[0]), true); release.Add(Input.Parse(args[0])); break;
					case "axis": EngineHost.Axis(args[0], Number(args[1])); break;
					case "touch": EngineHost.Touches(int.Parse(args[0])); break;
					case "gui": EngineHost.ClickGui(args[0]); break;
					case "click": Click(Find(args[0])); break;
					case "pick": Find(args[0]).GetComponent<Dropdown>().value = int.Parse(args[1]); break;
					case "slide": Find(args[0]).GetComponent<Slider>().value = Number(args[1]); break;
					case "drag": Drag(Find(args[0]), args); break;
					default: throw new ArgumentException("unknown action: " + action);
				}
			}
			catch (Exception e) when (!(e is ArgumentException))
			{
				// Other failures, such as a FormatException from int.Parse, go to the engine's
				// report; ArgumentException from an unknown verb or a failed Find reaches the
				// caller.
				EngineHost.Report(e);
			}
		}

		/// <summary>UI objects take pointer input only while an event system is on; objects with colliders always do.</summary>
		static bool Reachable (GameObject target)
		{
			// An object without a RectTransform is always reachable.
			return target.GetComponent<RectTransform>() == null || EventSystem.current != null;
		}

		/// <summary>
		/// The invariant culture makes "0.5" parse the same under any locale.
		/// </summary>
		static float Number (string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>
		/// A nested object gives a path such as "UILevel/PanelLevelMenu/ButtonResume".
		/// </summary>
		static string PathOf (Transform t) { return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name; }

		/// <summary>The active scene object whose path ends with the given path ("PanelMainMenu/ButtonStart").</summary>
		public static GameObject Find (string path)
		{
			// The leading "/" on both sides makes "ButtonStart" match a whole name, not
			// "XButtonStart"; when several paths end the same way, the first in Objects wins.
			GameObject found = EngineHost.Objects.FirstOrDefault(g => ("/" + PathOf(g.transform)).EndsWith("/" + path));
			if (found == null) throw new ArgumentException("no active object at " + path);
			return found;
		}

		static void Click (GameObject target)
		{
			Button button = target.GetComponent<Button>();
			Toggle toggle = target.GetComponent<Toggle>();
			// A button is tried first and fires only while interactable; then a toggle flips; then
			// pointer handlers get down and up with the same data; otherwise OnMouseDown is sent.
			if (button != null) { if (button.interactable) button.onClick.Invoke(); }
			else if (toggle != null) toggle.isOn = !toggle.isOn;
			else if (target.GetComponent<IPointerDownHandler>() != null)
			{
				PointerEventData data = new PointerEventData(EventSystem.current);
				foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
				foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
			}
			else EngineHost.Send(target, "OnMouseDown");
		}

		static void Drag (GameObject target, string[] args)
		{
			PointerEventData data = new PointerEventData(EventSystem.current);
			// With only a target, the drag is ended with pointer up; "drag=Name,x,y" presses and
			// drags at (x, y) and leaves the pointer down until then.
			if (args.Length < 3)
			{
				foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
				return;
			}
			data.position = new Vector2(Number(args[1]), Number(args[2]));
			foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
			foreach (IDragHandler h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
		}

		/// <summary>Prints what changed since the last frame: scene, shown texts, score, GUI labels, files written.</summary>
		void Snapshot (bool print)
		{
			// The non-printing call only records file times and returns without printing.
			if (!print) { files.Clear(); if (Directory.Exists(DataPath)) foreach (string f in Directory.GetFiles(DataPath)) files[f] = File.GetLastWriteTimeUtc(f); return; }
			if (scene != EngineHost.ActiveScene) { scene = EngineHost.ActiveScene; Print("scene " + scene); }
			foreach (Text text in EngineHost.Objects.SelectMany(g => g.GetComponents<Text>()))
			{
				// Inactive texts are skipped and forgotten below, so a text shown again is printed
				// even if it is unchanged.
				if (!text.isActiveAndEnabled) continue;
				string old;
				// Newlines are escaped so each entry stays on one trace line.
				if (!texts.TryGetValue(text, out old) || old != text.text) { texts[text] = text.text; Print("text " + PathOf(text.transform) + ": " + text.text?.Replace("\n", "\\n")); }
			}
			// The keys are copied with ToList so they can be removed while looping.
			foreach (Text gone in texts.Keys.Where(t => t == null || !t.isActiveAndEnabled).ToList()) texts.Remove(gone);
			GameManager gm = GameManager.instance;
			if (gm != null)
			{
				Defender defender = gm.player != null ? gm.player.GetComponent<Defender>() : null;
				// Hit points are included only when the player has a Defender component.
				string now = "points " + gm.tacticalPoints + ", lives " + gm.playerLives + (defender != null ? ", hit points " + defender.hitPoints : "");
				if (now != status) { status = now; Print(now); }
			}
			else if (scene == "Hexagon")
			{
				// Without a GameManager, the Hexagon status counts objects named "_Attemp" whose
				// Image is enabled, and objects named "good".
				string now = "lives " + EngineHost.Objects.Count(g => g.name == "_Attemp" && g.GetComponent<Image>().enabled) + ", targets " + EngineHost.Objects.Count(g => g.name == "good");
				if (now != status) { status = now; Print(now); }
			}
			string labels = string.Join(" | ", EngineHost.GuiDrawn).Replace("\n", "\\n");
			// A change to empty GUI labels is recorded but not printed.
			if (labels != gui) { gui = labels; if (labels.Length > 0) Print("gui " + labels); }
			if (Directory.Exists(DataPath))
				foreach (string f in Directory.GetFiles(DataPath))
				{
					DateTime t = File.GetLastWriteTimeUtc(f);
					DateTime old;
					// A file is printed when it is new or its write time has changed since last
					// seen.
					if (!files.TryGetValue(f, out old) || old != t) { files[f] = t; Print("file written " + Path.GetFileName(f)); }
				}
		}
	}
}
