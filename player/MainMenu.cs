// The MainMenu scene and its UI prefab: title, status and hi-score, cheat message, main, options and credits menus.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// The loader and camera are set up before the scene script object is created.
		/// </summary>
		static void MainMenu ()
		{
			Loader();
			Camera();
			Obj("SceneMainMenu").Add<SceneMainMenu>();
		}

		static GameObject UIMainMenuPrefab ()
		{
			// The canvas has no parent and is the root that the function returns.
			Transform canvas = UI("UIMainMenu", null, typeof(Canvas)).transform;
			Picture("ImageTitle", canvas).gameObject.Hidden();
			GameObject video = Picture("ImageTitleVideo", canvas).gameObject;
			video.Add<VideoPlayer>();
			video.Add<MVPlayer>(m => m.videoClip = new[] { new VideoClip("TitleA", 6), new VideoClip("TitleB", 8), new VideoClip("TitleC", 10) });
			video.Hidden();
			// One EventSystem serves every panel, and each menu script is given this same
			// reference.
			EventSystem eventSystem = Obj("EventSystem", canvas).Add<EventSystem>();
			Label("TextTitle", canvas, "DEFENDER");

			GameObject main = UI("PanelMainMenu", canvas, typeof(MenuMain), typeof(Menu));
			GameObject options = UI("PanelOptions", canvas, typeof(MenuOptions), typeof(Menu));
			// Unlike the other three panels, the mobile options panel gets no Menu component.
			GameObject mobile = UI("PanelOptionsMobile", canvas, typeof(MenuOptionsMobile));
			GameObject credits = UI("PanelCredits", canvas, typeof(MenuCredits), typeof(Menu));
			Label("TextStatus", UI("PanelStatusGame", main.transform).transform, "");
			Label("TextHiScore", UI("PanelScoreGame", main.transform).transform, "");
			// The cheat label blinks through TextBlink and starts hidden.
			Label("TextCheat", main.transform, "Infinite Defense").gameObject.Add<TextBlink>().gameObject.Hidden();
			MenuMain menuMain = main.GetComponent<MenuMain>();
			menuMain.eventSystem = eventSystem;
			// Start calls LoadByName with "BackLevel", and it is the main menu's first selection.
			menuMain.firstSelectedObject = Button("ButtonStart", main.transform, "Start", menuMain, "LoadByName", "BackLevel").gameObject;
			// Each switch closes the open panel before it opens the next, so the next one's Menu leaves the cursor shown.
			Button open = Button("ButtonOptions", main.transform, "Options", main, "SetActive", false);
			// Options activates both the desktop and the mobile options panels.
			Wire(open.onClick, options, "SetActive", true);
			Wire(open.onClick, mobile, "SetActive", true);
			Button showCredits = Button("ButtonCredits", main.transform, "Credits", main, "SetActive", false);
			Wire(showCredits.onClick, credits, "SetActive", true);
			Button("ButtonQuit", main.transform, "Quit", menuMain, "Quit");

			MenuOptions menu = options.GetComponent<MenuOptions>();
			menu.eventSystem = eventSystem;
			menu.dropdownResolution = Dropdown("DropdownResolution", options.transform, menu, "SetResolution");
			menu.firstSelectedObject = menu.dropdownResolution.gameObject;
			menu.dropdownQuality = Dropdown("DropdownQuality", options.transform, menu, "SetQuality");
			menu.toggleFullscreen = Toggle("ToggleFullscreen", options.transform, menu, "SetFullscreen");
			menu.toggleVSync = Toggle("ToggleVSync", options.transform, menu, "SetVerticalSync");
			menu.sliderMaster = Slider("SliderMaster", options.transform, -80, 0, menu, "setVolumeMaster");
			menu.sliderSFX = Slider("SliderSFX", options.transform, -80, 0, menu, "setVolumeSound");
			menu.sliderMusic = Slider("SliderMusic", options.transform, -80, 0, menu, "setVolumeMusic");
			menu.toggleFpsCounter = Toggle("ToggleFpsCounter", options.transform, menu, "SetFpsCounter");
			Transform controls = UI("PanelControls", options.transform).transform;
			// Seven slots: indices 0–3 hold the fixed movement keys and 4–6 the rebindable ones.
			menu.buttonsControls = new Button[7];
			// Each entry is "name:label". "ButtonLeft:A / LeftArrow" splits into the name
			// ButtonLeft and the label "A / LeftArrow", since no label contains a colon.
			string[] fixedKeys = { "ButtonLeft:A / LeftArrow", "ButtonRight:D / RightArrow", "ButtonUp:W / UpArrow", "ButtonDown:S / DownArrow" };
			for (int i = 0; i < 4; i++)
			{
				menu.buttonsControls[i] = Button(fixedKeys[i].Split(':')[0], controls, fixedKeys[i].Split(':')[1]);
				// The movement keys are shown but cannot be clicked.
				menu.buttonsControls[i].interactable = false;
			}
			string[] keys = { "ButtonShoot", "ButtonJump", "ButtonPick" };
			for (int i = 0; i < 3; i++)
			{
				Button key = Button(keys[i], controls, "");
				// Each rebind button passes its own GameObject, so setButtonControls knows which
				// slot to change.
				Wire(key.onClick, menu, "setButtonControls", key.gameObject);
				menu.buttonsControls[4 + i] = key;
			}
			menu.buttonApply = Button("ButtonApply", options.transform, "Apply", menu, "SaveOptions");
			// Back reloads the options through LoadOptions, then hides options and shows the main
			// panel.
			Button back = Button("ButtonBack", options.transform, "Back", menu, "LoadOptions");
			Wire(back.onClick, options, "SetActive", false);
			Wire(back.onClick, main, "SetActive", true);

			MenuOptionsMobile mobileMenu = mobile.GetComponent<MenuOptionsMobile>();
			mobileMenu.eventSystem = eventSystem;
			mobileMenu.dropdownQuality = Dropdown("DropdownQuality", mobile.transform, mobileMenu, "SetQuality");
			mobileMenu.firstSelectedObject = mobileMenu.dropdownQuality.gameObject;
			mobileMenu.toggleVSync = Toggle("ToggleVSync", mobile.transform, mobileMenu, "SetVerticalSync");
			// Volume sliders run from −80 to 0, the same range as on the desktop panel.
			mobileMenu.sliderMaster = Slider("SliderMaster", mobile.transform, -80, 0, mobileMenu, "setVolumeMaster");
			mobileMenu.sliderSFX = Slider("SliderSFX", mobile.transform, -80, 0, mobileMenu, "setVolumeSound");
			mobileMenu.sliderMusic = Slider("SliderMusic", mobile.transform, -80, 0, mobileMenu, "setVolumeMusic");
			mobileMenu.toggleNeverSleepMode = Toggle("ToggleNeverSleep", mobile.transform, mobileMenu, "SetSleepMode");
			mobileMenu.toggleFpsCounter = Toggle("ToggleFpsCounter", mobile.transform, mobileMenu, "SetFpsCounter");
			mobileMenu.buttonApply = Button("ButtonApply", mobile.transform, "Apply", mobileMenu, "SaveOptions");
			Button mobileBack = Button("ButtonBack", mobile.transform, "Back", mobileMenu, "LoadOptions");
			Wire(mobileBack.onClick, mobile, "SetActive", false);
			Wire(mobileBack.onClick, main, "SetActive", true);

			MenuCredits menuCredits = credits.GetComponent<MenuCredits>();
			menuCredits.eventSystem = eventSystem;
			Label("TextCredits", credits.transform, "Credits\nDesign, code, art and sound: the Defender team");
			// Credits Back hides the credits panel and reactivates main. It is also the panel's
			// first selection.
			Button creditsBack = Button("ButtonBack", credits.transform, "Back", credits, "SetActive", false);
			Wire(creditsBack.onClick, main, "SetActive", true);
			menuCredits.firstSelectedObject = creditsBack.gameObject;

			// All four panels start hidden.
			foreach (GameObject panel in new[] { main, options, mobile, credits }) panel.Hidden();
			// Created last, so in Unity UI it draws over all its earlier siblings when shown.
			Picture("ImageBlack", canvas).gameObject.Hidden();
			return canvas.gameObject;
		}
	}
}
