// Stand-in for the game engine's random number API: only the members the scripts call.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(0);

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// Uniform in [0, 1], both ends included.
		public static float value => rng.Next(0, 16777217) / 16777216f;

		// Integer range: min included, max excluded; min when max <= min.
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

		// Float range: both ends included.
		public static float Range(float min, float max)
		{
			float t = value;
			return t >= 1f ? max : min + (max - min) * t;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
