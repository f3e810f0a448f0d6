/*
 * Drives the BackLevel scene through Game in simulated seconds, sending input with Do and reading
 * UI objects by path. Started plainly, the scene runs the briefing: a fade, the intro typed out
 * letter by letter, the map with the reticle closing on the enemy, a press-fire panel naming the
 * inputs, then the Level scene. Started through AfterLevel, whose GameManager values stand for a
 * finished level, it saves, shows statistics, the outro and scrolling credits, and returns to
 * MainMenu.
 */
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class BriefingTests : GameTest
	{
		/// <summary>
		/// Anchored position of the object at path, compared with exact layout values below.
		/// </summary>
		static Vector2 Rect (string path) { return Find(path).GetComponent<RectTransform>().anchoredPosition; }

		static float Size (string path) { return Find(path).GetComponent<RectTransform>().sizeDelta.x; }

		/// <summary>Starts BackLevel as the level leaves it: beginLevel set, lives, kills and points counted.</summary>
		Game AfterLevel (bool mobile = false, bool cheat = false, int lives = 2, float frameTime = 1f / 60f)
		{
			Game game = Game.Start(new Options { scene = "BackLevel", mobile = mobile, dataPath = dataPath, frameTime = frameTime });
			GameManager gm = GameManager.instance;
			// With beginLevel set the scene takes the after-level path instead of the briefing.
			gm.beginLevel = true;
			gm.cheatMode = cheat;
			gm.playerLives = lives;
			gm.playerSmallKillCount = 95;
			gm.playerLargeKillCount = 2;
			// With 3 lives each adds 2000: the level shows 21000 + 6000 = 27000 and the total
			// 31000 + 6000 = 37000; with the default 2 lives the total is 35000.
			gm.tacticalPoints = 31000;
			gm.tacticalPointsLevel = 21000;
			return game;
		}

		[Fact]
		public void BriefingShowsIntroAndMapThenNamesTheConfiguredKeysAndFireLoadsTheLevel ()
		{
			Game game = Start("BackLevel");
			game.Run(1.1f);
			Assert.True(Shown("PanelIntro/ImageIntroBackground") && Find("ParticleBinary").GetComponent<ParticleSystem>().isPlaying);
			Assert.Equal(AudioManager.instance.gameMusic[1], AudioManager.instance.GetComponent<AudioSource>().clip);
			// RunUntil's result is asserted, so a step not reached within its seconds fails the
			// test.
			Assert.True(game.RunUntil(() => Shown("PanelIntro/TextIntro"), 6f));
			Assert.True(game.RunUntil(() => Shown("PanelBinaryMap/ImageRecticle"), 14f));
			Assert.False(Shown("ParticleBinary"));
			Assert.Equal(new Vector2(380, -230), Rect("PanelBinaryMap/ImageEnemy"));
			Assert.Equal(new Vector2(-330, 100), Rect("PanelBinaryMap/ImageRecticle"));
			Assert.Equal(100f, Size("PanelBinaryMap/ImageRecticle"));
			Assert.True(game.RunUntil(() => Shown("PanelPressFire/TextPressFire"), 4f));
			// By the press-fire panel the reticle has moved from (-330, 100) onto the enemy and
			// halved its width from 100 to 50.
			Assert.Equal(new Vector2(70, 0), Rect("PanelBinaryMap/ImageEnemy"));
			Assert.Equal(new Vector2(0, 55), Rect("PanelBinaryMap/ImageRecticle"));
			Assert.Equal(50f, Size("PanelBinaryMap/ImageRecticle"));
			Assert.Contains("Use <color=green>Mouse0</color> to shoot, <color=green>Mouse1</color> to activate the vertical thrusters and <color=green>Mouse2</color> to pick up", TextAt("PanelPressFire/TextInfo"));
			Assert.Equal("Press Fire to Start", TextAt("PanelPressFire/TextPressFire"));
			// Five seconds without input must not leave the scene; only the tap starts the level.
			game.Run(5f);
			Assert.Equal("BackLevel", EngineHost.ActiveScene);
			game.Do("tap=Mouse0");
			game.Run(0.1f);
			Assert.False(Shown("PanelPressFire"));
			Assert.True(game.RunUntil(() => EngineHost.ActiveScene == "Level", 3.1f));
			NoExceptions();
		}

		[Fact]
		public void OnMobileTheBriefingNamesTheButtonsAndATouchStartsTheLevel ()
		{
			Game game = Start("BackLevel", mobile: true);
			// 25 seconds covers the steps the desktop test waits for one by one (1.1 + 6 + 14 +
			// 4).
			Assert.True(game.RunUntil(() => Shown("PanelPressFire/TextPressFire"), 25f));
			Assert.Contains("Use <color=green>S button</color> to shoot, <color=green>T button</color> to activate the vertical thrusters and <color=green>P/B button</color> to pick up", TextAt("PanelPressFire/TextInfo"));
			Assert.Equal(12, Find("PanelPressFire/TextInfo").GetComponent<Text>().fontSize);
			Assert.Equal("Touch Screen to Start", TextAt("PanelPressFire/TextPressFire"));
			game.Do("touch=1");
			Assert.True(game.RunUntil(() => EngineHost.ActiveScene == "Level", 3.1f));
			NoExceptions();
		}

		[Fact]
		public void BriefingFadesTheScreenAndUnfoldsTheIntroLetterByLetter ()
		{
			Game game = Start("BackLevel");
			game.Frame();
			CanvasRenderer black = Find("UIBackLevel(Clone)/ImageBlack").GetComponent<CanvasRenderer>();
			game.Run(1.5f);
			// Partway through the fade: alpha between 0.6 and 0.8 at 1.5 seconds, hidden by 3.1.
			Assert.InRange(black.GetAlpha(), 0.6f, 0.8f);
			game.Run(1.6f);
			Assert.False(Shown("ImageBlack"));
			game.Do("tap=Mouse0");
			// The tap brings the intro up within a second, before the six seconds allowed without
			// one.
			Assert.True(game.RunUntil(() => Shown("PanelIntro/TextIntro"), 1f));
			Text intro = Find("PanelIntro/TextIntro").GetComponent<Text>();
			Assert.Equal("T", intro.text);
			game.Run(1f);
			Assert.Equal("Trans", intro.text.Substring(0, 5));
			// One letter at first, 5 or 6 a second later, the range absorbing frame timing; nine
			// more seconds finish all 45 characters.
			Assert.InRange(intro.text.Length, 5, 6);
			game.Run(9f);
			Assert.Equal("Transmission:\nInvaders breach the Binary Void", intro.text);
			game.Run(0.8f);
			Assert.True(Shown("ImageBlack") && black.GetAlpha() > 1f);
			NoExceptions();
		}

		[Fact]
		public void TheIntroKeepsItsWholeTextWhenHiddenMidTyping ()
		{
			Game game = Start("BackLevel");
			Assert.True(game.RunUntil(() => Shown("PanelIntro/TextIntro"), 7f));
			GameObject intro = Find("PanelIntro/TextIntro");
			game.Run(0.3f);
			// In Unity deactivating an object stops its coroutines, yet the whole text must still
			// appear.
			intro.SetActive(false);
			intro.SetActive(true);
			Assert.True(game.RunUntil(() => intro.GetComponent<Text>().text == "Transmission:\nInvaders breach the Binary Void", 10f));
			NoExceptions();
		}

		[Fact]
		public void AfterTheLevelItSavesShowsStatisticsOutroAndScrollingCreditsThenReturnsToTheMenu ()
		{
			Game game = AfterLevel(frameTime: 1f / 30f);
			game.Run(1.1f);
			Assert.Contains("\"gameFinished\":1", File.ReadAllText(Path.Combine(dataPath, "game.sav")));
			Assert.True(game.RunUntil(() => Shown("PanelStat") && TextAt("PanelStat/TextTacticalPoints") != "Tactical points: ", 6f));
			game.Do("tap=Mouse0");
			Assert.True(game.RunUntil(() => Shown("PanelOutro/TextOutro"), 7f));
			Assert.False(Shown("PanelStat"));
			Assert.Equal(AudioManager.instance.gameMusic[3], AudioManager.instance.GetComponent<AudioSource>().clip);
			game.Run(2.2f);
			game.Do("tap=Mouse0");
			Assert.True(game.RunUntil(() => Shown("PanelOutro/TextCredits"), 1.1f));
			Assert.False(Shown("PanelOutro/TextOutro"));
			// About 30 units a second: from near -649 to between -60 and -40 in 20 seconds, so the
			// stop at exactly 650 comes some 43 seconds in.
			Assert.InRange(Rect("PanelOutro/TextCredits").y, -650f, -648f);
			game.Run(20f);
			Assert.InRange(Rect("PanelOutro/TextCredits").y, -60f, -40f);
			Assert.True(game.RunUntil(() => Rect("PanelOutro/TextCredits").y == 650f, 25f));
			game.Run(3.1f);
			game.Do("tap=Mouse0");
			Assert.True(game.RunUntil(() => EngineHost.ActiveScene == "MainMenu", 3.1f));
			game.Run(0.1f);
			Assert.Equal("Finished", TextAt("PanelStatusGame/TextStatus"));
			// 31000 + 2 × 2000 = 35000, padded to seven digits.
			Assert.Equal("0035000", TextAt("PanelScoreGame/TextHiScore"));
			NoExceptions();
		}

		[Fact]
		public void StatisticsAddTwoThousandPerLifeAndFireOrEscapeClosesThem ()
		{
			Game game = AfterLevel(lives: 3);
			Assert.True(game.RunUntil(() => Shown("PanelStat") && TextAt("PanelStat/TextTacticalPoints") != "Tactical points: ", 8f));
			Assert.Equal("Invaders eliminated: 95", TextAt("PanelStat/TextInvadersEliminated"));
			Assert.Equal("Large invaders eliminated: 2", TextAt("PanelStat/TextLargeInvadersEliminated"));
			Assert.Equal("Defenders left: 3 x 2000", TextAt("PanelStat/TextDefenders"));
			Assert.Equal("Tactical points this level: 27000", TextAt("PanelStat/TextTacticalPointsLevel"));
			Assert.Equal("Tactical points: 37000", TextAt("PanelStat/TextTacticalPoints"));
			game.Run(1f);
			game.Do("tap=Escape");
			game.Run(0.1f);
			Assert.False(Shown("PanelStat"));
			Assert.True(game.RunUntil(() => Shown("PanelOutro/ImageOutro"), 1.1f));
			NoExceptions();
		}

		[Theory]
		[InlineData(false, false, 0, 1)]
		[InlineData(true, false, 3, 2)]
		[InlineData(false, true, 0, 3)]
		[InlineData(true, true, 1, 1)]
		public void FinishedStateIsOneOnDesktopTwoOnMobileAndThreeForACheatRunOnlyWhenNoneWasRecorded (bool mobile, bool cheat, int before, int expected)
		{
			Directory.CreateDirectory(dataPath);
			// The save written first supplies the recorded value: mobile writes 2 even over 3, and
			// a cheat run writes 3 over 0 but keeps a recorded 1.
			File.WriteAllText(Path.Combine(dataPath, "game.sav"), "{\"gameFinished\":" + before + ",\"hiScoreGame\":0}");
			AfterLevel(mobile, cheat).Run(1.1f);
			Assert.Equal(expected, GameManager.instance.gameFinished);
			// The comma after the number keeps 1 from matching a longer value such as 12.
			Assert.Contains("\"gameFinished\":" + expected + ",", File.ReadAllText(Path.Combine(dataPath, "game.sav")));
			NoExceptions();
		}
	}
}
