using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class MainMenuTests : GameTest
	{
		[Fact]
		public void FirstLaunchWritesDefaultsAndALaterLaunchLoadsThem ()
		{
			Start("MainMenu");
			Assert.True(File.Exists(Path.Combine(dataPath, "game.sav")));
			string config = File.ReadAllText(Path.Combine(dataPath, "config.xml"));
			Assert.Contains("<resolutionWidth>1920</resolutionWidth>", config);
			Assert.Contains("<buttonShoot>Mouse0</buttonShoot>", config);
			Assert.Contains("<buttonPick>Mouse2</buttonPick>", config);

			File.WriteAllText(Path.Combine(dataPath, "config.xml"), config.Replace("<resolutionWidth>1920", "<resolutionWidth>1280").Replace("<resolutionHeight>1080", "<resolutionHeight>720").Replace("Mouse0", "Space"));
			EngineHost.Reset();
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
			Directory.CreateDirectory(dataPath);
			File.WriteAllText(Path.Combine(dataPath, "game.sav"), "{\"gameFinished\":3,\"hiScoreGame\":4200}");
			Start("MainMenu").Run(0.1f);
			Text status = Find("PanelStatusGame/TextStatus").GetComponent<Text>();
			Assert.Equal("Cheater", status.text);
			Assert.Equal(new Color32(255, 80, 80, 255), (Color32)status.color);
			Assert.Equal("0004200", TextAt("PanelScoreGame/TextHiScore"));
			AudioSource music = AudioManager.instance.GetComponent<AudioSource>();
			Assert.True(music.isPlaying && music.loop);
			Assert.Equal(AudioManager.instance.gameMusic[0], music.clip);
			NoExceptions();
		}
	}
}
