// The Character scene: a short example of the character tools.
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static void Character () { }
	}
}
