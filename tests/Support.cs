using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Starts games through player/'s scene builders, each in a fresh data folder.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "defender-tests", Guid.NewGuid().ToString("N"));

		protected Game Start (string scene, bool mobile = false, int seed = 0, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
		{
			return Game.Start(new Options { scene = scene, mobile = mobile, seed = seed, dataPath = dataPath, platform = platform });
		}

		protected static GameObject Find (string path) { return Game.Find(path); }

		protected static string TextAt (string path) { return Find(path).GetComponent<Text>().text; }

		protected static bool Shown (string path) { return EngineHost.Objects.Any(g => PathOf(g.transform).EndsWith("/" + path)); }

		static string PathOf (Transform t) { return t.parent == null ? "/" + t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name; }

		/// <summary>No script threw while the game ran.</summary>
		protected static void NoExceptions () { Assert.Empty(EngineHost.Exceptions.Select(e => e.ToString())); }

		public void Dispose ()
		{
			EngineHost.Reset();
			if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		}
	}
}
