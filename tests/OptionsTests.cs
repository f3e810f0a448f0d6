/*
 * Tests the options panels of the main menu: the desktop PanelOptions with PanelControls and the
 * mobile PanelOptionsMobile. OpenOptions can write a config.xml before launch and then opens the
 * options, EachTurnsApplyOn checks that every change enables Apply and that Apply saves and
 * disables itself, and Mixer reads the audio mixer's parameters back. Changes take effect at once,
 * are written to config.xml only on Apply, and are reverted from the saved values by Back.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class OptionsTests : GameTest
	{
		/// <summary>A config.xml with these fields (the rest keep their defaults) or none, then the menu with its options open.</summary>
		Game OpenOptions (bool mobile, params (string name, object value)[] fields)
		{
			Directory.CreateDirectory(dataPath);
			// Each tuple becomes one element, so ("qualityLevel", 3) is written as
			// <qualityLevel>3</qualityLevel>; with no fields, no file is written and the defaults
			// apply.
			if (fields.Length > 0) File.WriteAllText(Path.Combine(dataPath, "config.xml"), "<ConfigData>" + string.Concat(fields.Select(f => "<" + f.name + ">" + f.value + "</" + f.name + ">")) + "</ConfigData>");
			Game game = Start("MainMenu", mobile);
			game.Run(0.1f);
			game.Do("click=PanelMainMenu/ButtonOptions");
			game.Run(0.1f);
			return game;
		}

		static T At<T> (string path) where T : Component { return Find(path).GetComponent<T>(); }

		/// <summary>Each action turns Apply on, and Apply saves and turns itself off.</summary>
		static void EachTurnsApplyOn (Game game, string panel, params string[] actions)
		{
			Button apply = At<Button>(panel + "/ButtonApply");
			Assert.False(apply.interactable);
			foreach (string action in actions)
			{
				// Inserts the panel into the target, so "click=ToggleVSync" on PanelOptions
				// becomes "click=PanelOptions/ToggleVSync".
				game.Do(action.Replace("=", "=" + panel + "/"));
				Assert.True(apply.interactable, action);
				game.Do("click=" + panel + "/ButtonApply");
				Assert.False(apply.interactable, action);
			}
		}

		/// <summary>
		/// Reads an exposed mixer parameter by name; the tests compare it with the dB values set on
		/// the sliders.
		/// </summary>
		static float Mixer (string name) { float v; AudioManager.instance.audioMixer.GetFloat(name, out v); return v; }

		/// <summary>
		/// A non-default config used by both layouts; its values are checked back on the controls
		/// after launch.
		/// </summary>
		static (string, object)[] Saved = { ("resolutionWidth", 1366), ("resolutionHeight", 768), ("qualityLevel", 3), ("fullscreenMode", "false"), ("verticalSync", 0),
			("volumeMaster", -10), ("volumeSound", -20), ("volumeMusic", -30), ("sleepMode", -1), ("fpsCounter", "true"), ("buttonShoot", "Space"), ("buttonJump", "Mouse1"), ("buttonPick", "Mouse2") };

		[Fact]
		public void OptionsShowTheConfigApplyEachChangeSaveOnApplyAndReloadOnBack ()
		{
			Game game = OpenOptions(false, Saved);
			Assert.False(Shown("PanelOptionsMobile"));
			Assert.Equal("1366 x 768", TextAt("PanelOptions/DropdownResolution/Label"));
			Dropdown quality = At<Dropdown>("PanelOptions/DropdownQuality");
			// The quality dropdown lists QualitySettings.names in order, so its value is the
			// quality level index.
			Assert.Equal(QualitySettings.names, quality.options.Select(o => o.text));
			Assert.Equal(3, quality.value);
			Assert.False(At<Toggle>("PanelOptions/ToggleFullscreen").isOn || At<Toggle>("PanelOptions/ToggleVSync").isOn);
			Assert.True(At<Toggle>("PanelOptions/ToggleFpsCounter").isOn);
			Assert.Equal(new[] { -10f, -20f, -30f }, new[] { "Master", "SFX", "Music" }.Select(s => At<Slider>("PanelOptions/Slider" + s).value));
			Assert.Equal(new[] { "Space", "Mouse1", "Mouse2" }, new[] { "Shoot", "Jump", "Pick" }.Select(s => TextAt("PanelControls/Button" + s + "/Text")));
			EachTurnsApplyOn(game, "PanelOptions", "pick=DropdownResolution,3", "click=ToggleVSync", "pick=DropdownQuality,0", "click=ToggleFullscreen",
				"slide=SliderMaster,-40", "slide=SliderSFX,-50", "slide=SliderMusic,-60", "click=ToggleFpsCounter");
			// Index 3 of the resolution dropdown is 1920 × 1080, and clicking the fullscreen
			// toggle switched fullscreen from the saved false to true.
			Assert.Equal((1920, 1080, true), (Screen.currentResolution.width, Screen.currentResolution.height, Screen.fullScreen));
			Assert.Equal((0, 1), (QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount));
			Assert.Equal((0, 1, false), (Config.qualityLevel, Config.verticalSync, Config.fpsCounter));
			Assert.Equal(new[] { -40f, -50f, -60f }, new[] { Mixer("volumeMaster"), Mixer("volumeSound"), Mixer("volumeMusic") });
			string config = File.ReadAllText(Path.Combine(dataPath, "config.xml"));
			foreach (string saved in new[] { "resolutionWidth>1920<", "qualityLevel>0<", "fullscreenMode>true<", "verticalSync>1<", "volumeMusic>-60<", "fpsCounter>false<" })
				Assert.Contains(saved, config);

			// Moving the music slider to -70 without Apply, then pressing Back, reloads the saved
			// -60 into both Config and the mixer.
			game.Do("slide=PanelOptions/SliderMusic,-70");
			game.Do("click=PanelOptions/ButtonBack");
			Assert.Equal(-60f, Config.volumeMusic);
			Assert.Equal(-60f, Mixer("volumeMusic"));
			Assert.True(Shown("PanelMainMenu"));
			NoExceptions();
		}

		[Fact]
		public void AControlButtonTakesTheNextKeyButNotArrowsOrWasdAndEscapeClearsIt ()
		{
			Game game = OpenOptions(false);
			Text shoot = At<Text>("PanelControls/ButtonShoot/Text");
			game.Do("click=PanelControls/ButtonShoot");
			// The tap that clicked the button is not taken as the new binding; the label shows
			// "..." while it waits, with menu input and the cursor switched off.
			game.Do("tap=Mouse0");
			game.Run(0.05f);
			Assert.Equal("...", shoot.text);
			Assert.False(Shown("UIMainMenu(Clone)/EventSystem") || Cursor.visible);
			game.Run(0.1f);
			// W and LeftArrow are refused: the old Mouse0 binding is kept and menu input comes
			// back, so the button is clicked again before each try.
			foreach (string refused in new[] { "w", "LeftArrow" })
			{
				game.Do("tap=" + refused);
				game.Run(0.1f);
				Assert.Equal(KeyCode.Mouse0, Config.buttonShoot);
				Assert.True(Shown("UIMainMenu(Clone)/EventSystem") && Cursor.visible);
				game.Do("click=PanelControls/ButtonShoot");
				game.Run(0.2f);
			}
			game.Do("tap=space");
			game.Run(0.1f);
			Assert.Equal(KeyCode.Space, Config.buttonShoot);
			Assert.Equal("Space", shoot.text);
			game.Do("click=PanelControls/ButtonPick");
			game.Run(0.2f);
			// Escape clears the binding to None rather than cancelling, and Apply writes None to
			// the file.
			game.Do("tap=escape");
			game.Run(0.1f);
			Assert.Equal(KeyCode.None, Config.buttonPick);
			Assert.Equal("None", TextAt("PanelControls/ButtonPick/Text"));
			game.Do("click=PanelOptions/ButtonApply");
			Assert.Contains("<buttonPick>None</buttonPick>", File.ReadAllText(Path.Combine(dataPath, "config.xml")));
			NoExceptions();
		}

		[Fact]
		public void OnMobileTheMobileOptionsShowTheConfigApplyEachChangeAndSave ()
		{
			Game game = OpenOptions(true, Saved);
			Assert.False(Shown("PanelOptions"));
			Assert.Equal("High", TextAt("PanelOptionsMobile/DropdownQuality/Label"));
			Assert.False(At<Toggle>("PanelOptionsMobile/ToggleVSync").isOn);
			// The saved sleepMode of -1 (Unity's SleepTimeout.NeverSleep) shows as the never-sleep
			// toggle on.
			Assert.True(At<Toggle>("PanelOptionsMobile/ToggleNeverSleep").isOn && At<Toggle>("PanelOptionsMobile/ToggleFpsCounter").isOn);
			Assert.Equal(new[] { -10f, -20f, -30f }, new[] { "Master", "SFX", "Music" }.Select(s => At<Slider>("PanelOptionsMobile/Slider" + s).value));
			EachTurnsApplyOn(game, "PanelOptionsMobile", "pick=DropdownQuality,1", "click=ToggleVSync", "slide=SliderMaster,-40", "slide=SliderSFX,-50",
				"slide=SliderMusic,-60", "click=ToggleNeverSleep", "click=ToggleFpsCounter");
			// Turning never-sleep off sets the sleep timeout to -2, SleepTimeout.SystemSetting;
			// clicking again without Apply sets -1, and Back restores the saved -2.
			Assert.Equal((1, 1, -2), (QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount, Screen.sleepTimeout));
			Assert.Equal(new[] { -40f, -50f, -60f }, new[] { Mixer("volumeMaster"), Mixer("volumeSound"), Mixer("volumeMusic") });
			string config = File.ReadAllText(Path.Combine(dataPath, "config.xml"));
			foreach (string saved in new[] { "qualityLevel>1<", "verticalSync>1<", "volumeSound>-50<", "sleepMode>-2<", "fpsCounter>false<" })
				Assert.Contains(saved, config);
			game.Do("click=PanelOptionsMobile/ToggleNeverSleep");
			Assert.Equal(-1, Screen.sleepTimeout);
			game.Do("click=PanelOptionsMobile/ButtonBack");
			Assert.Equal(-2, Config.sleepMode);
			NoExceptions();
		}

		[Fact]
		public void TheFpsCounterIsDrawnOnlyWhileItIsOn ()
		{
			Game game = OpenOptions(false);
			game.Run(0.3f);
			Assert.DoesNotContain(game.Trace, l => l.Contains(" fps"));
			game.Do("click=PanelOptions/ToggleFpsCounter");
			game.Run(0.3f);
			// The counter draws a line such as "gui 60 fps" followed by a line break and the frame
			// time in milliseconds with one decimal, written either as a real or an escaped
			// newline.
			Assert.Contains(game.Trace, l => Regex.IsMatch(l, @"gui \d+ fps(\n|\\n)\(\d+\.\d ms\)$"));
			game.Do("click=PanelOptions/ToggleFpsCounter");
			game.Run(0.1f);
			// Switching the counter off must leave nothing drawn in the GUI.
			Assert.Empty(EngineHost.GuiDrawn);
			NoExceptions();
		}
	}
}
