// The start: stands in for the engine's player, building the chosen scene and running frames with timed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		const string Usage = "usage: Player SCENE [--mobile] [--platform NAME] [--seconds N] [--seed N] [--data DIR] [T:ACTION ...]\n"
			+ "  scenes: MainMenu, BackLevel, Level, Hexagon, Character\n"
			+ "  actions at T seconds from the start: key=K, up=K, tap=K, axis=NAME,V, touch=N, click=PATH, pick=PATH,I,\n"
			+ "  slide=PATH,V, drag=PATH,X,Y (drag=PATH releases), gui=LABEL";

		public static int Main (string[] args)
		{
			// The scene name must come first; with no arguments, or an option in its place, the
			// usage goes to standard error and the exit code is 2.
			if (args.Length == 0 || args[0].StartsWith("-")) { Console.Error.WriteLine(Usage); return 2; }
			Options options = new Options { scene = args[0] };
			float seconds = 10f;
			List<KeyValuePair<float, string>> actions = new List<KeyValuePair<float, string>>();
			for (int i = 1; i < args.Length; i++)
			{
				string a = args[i];
				switch (a)
				{
					case "--mobile": options.mobile = true; break;
					// Each option that takes a value reads the next argument through ++i. Platform
					// names match the enum without regard to case.
					case "--platform": options.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i], true); break;
					case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--seed": options.seed = int.Parse(args[++i]); break;
					case "--data": options.dataPath = args[++i]; break;
					default:
						int colon = a.IndexOf(':');
						// Any other argument must be T:ACTION with a non-empty time, so the colon
						// must be at index 1 or later. For example, "1.5:key=Space" is queued as
						// time 1.5 with action "key=Space".
						if (colon < 1) { Console.Error.WriteLine("unknown argument: " + a + "\n" + Usage); return 2; }
						actions.Add(new KeyValuePair<float, string>(float.Parse(a.Substring(0, colon), CultureInfo.InvariantCulture), a.Substring(colon + 1)));
						break;
				}
			}
			actions.Sort((x, y) => x.Key.CompareTo(y.Key));
			Game game = Game.Start(options, Console.Out);
			int next = 0;
			while (game.Now < seconds && !game.Quit)
			{
				// Every action whose time has come runs before the frame is stepped, so an action
				// given at 0 acts before the first frame.
				while (next < actions.Count && actions[next].Key <= game.Now)
				{
					// Only an ArgumentException is printed and the run continues; any other
					// exception ends the program.
					try { game.Do(actions[next++].Value); }
					catch (ArgumentException e) { game.Print("error: " + e.Message); }
				}
				game.Frame();
			}
			game.Print("end");
			return 0;
		}
	}
}
