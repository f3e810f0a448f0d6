// Scenes not written yet.
using UnityEngine;
namespace Player
{
	public static partial class Scenes
	{
		static void BackLevel () { Loader(); Camera(); }
		static void Level () { Loader(); Camera(); }
		static void Hexagon () { }
		static void Character () { }
		static GameObject UIBackLevelPrefab () { return Build.Obj("UIBackLevel"); }
		static GameObject UILevelPrefab () { return Build.Obj("UILevel"); }
		static GameObject DefenderPrefab () { return Build.Obj("Defender"); }
	}
}
