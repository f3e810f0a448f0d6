// Stand-in for the game engine's Camera: a view size and the main camera look-up; it renders nothing.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The first enabled camera tagged MainCamera in the scene.</summary>
		public static Camera main
		{
			get { return Engine.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
		}
	}
}
