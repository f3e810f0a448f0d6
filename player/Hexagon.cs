// The Hexagon scene: the tap game, with its stage control, tile and particle prefabs, theme music and canvas.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static void Hexagon ()
		{
			// The camera is 20 units up and turned 90 degrees about x to look straight down at
			// tiles lying in the x-z plane.
			Obj("Main Camera", new Vector3(0, 20, 0)).Tagged("MainCamera").Add<Camera>().transform.eulerAngles = new Vector3(90, 0, 0);
			Obj("_Player");
			// The theme is a 120-second clip on loop.
			Obj("_Theme").Add<AudioSource>(a => { a.clip = Clip("Theme", 120f); a.loop = true; });

			GameObject stage = Obj("StageControl");
			_stage_control control = stage.Add<_stage_control>();
			_UI_Control ui = stage.Add<_UI_Control>();
			// The three effect sources follow the order of the sounds array: index 0 Good, 1
			// Wrong, 2 Click.
			control._sounds = new AudioSource[3];
			string[] sounds = { "Good", "Wrong", "Click" };
			for (int i = 0; i < 3; i++)
			{
				control._sounds[i] = stage.AddComponent<AudioSource>();
				control._sounds[i].playOnAwake = false;
				control._sounds[i].clip = Clip(sounds[i], 0.5f);
			}
			control._Platforms = EngineHost.Prefab(TilePrefab);
			control._good_particles = EngineHost.Prefab(() => Obj("GoodParticles").Add<ParticleSystem>().gameObject);
			// Each setting is a minimum and maximum pair, and eight colours are given.
			control._game_configuration = new _gameconfig
			{
				_platforms_time = new _lines { _minimum = 3, _maximum = 6 },
				_level_color = new _lines { _minimum = 3, _maximum = 5 },
				_vertical_lines = new _lines { _minimum = 3, _maximum = 5 },
				_horizontal_lines = new _lines { _minimum = 5, _maximum = 8 },
				_color_list = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.cyan, Color.magenta, new Color(1f, 0.5f, 0f), new Color(0.5f, 0f, 1f) },
			};

			Transform canvas = UI("Canvas", null, typeof(Canvas)).transform;
			// Without this EventSystem, Game.Do would ignore click actions on this canvas.
			Obj("EventSystem", canvas).Add<EventSystem>();
			GameObject hud = UI("PanelHUD", canvas);
			ui._score_text = Label("TextScore", hud.transform, "0");
			ui._level_text = Label("TextLevel", hud.transform, "0");
			GameObject start = UI("PanelStart", canvas);
			// Two listeners run in order on a click: _start_game, then _click_sound.
			Wire(Button("ButtonStart", start.transform, "Play", control, "_start_game").onClick, control, "_click_sound");
			GameObject over = UI("PanelGameOver", canvas);
			Label("TextGameOver", over.transform, "Game Over");
			ui._new_record = Label("TextNewRecord", over.transform, "New Record!").gameObject.Hidden();
			Wire(Button("ButtonRetry", over.transform, "Retry", control, "_retry_game").onClick, control, "_click_sound");
			ui._best_score_text = Label("TextBestScore", canvas, "0");
			Transform options = UI("PanelOptions", canvas).transform;
			Button fx = Button("ButtonFx", options, "ON", control, "_change_fx");
			Button music = Button("ButtonMusic", options, "ON", control, "_change_music");
			Button quit = Button("ButtonQuit", options, "Quit", control, "_close_game");
			foreach (Button b in new[] { fx, music, quit }) Wire(b.onClick, control, "_click_sound");
			ui._fx_text = fx.GetComponentInChildren<Text>();
			ui._music_text = music.GetComponentInChildren<Text>();
			// The order is canvas, hud (hidden), start (shown), game over (hidden); Hidden returns
			// its object, so hiding happens inline.
			ui._UI_OBJS = new[] { canvas.gameObject, hud.Hidden(), start, over.Hidden() };
			ui._attemp = new Sprite("Attemp", 1f, 1f);
		}

		/// <summary>A tile: a flat hexagon sprite (1.3 wide, lying in x-z) and a collider for taps.</summary>
		static GameObject TilePrefab ()
		{
			// The 1.3 x 1.125 collider footprint matches the sprite's size, and it is 0.1 thick.
			GameObject tile = Obj("Hexagon").Add<BoxCollider>(b => b.size = new Vector3(1.3f, 0.1f, 1.125f)).gameObject;
			GameObject sprite = Obj("Sprite", tile.transform);
			// Turning the sprite 90 degrees about x lays it flat in x-z, facing the camera above.
			sprite.transform.localEulerAngles = new Vector3(90, 0, 0);
			tile.Add<_platform>()._sprt = sprite.Add<SpriteRenderer>(s => s.sprite = new Sprite("Hexagon", 1.3f, 1.125f));
			return tile;
		}
	}
}
