// The prefabs the level loads or instantiates: aliens, the destroyer, shield, weapon boxes, rounds and effects.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		/// <summary>A level prefab by name, built once per run.</summary>
		public static GameObject Prefab (string name)
		{
			GameObject prefab;
			if (!prefabs.TryGetValue(name, out prefab) || prefab == null)
			{
				Func<GameObject> build;
				if (!builders.TryGetValue(name, out build)) throw new ArgumentException("no prefab " + name);
				prefabs[name] = prefab = EngineHost.Prefab(build);
			}
			return prefab;
		}

		static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>
		{
		};

		/// <summary>The prefabs scripts load with Resources.Load.</summary>
		static void RegisterResources ()
		{
			prefabs.Clear();
		}
	}
}
