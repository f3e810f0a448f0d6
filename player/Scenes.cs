// The scenes and the prefabs they share, registered with the engine stand-in for SceneManager.LoadScene.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static GameObject audioManager, gameManager;

		/// <summary>Registers every scene; prefabs are built once per run, the first time a scene asks.</summary>
		public static void Register ()
		{
			audioManager = gameManager = null;
			EngineHost.RegisterScene("MainMenu", MainMenu);
			EngineHost.RegisterScene("BackLevel", BackLevel);
			EngineHost.RegisterScene("Level", Level);
			EngineHost.RegisterScene("Hexagon", Hexagon);
			EngineHost.RegisterScene("Character", Character);
			EngineHost.RegisterResource("Furore", new Font("Furore"));
			RegisterResources();
		}

		/// <summary>The object every game scene starts with: it makes the managers when absent and loads the config.</summary>
		static void Loader ()
		{
			if (audioManager == null) audioManager = EngineHost.Prefab(AudioManagerPrefab);
			if (gameManager == null) gameManager = EngineHost.Prefab(GameManagerPrefab);
			Obj("Loader").Add<Loader>(l => { l.audioManager = audioManager; l.gameManager = gameManager; });
		}

		static GameObject Camera (float size = 38f)
		{
			GameObject camera = Obj("Main Camera", new Vector3(0, 0, -10)).Tagged("MainCamera");
			camera.Add<Camera>(c => c.orthographicSize = size);
			return camera;
		}

		static GameObject AudioManagerPrefab ()
		{
			GameObject go = Obj("AudioManager", null, typeof(AudioSource));
			go.GetComponent<AudioSource>().playOnAwake = false;
			go.Add<AudioManager>(a =>
			{
				a.audioMixer = Mixer();
				a.gameMusic = new[] { Clip("MusicMenu", 120f), Clip("MusicBriefing", 120f), Clip("MusicLevel", 120f), Clip("MusicBoss", 120f) };
			});
			return go;
		}

		static GameObject GameManagerPrefab ()
		{
			GameObject go = Obj("GameManager");
			go.Add<GameManager>(g =>
			{
				g.uIMainMenuPrefab = UIMainMenuPrefab();
				g.uIBackLevelPrefab = UIBackLevelPrefab();
				g.uILevelPrefab = UILevelPrefab();
				g.defenderPrefab = DefenderPrefab();
			});
			go.Add<FPSDisplay>();
			return go;
		}
	}
}
