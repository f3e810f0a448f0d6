/*
 * Tests the MainMenu scene: loading and saving game.sav and config.xml in dataPath, the status and
 * hi-score display, menu music, the cheat code typed on a keyboard or entered by touches, the
 * start sequence into BackLevel, cursor handling, panel navigation and the title video. Save
 * writes a minimal game.sav before launch, and Type sends one tapped key every 0.05 s. Tests that
 * launch more than once call EngineHost.Reset between launches.
 */
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
	public class MainMenuTests : GameTest
	{
		/// <summary>
		/// Writes only the two fields the menu reads; the finished value chooses the status text
		/// and colour.
		/// </summary>
		void Save (int finished, int hiScore)
		{
			Directory.CreateDirectory(dataPath);
			File.WriteAllText(Path.Combine(dataPath, "game.sav"), "{\"gameFinished\":" + finished + ",\"hiScoreGame\":" + hiScore + "}");
		}

		static AudioSource Music { get { return AudioManager.instance.GetComponent<AudioSource>(); } }

		static void Type (Game game, string keys)
		{
			// Each key is tapped and followed by 0.05 s of game time, so "harddefense" takes 0.55
			// s to type.
			foreach (char c in keys) { game.Do("tap=" + c); game.Run(0.05f); }
		}

		[Fact]
		public void FirstLaunchWritesDefaultsAndALaterLaunchLoadsThem ()
		{
			Start("MainMenu");
			// With no files in dataPath, the first launch must write game.sav and a config.xml
			// holding the default resolution and button bindings.
			Assert.True(File.Exists(Path.Combine(dataPath, "game.sav")));
			string config = File.ReadAllText(Path.Combine(dataPath, "config.xml"));
			Assert.Contains("<resolutionWidth>1920</resolutionWidth>", config);
			Assert.Contains("<buttonShoot>Mouse0</buttonShoot>", config);
			Assert.Contains("<buttonPick>Mouse2</buttonPick>", config);

			// Edits the written config to 1280 × 720 and rebinds shoot from Mouse0 to Space before
			// launching again.
			File.WriteAllText(Path.Combine(dataPath, "config.xml"), config.Replace("<resolutionWidth>1920", "<resolutionWidth>1280").Replace("<resolutionHeight>1080", "<resolutionHeight>720").Replace("Mouse0", "Space"));
			EngineHost.Reset();
			// Clearing the static binding first proves that Space is read from the file on the
			// second launch and is not left over from the first.
			Config.buttonShoot = KeyCode.None;
			Start("MainMenu");
			Assert.Equal(KeyCode.Space, Config.buttonShoot);
			Assert.Equal(1280, Screen.currentResolution.width);
			Assert.Equal(720, Screen.currentResolution.height);
			NoExceptions();
		}

		[Fact]
		public void MenuShowsTheSavedStatusAndHiScoreAndPlaysTheMenuMusic ()
		{
			Save(3, 4200);
			Start("MainMenu").Run(0.1f);
			Text status = Find("PanelStatusGame/TextStatus").GetComponent<Text>();
			// A finished value of 3 shows the red "Cheater" status.
			Assert.Equal("Cheater", status.text);
			Assert.Equal(new Color32(255, 80, 80, 255), (Color32)status.color);
			// The hi-score is padded to seven digits, so 4200 is shown as 0004200.
			Assert.Equal("0004200", TextAt("PanelScoreGame/TextHiScore"));
			Assert.True(Shown("ImageTitle") && !Shown("ImageTitleVideo"));
			AudioSource music = Music;
			Assert.True(music.isPlaying && music.loop);
			Assert.Equal(AudioManager.instance.gameMusic[0], music.clip);
			NoExceptions();
		}

		[Fact]
		public void EachFinishedStateHasItsTextAndColour ()
		{
			// Both arrays are indexed by the finished value: 0 shows green "In Progress", 1 white
			// "Finished" and 2 grey "Finished".
			string[] texts = { "In Progress", "Finished", "Finished" };
			Color32[] colours = { new Color32(50, 255, 105, 255), new Color32(255, 255, 255, 255), new Color32(200, 200, 200, 255) };
			for (int finished = 0; finished < 3; finished++)
			{
				EngineHost.Reset();
				Save(finished, 0);
				Start("MainMenu").Run(0.1f);
				Text status = Find("PanelStatusGame/TextStatus").GetComponent<Text>();
				Assert.Equal(texts[finished], status.text);
				Assert.Equal(colours[finished], (Color32)status.color);
			}
			NoExceptions();
		}

		[Fact]
		public void AHigherScoreIsSavedBackOnTheMenuUnlessCheating ()
		{
			Save(0, 4200);
			Game game = Start("MainMenu");
			game.Run(0.1f);
			// Setting 5000 points and reloading the menu beats the saved 4200, so the new score is
			// shown and written to game.sav and the points are reset to 0.
			GameManager.instance.tacticalPoints = 5000;
			SceneManager.LoadScene("MainMenu");
			game.Run(0.1f);
			Assert.Equal("0005000", TextAt("PanelScoreGame/TextHiScore"));
			Assert.Contains("\"hiScoreGame\":5000", File.ReadAllText(Path.Combine(dataPath, "game.sav")));
			Assert.Equal(0, GameManager.instance.tacticalPoints);

			// With cheat mode on, 9000 points are neither shown nor saved, and 5000 stays the
			// hi-score.
			GameManager.instance.cheatMode = true;
			GameManager.instance.tacticalPoints = 9000;
			SceneManager.LoadScene("MainMenu");
			game.Run(0.1f);
			Assert.Equal("0005000", TextAt("PanelScoreGame/TextHiScore"));
			Assert.Contains("\"hiScoreGame\":5000", File.ReadAllText(Path.Combine(dataPath, "game.sav")));
			NoExceptions();
		}

		[Fact]
		public void TypingTheCheatCodeBlinksTheMessageWithMenuInputOffThenTurnsCheatModeOn ()
		{
			Game game = Start("MainMenu");
			game.Run(0.5f);
			Type(game, "harddefense");
			game.Run(0.3f);
			// After the eleven letters, menu input is switched off and the cheat message is shown
			// blinking, but cheat mode only turns on up to 2.8 s later.
			Assert.False(Shown("UIMainMenu(Clone)/EventSystem"));
			Assert.True(Shown("PanelMainMenu/TextCheat"));
			Assert.Contains(game.Trace, l => l.EndsWith("TextCheat: "));
			Assert.False(GameManager.instance.cheatMode);
			Assert.True(game.RunUntil(() => GameManager.instance.cheatMode, 2.8f));
			game.Run(0.05f);
			Assert.Equal("Infinite Defense ON", TextAt("PanelMainMenu/TextCheat"));
			// Once cheat mode is on, the message reads "Infinite Defense ON" and the EventSystem
			// is active again.
			Assert.True(Shown("UIMainMenu(Clone)/EventSystem"));
			NoExceptions();
		}

		[Fact]
		public void AWrongKeyStartsTheCodeOverAndOnMobileElevenTouchesTurnCheatModeOn ()
		{
			Game game = Start("MainMenu");
			game.Run(0.5f);
			// The stray x resets the sequence, so the remaining letters are not enough and nothing
			// is shown even after 3.5 s.
			Type(game, "harddxefense");
			game.Run(3.5f);
			Assert.False(GameManager.instance.cheatMode);
			Assert.False(Shown("PanelMainMenu/TextCheat"));

			EngineHost.Reset();
			game = Start("MainMenu", mobile: true);
			// Ten touches do nothing; the eleventh turns cheat mode on, the same count as the
			// letters in the typed code.
			game.Do("touch=10");
			game.Run(0.5f);
			Assert.False(GameManager.instance.cheatMode);
			game.Do("touch=11");
			game.Run(0.1f);
			Assert.True(GameManager.instance.cheatMode);
			// RunUntil must return false here, which shows the "ON" text holds for the whole 0.5
			// s.
			Assert.False(game.RunUntil(() => TextAt("PanelMainMenu/TextCheat") != "Infinite Defense ON", 0.5f));
			NoExceptions();
		}

		[Fact]
		public void StartFadesMusicAndScreenHidesTheTitleAndLoadsTheBriefing ()
		{
			Game game = Start("MainMenu");
			game.Run(0.5f);
			Assert.True(Cursor.visible);
			float start = game.Now;
			game.Do("click=PanelMainMenu/ButtonStart");
			// Clicking Start switches menu input off at once, before any frame runs.
			Assert.False(Shown("UIMainMenu(Clone)/EventSystem"));
			game.Run(0.8f);
			// Checked 0.8 s into the start sequence, the music is part-way through its fade
			// (volume 0.9 to 0.94) and the black cover is half faded in.
			Assert.InRange(Music.volume, 0.9f, 0.94f);
			Assert.InRange(Find("UIMainMenu(Clone)/ImageBlack").GetComponent<CanvasRenderer>().GetAlpha(), 0.3f, 0.7f);
			game.Run(0.6f);
			// The title text is still shown 1.4 s after the click and hidden 0.2 s later.
			Assert.True(Shown("UIMainMenu(Clone)/TextTitle"));
			game.Run(0.2f);
			Assert.False(Shown("UIMainMenu(Clone)/TextTitle"));
			Assert.True(game.RunUntil(() => EngineHost.ActiveScene == "BackLevel", 2f));
			// The whole sequence from the click to BackLevel takes between 2.95 and 3.1 s, and
			// afterwards the cursor is hidden and locked.
			Assert.InRange(game.Now - start, 2.95f, 3.1f);
			Assert.False(Cursor.visible);
			Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
			NoExceptions();
		}

		[Fact]
		public void TheMenuFadeStopsWhenTheBriefingMusicStarts ()
		{
			Game game = Start("MainMenu");
			game.Run(0.1f);
			game.Do("click=PanelMainMenu/ButtonStart");
			Assert.True(game.RunUntil(() => EngineHost.ActiveScene == "BackLevel", 3.1f));
			game.Run(10f);
			// Ten seconds into BackLevel the second game track is playing, so the menu fade does
			// not stop or mute it.
			Assert.True(Music.isPlaying && Music.clip == AudioManager.instance.gameMusic[1]);
			NoExceptions();
		}

		[Fact]
		public void TheCheatMessageKeepsItsTextWhenHiddenWhileBlankedMidBlink ()
		{
			Game game = Start("MainMenu");
			game.Run(0.5f);
			Type(game, "harddefense");
			// Waits for the blink's blank phase, then hides and shows the message at that moment.
			Assert.True(game.RunUntil(() => Shown("PanelMainMenu/TextCheat") && TextAt("PanelMainMenu/TextCheat") == "", 0.5f));
			GameObject cheat = Find("PanelMainMenu/TextCheat");
			cheat.SetActive(false);
			cheat.SetActive(true);
			game.Run(1f);
			// After a second the message must show its text again rather than stay blank; this is
			// still before cheat mode adds "ON".
			Assert.Equal("Infinite Defense", TextAt("PanelMainMenu/TextCheat"));
			NoExceptions();
		}

		[Fact]
		public void MenusShowTheCursorCreditsTakeFocusAndQuitEndsTheRun ()
		{
			Game game = Start("MainMenu");
			game.Run(0.1f);
			foreach (string panel in new[] { "Options", "Credits" })
			{
				game.Do("click=PanelMainMenu/Button" + panel);
				game.Run(0.1f);
				// The cursor must stay visible and unlocked both on the Options or Credits panel
				// and after going back.
				Assert.True(Cursor.visible && Cursor.lockState == CursorLockMode.None, panel);
				game.Do("click=Panel" + panel + "/ButtonBack");
				game.Run(0.1f);
				Assert.True(Cursor.visible && Cursor.lockState == CursorLockMode.None, panel);
			}
			game.Do("click=PanelMainMenu/ButtonCredits");
			// Opening Credits selects its Back button in the EventSystem, so keyboard and gamepad
			// navigation starts there.
			Assert.Equal(Find("PanelCredits/ButtonBack"), EventSystem.current.currentSelectedGameObject);
			game.Do("click=PanelCredits/ButtonBack");
			game.Do("click=PanelMainMenu/ButtonQuit");
			game.Run(1f);
			Assert.True(game.Quit);
			NoExceptions();
		}

		[Fact]
		public void MusicFadesByItsSpeedStopsAndPlaysAgainAtAFloorVolume ()
		{
			Game game = Start("MainMenu");
			game.Run(0.1f);
			// Starting from a volume of 0.25, the fade reaches 0 and stops playback between 2.5
			// and 2.7 s of game time.
			Music.volume = 0.25f;
			game.Do("click=PanelMainMenu/ButtonStart");
			Assert.True(game.RunUntil(() => !Music.isPlaying, 2.6f));
			Assert.InRange(game.Now, 2.5f, 2.7f);
			Assert.Equal(0f, Music.volume);
			Assert.True(game.RunUntil(() => EngineHost.ActiveScene == "BackLevel", 1f));
			SceneManager.LoadScene("MainMenu");
			game.Run(0.1f);
			Assert.True(Music.isPlaying && Music.loop);
			Assert.Equal(AudioManager.instance.gameMusic[0], Music.clip);
			// Coming back to the menu restarts the looping menu track at 0.2 even though the
			// volume was left at 0.
			Assert.Equal(0.2f, Music.volume);
			NoExceptions();
		}

		[Fact]
		public void OffLinuxTheTitleVideoPlaysRandomClipsAtRandomSpeeds ()
		{
			// A fixed seed and a non-Linux platform make the menu use the video title in place of
			// the still image.
			Game game = Start("MainMenu", seed: 0, platform: RuntimePlatform.WindowsPlayer);
			game.Run(0.1f);
			Assert.False(Shown("ImageTitle"));
			VideoPlayer video = Find("ImageTitleVideo").GetComponent<VideoPlayer>();
			VideoClip[] clips = video.GetComponent<MVPlayer>().videoClip;
			for (int i = 0; i < 2; i++)
			{
				Assert.True(video.isPrepared && video.isPlaying);
				Assert.Contains(video.clip, clips);
				Assert.InRange(video.playbackSpeed, 1.5f, 3f);
				// The expected end is the clip length divided by the playback speed; for example a
				// 6 s clip at speed 2 ends 3 s later, and the stop must land within 0.05 s of
				// that.
				float speed = video.playbackSpeed, ends = game.Now + (float)video.clip.length / speed;
				Assert.True(game.RunUntil(() => !video.isPlaying, ends - game.Now + 0.05f));
				Assert.InRange(game.Now, ends - 0.05f, ends + 0.05f);
				game.Run(0.1f);
				// Each new clip gets a new playback speed, which is checked over two clips.
				Assert.NotEqual(speed, video.playbackSpeed);
			}
			NoExceptions();
		}
	}
}
