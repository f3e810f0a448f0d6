// The BackLevel scene (briefing before the level, statistics and outro after it) and its UI prefab.
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static void BackLevel () { Loader(); Camera(); }

		static GameObject UIBackLevelPrefab () { return Obj("UIBackLevel"); }
	}
}
