/*
 * Plays the "Hexagon" tap game through GameTest's builders and checks what a player would see:
 * life icons, target tiles, score and level text, the tile pool, the saved best score, the level
 * settings, audio and quit. Each test follows the same order: Start, click PanelStart/ButtonStart,
 * then advance time with Run so the grid settles before a target exists. The helpers read live
 * state by object name from EngineHost.Objects and from the stage's static instance. As a result,
 * they always describe whichever game the latest Start built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class TapGameTests : GameTest
	{
		/// <summary>
		/// Static, so after EngineHost.Reset and a new Start it points at the new game's stage.
		/// </summary>
		static _stage_control Stage { get { return _stage_control.instance; } }

		/// <summary>
		/// Life icons are found by the name "_Attemp". A lost life disables its icon rather than
		/// removing it, so Lives counts only the enabled ones.
		/// </summary>
		static Image[] Icons () { return EngineHost.Objects.Where(g => g.name == "_Attemp").Select(g => g.GetComponent<Image>()).ToArray(); }

		static int Lives () { return Icons().Count(i => i.enabled); }

		/// <summary>
		/// Tiles become targets by taking the name "good". Plain tiles keep "Hexagon(Clone)", which
		/// Miss clicks.
		/// </summary>
		static GameObject[] Targets () { return EngineHost.Objects.Where(g => g.name == "good").ToArray(); }

		/// <summary>
		/// Parses the score label as an integer, so any non-numeric text throws.
		/// </summary>
		static int Score () { return int.Parse(Stage.GetComponent<_UI_Control>()._score_text.text); }

		/// <summary>Starts the scene, presses Play and lets the grid settle.</summary>
		Game Play (int seed = 0)
		{
			Game game = Start("Hexagon", seed: seed);
			game.Do("click=PanelStart/ButtonStart");
			// The first test shows that 1.1 seconds in total is when the fly-in has finished and
			// the first target exists.
			game.Run(1.1f);
			return game;
		}

		static void Miss (Game game, int times) { for (int i = 0; i < times; i++) game.Do("click=Hexagon(Clone)"); }

		[Fact]
		public void StartShowsLivesFliesTheGridInAndOneTargetWaitsForTheFirstTap ()
		{
			Game game = Start("Hexagon");
			game.Do("click=PanelStart/ButtonStart");
			Assert.False(Shown("PanelStart/ButtonStart"));
			Assert.Equal(3, Lives());
			Transform grid = Find("All_Parent").transform;
			Assert.InRange(grid.childCount, 3, 4);
			Transform tile = grid.GetChild(1).GetChild(1);
			game.Run(0.5f);
			// Half a second in, tiles are still scaling, so the grid is mid fly-in.
			Assert.True((tile.localScale - Vector3.one).magnitude > 0.01f);
			// A tap during the fly-in creates no target, and the later check confirms it costs no
			// life.
			Miss(game, 1);
			Assert.Empty(Targets());
			game.Run(0.6f);
			foreach (Transform line in grid)
			{
				Assert.InRange(line.childCount, 5, 7);
				for (int i = 0; i < line.childCount; i++)
				{
					Transform t = line.GetChild(i);
					Assert.Equal(i, t.localPosition.x, 0.001f);
					// When settled, each tile's x equals its index in its line, and odd indices
					// are shifted in z by -0.5625.
					Assert.Equal(i % 2 == 0 ? 0f : -0.5625f, t.localPosition.z, 0.001f);
					Assert.True((t.localScale - Vector3.one).magnitude < 1e-4f && t.eulerAngles.magnitude < 1e-3f);
				}
			}
			GameObject target = Assert.Single(Targets());
			Color touch = Find("PanelHUD/TextScore").GetComponent<Text>().color;
			Assert.Equal(touch, target.GetComponent<_platform>()._sprt.color);
			Assert.All(Icons(), i => Assert.Equal(touch, i.color));
			// Only the target shares the HUD colour; no plain tile may match it.
			Assert.DoesNotContain(EngineHost.Objects.Where(g => g.name == "Hexagon(Clone)"), g => g.GetComponent<_platform>()._sprt.color == touch);

			// Ten idle seconds change nothing, so no expiry runs before the first good tap.
			game.Run(10f);
			Assert.Same(target, Assert.Single(Targets()));
			Assert.Equal(3, Lives());
			Assert.Equal("0", TextAt("PanelHUD/TextScore"));
			NoExceptions();
		}

		[Fact]
		public void AGoodTapScoresItsSecondsAndStartsTheChainWhereAnExpiredTargetCostsALife ()
		{
			Game game = Play();
			GameObject first = Targets()[0];
			game.Do("click=good");
			Assert.Contains(Score(), new[] { 750, 1000, 1250 });
			Assert.Equal(3, Lives());
			GameObject next = Assert.Single(Targets());
			game.Run(0.3f);
			// Within 0.3 seconds the _Player object moves onto the tapped tile.
			Assert.Equal(first.transform.position, GameObject.Find("_Player").transform.position);

			// The next target was never tapped, so it expires: icon 2 goes dark and a different
			// target replaces it.
			game.Run(5.2f);
			Assert.Equal(2, Lives());
			Assert.False(Icons()[2].enabled);
			Assert.NotSame(next, Assert.Single(Targets()));
			int score = Score();
			game.Do("click=good");
			Assert.InRange(Score() - score, 250, 1250);
			NoExceptions();
		}

		[Fact]
		public void TappedTilesGoBackToThePoolOnceAndATargetNeverStaysThere ()
		{
			Game game = Play(4);
			// Reads the private _cubeslist field by reflection, so renaming that field breaks this
			// test.
			List<Transform> pool = (List<Transform>)typeof(_stage_control).GetField("_cubeslist", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Stage);
			_platform[] tiles = Find("All_Parent").GetComponentsInChildren<_platform>();
			GameObject first = Targets()[0];
			for (int i = 0; i < 3; i++)
			{
				if (i < 2) game.Do("click=good"); else Miss(game, 1);
				// With seed 4 the first tap picks the tapped tile again as the next target.
				if (i == 0) Assert.Same(first, Assert.Single(Targets()));
				// The count check plus the set check prove the pool holds each non-target tile
				// exactly once.
				Assert.Equal(tiles.Length - Targets().Length, pool.Count);
				Assert.Equal(tiles.Select(t => t.transform).Where(t => t.name != "good").ToHashSet(), pool.ToHashSet());
			}
			// Two good taps and one miss leave one life lost.
			Assert.Equal(2, Lives());
		}

		[Fact]
		public void WrongTapsBeforeTheFirstGoodTapEndTheGame ()
		{
			Game game = Play();
			Miss(game, 3);
			Assert.True(Shown("PanelGameOver/TextGameOver"));
			Assert.False(Shown("PanelHUD"));
			NoExceptions();
		}

		[Fact]
		public void WrongTapsEndTheGameSavingOnlyANewBestAndRetryBringsBackTheLives ()
		{
			Game game = Play();
			game.Do("click=good");
			int score = Score();
			Miss(game, 2);
			Assert.Equal(new[] { true, false, false }, Icons().Select(i => i.enabled));
			Miss(game, 1);
			Assert.True(Shown("PanelGameOver/TextNewRecord"));
			Assert.False(Shown("PanelHUD"));
			// A new best is stored under the PlayerPrefs key "bscore" and is shown at once.
			Assert.Equal(score, PlayerPrefs.GetInt("bscore"));
			Assert.Equal(score.ToString(), TextAt("Canvas/TextBestScore"));
			game.Run(6f);
			// A target may still be waiting after game over; tapping it must not change the score.
			if (Targets().Length > 0) game.Do("click=good");
			Assert.Equal(score, Score());
			Assert.True(Shown("PanelGameOver/TextNewRecord"));

			game.Do("click=ButtonRetry");
			Assert.Equal(3, Lives());
			Assert.False(Shown("PanelGameOver"));
			Assert.Equal("0", TextAt("PanelHUD/TextScore"));
			game.Run(1.1f);
			// The second run scores 0, which is no new best, so "bscore" keeps the first score.
			Miss(game, 3);
			Assert.True(Shown("PanelGameOver/TextGameOver"));
			Assert.False(Shown("PanelGameOver/TextNewRecord"));
			Assert.Equal(score, PlayerPrefs.GetInt("bscore"));
			NoExceptions();

			EngineHost.Reset();
			// The test instance reuses the same dataPath, so the fresh game reads back the saved
			// best.
			Start("Hexagon");
			Assert.Equal(score.ToString(), TextAt("Canvas/TextBestScore"));
			NoExceptions();
		}

		[Fact]
		public void ReachingTheThresholdBuildsAHarderLevelKeepingTheScoreAndRetryRestoresTheConfig ()
		{
			Game game = Play();
			GameObject grid = Find("All_Parent");
			// Up to 12 good taps, each waiting up to 6 seconds for a target, stopping once the
			// level label leaves "0".
			for (int i = 0; i < 12 && TextAt("PanelHUD/TextLevel") == "0"; i++)
			{
				Assert.True(game.RunUntil(() => Targets().Length > 0, 6f));
				game.Do("click=good");
			}
			Assert.Equal("1", TextAt("PanelHUD/TextLevel"));
			int score = Score();
			// The threshold is 5000, and one tap adds at most 1250, so the score ends between 5000
			// and 6250.
			Assert.InRange(score, 5000, 6250);
			Assert.Contains("LOAD NEW LEVEL!", EngineHost.LogLines);
			game.Run(1.1f);
			// Unity's == reports a destroyed object as null, proving the old grid was replaced.
			Assert.True(grid == null);
			Assert.Equal(2, Find("All_Parent").transform.childCount);
			Assert.Single(Targets());
			Assert.Equal(score, Score());
			_gameconfig config = Stage._game_configuration;
			Assert.Equal(10000, config._score_to_win_level);
			Assert.InRange(config._time_to_create_new_platform, 4.75f, 4.999f);

			Miss(game, 3);
			game.Do("click=ButtonRetry");
			config = Stage._game_configuration;
			Assert.Equal(5000, config._score_to_win_level);
			Assert.Equal(5f, config._time_to_create_new_platform);
			Assert.Equal(3, config._attemps);
			Assert.Equal("0", TextAt("PanelHUD/TextLevel"));
			// The rebuilt grid appears only after one more frame.
			game.Frame();
			Assert.InRange(Find("All_Parent").transform.childCount, 3, 4);
			NoExceptions();
		}

		[Fact]
		public void EffectsAndMusicButtonsFlipTheirStateAndQuitEndsTheRun ()
		{
			Game game = Play();
			AudioSource[] sounds = Stage._sounds;
			AudioSource theme = Find("_Theme").GetComponent<AudioSource>();
			Assert.True(theme.isPlaying && !theme.mute);
			game.Do("click=ButtonMusic");
			Assert.True(theme.mute);
			Assert.Equal("OFF", TextAt("ButtonMusic/Text"));
			game.Do("click=ButtonFx");
			Assert.Equal("OFF", TextAt("ButtonFx/Text"));
			game.Run(0.6f);
			// With effects off, none of the stage's sounds play, even on a good tap or a miss.
			Assert.DoesNotContain(sounds, s => s.isPlaying);
			game.Do("click=good");
			Miss(game, 1);
			Assert.DoesNotContain(sounds, s => s.isPlaying);

			game.Do("click=ButtonFx");
			// Turning effects back on plays sounds[2] immediately.
			Assert.True(sounds[2].isPlaying);
			game.Do("click=ButtonMusic");
			Assert.False(theme.mute);
			Assert.Equal("ON", TextAt("ButtonMusic/Text"));
			game.Do("click=good");
			Miss(game, 1);
			Assert.True(sounds[0].isPlaying && sounds[1].isPlaying);
			game.Do("click=ButtonQuit");
			Assert.True(game.Quit);
			NoExceptions();
		}
	}
}
