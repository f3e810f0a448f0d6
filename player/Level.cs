// The Level scene, its UI prefab and the defender prefab.
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static void Level () { Loader(); Camera(); }

		static GameObject UILevelPrefab () { return Obj("UILevel"); }

		static GameObject DefenderPrefab () { return Obj("Defender"); }
	}
}
