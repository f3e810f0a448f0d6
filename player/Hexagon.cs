// The Hexagon scene: the tap game.
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static void Hexagon () { }
	}
}
