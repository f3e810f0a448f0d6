/*
 * Keeps the game's shared state and drives its on-screen presentation from one persistent
 * singleton that other scripts reach through the static instance. CreateUI instantiates one of
 * three canvas prefabs and caches its named children. PlayerStatus refreshes those children each
 * time it is called, with points, the weapon meter, hit point icons and life icons. When the
 * defender dies, PlayerStatus hands the wreck to PlayerRespawn, which chains the black fade,
 * LiftMove and CreatePlayer to bring a new defender up on the lift. Screen flashes, the kill-all
 * pulse, autopilot movement, a wait-or-skip helper and main menu cheat entry run as coroutines or
 * per-frame checks on this same object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake by the first GameManager to wake; later copies are destroyed there.
	/// </summary>
	public static GameManager instance;

	/// <summary>
	/// Used only in Awake in this class, to load the "game" save or write it when the file is
	/// missing.
	/// </summary>
	DataManager dataManager = new DataManager ();

	/// <summary>
	/// CreateUI compares these prefabs by name to decide which children to look up, so the three
	/// canvas prefabs need distinct names.
	/// </summary>
	[Header ("UI Objects")]
	public GameObject uIMainMenuPrefab;
	public GameObject uILevelPrefab;
	public GameObject uIBackLevelPrefab;

	/// <summary>
	/// CreateUI only instantiates while this is null. A destroyed canvas compares equal to null in
	/// Unity, so once a scene change removes it, the next CreateUI call builds a fresh one.
	/// </summary>
	private GameObject menuCanvas;
	/// <summary>
	/// White overlay faded by ScreenFlashCoroutine; it is looked up only when the level prefab is
	/// built.
	/// </summary>
	private GameObject imageWhite;
	/// <summary>
	/// These references are filled by CreateUI from the instantiated canvas; each stays null, or
	/// points at the last canvas, until its matching prefab is built.
	/// </summary>
	[HideInInspector]
	public GameObject panelLevelMenu;
	[HideInInspector]
	public GameObject textLevelIntro;
	[HideInInspector]
	public GameObject textLevelLocation;
	[HideInInspector]
	public GameObject textReadyDefender;
	[HideInInspector]
	public GameObject textVictory;
	[HideInInspector]
	public GameObject textGameOver;
	[HideInInspector]
	public GameObject imageBlack;
	[HideInInspector]
	public GameObject panelMainMenu;
	[HideInInspector]
	public GameObject imageTitle;
	[HideInInspector]
	public GameObject imageTitleVideo;
	[HideInInspector]
	public GameObject textStatusGame;
	[HideInInspector]
	public GameObject textHiScoreGame;
	[HideInInspector]
	public GameObject textCheat;
	[HideInInspector]
	public GameObject panelIntro;
	[HideInInspector]
	public GameObject panelBinaryMap;
	[HideInInspector]
	public GameObject panelStat;
	[HideInInspector]
	public GameObject panelPressFire;
	[HideInInspector]
	public GameObject textInfo;
	[HideInInspector]
	public GameObject textPressFire;
	[HideInInspector]
	public GameObject panelOutro;
	[HideInInspector]
	public GameObject panelHudOne;
	[HideInInspector]
	public GameObject sliderMPS;
	[HideInInspector]
	public GameObject imageHP1;
	[HideInInspector]
	public GameObject imageHP2;
	[HideInInspector]
	public GameObject imageHPFrame3;
	[HideInInspector]
	public GameObject imageHP3;
	[HideInInspector]
	public GameObject imageLive1;
	[HideInInspector]
	public GameObject imageLive2;
	[HideInInspector]
	public GameObject imageLive3;
	[HideInInspector]
	public GameObject textPoints;
	[HideInInspector]
	public GameObject textTime;
	[HideInInspector]
	public GameObject textForceShield;
	[HideInInspector]
	public GameObject textWeaponBox;
	[HideInInspector]
	public GameObject textIbeamBox;
	[HideInInspector]
	public GameObject textExtraLife;
	[HideInInspector]
	public GameObject panelVirtualJoypad;
	/// <summary>
	/// Overwritten on every ScreenFlash call, so it only holds the most recent flash.
	/// </summary>
	[HideInInspector]
	public Coroutine screenFlashCoroutine;

	[Header ("Player Object")]
	public GameObject defenderPrefab;

	/// <summary>
	/// Set to null the moment the defender dies and refilled by CreatePlayer during respawn, so
	/// null means "between lives".
	/// </summary>
	[HideInInspector]
	public GameObject player;
	[HideInInspector]
	public GameObject ground;
	/// <summary>
	/// Not assigned in this class; LiftMove and PlayerRespawn need all of them set before they run.
	/// </summary>
	[HideInInspector]
	public GameObject groundRight, groundLeft, groundLift, groundLiftLightRight, groundLiftLightLeft;
	[HideInInspector]
	public bool beginLevel;
	[HideInInspector]
	public bool gameOver;
	[HideInInspector]
	public bool beginGameOver;
	[HideInInspector]
	public bool abortGame;
	[HideInInspector]
	public bool levelComplete;
	[HideInInspector]
	public bool cheatMode;
	/// <summary>
	/// Written here as 0 when control is handed back and as 1 on death and during autopilot.
	/// </summary>
	[HideInInspector]
	public int playerControlLevel;
	/// <summary>
	/// Point buffer: PlayerStatus adds it to every tactical counter and then zeroes it, but only
	/// while a player exists.
	/// </summary>
	[HideInInspector]
	public int newPoints;
	/// <summary>
	/// The HUD shows at most three life icons; on death this drops by one unless cheat mode is on,
	/// and at zero a death sets gameOver.
	/// </summary>
	[HideInInspector]
	public int playerLives;
	/// <summary>
	/// Picks the "Ready Defender" message in PlayerRespawn: 1, 2 or 3 lost lives select Two, Three
	/// or Four.
	/// </summary>
	[HideInInspector]
	public int playerLivesLost;
	/// <summary>
	/// Hit points given to each respawned defender, whatever the old one had left.
	/// </summary>
	[HideInInspector]
	public int playerHP;
	[HideInInspector]
	public float playerJumpForce;
	[HideInInspector]
	public int playerSmallKillCount;
	[HideInInspector]
	public int playerLargeKillCount;
	[HideInInspector]
	public int enemyKilled;
	[HideInInspector]
	public bool killAllEnemies;
	[HideInInspector]
	public bool retreatAllEnemies;
	[HideInInspector]
	public int gameFinished;
	[HideInInspector]
	public int tacticalPointsHiScoreGame;
	/// <summary>
	/// All counters from here down to tacticalPointsForExtraLife get the same increment in
	/// PlayerStatus; this class only zeroes them in Awake.
	/// </summary>
	[HideInInspector]
	public int tacticalPoints;
	[HideInInspector]
	public int tacticalPointsLevel;
	[HideInInspector]
	public int tacticalPointsForShield;
	[HideInInspector]
	public int tacticalPointsForWeapon;
	[HideInInspector]
	public int tacticalPointsForWeaponIbeam;
	[HideInInspector]
	public int tacticalPointsForExtraLife;
	/// <summary>
	/// Stops PlayerStatus from handling the same death twice; CreatePlayer clears it for the new
	/// defender.
	/// </summary>
	[HideInInspector]
	public bool playerDestroyed;
	/// <summary>
	/// Checked, together with escButton and any touch, by PressButtonOrWait to skip a wait.
	/// </summary>
	[HideInInspector]
	public KeyCode fireButton;
	[HideInInspector]
	public KeyCode escButton;

	private GameObject playerWeaponSystems;
	private GameObject playerWeaponHam;
	private GameObject playerWeaponCannon;
	private GameObject playerWeaponPF;
	private GameObject playerWeaponIBeam;
	/// <summary>
	/// One key name per entry, matched in order, one key press per step, by CheatSystem.
	/// </summary>
	private string[] cheatCode;
	private int cheatCodeIndex;
	/// <summary>
	/// Seconds the cheat message stays up, with menu input disabled, before cheat mode is switched
	/// on.
	/// </summary>
	private float cheatMessageTime;

	/// <summary>
	/// Fetched again from the main camera in CreatePlayer and LiftMove, because the camera can
	/// change between scenes.
	/// </summary>
	private CameraTools cameraTools;

	/// <summary>
	/// Duplicate check, default state and save file setup; runs before any Start in the scene.
	/// </summary>
	void Awake () 
	{
		//check if an instance of the game manager exist, if not then assign "this" to instance
		if (instance == null)     
			instance = this;

		//if "this" is not instance then destroys the current game object
		else if (instance != this)         
			Destroy (gameObject);  

		//we don't want to destroy this game object, ever
		DontDestroyOnLoad (gameObject);

		// Escape is fixed here, while the fire key comes from Config in Start.
		escButton = KeyCode.Escape;

		//initial values
		gameOver = false;
		abortGame = false;
		playerControlLevel = 0;
		tacticalPoints = 0;
		tacticalPointsLevel = 0;
		tacticalPointsForShield = 0;
		tacticalPointsForWeapon = 0;
		tacticalPointsForWeaponIbeam = 0;
		tacticalPointsForExtraLife = 0;
		newPoints = 0;
		// Two lives at start, so the HUD shows Live2 and Live3.
		playerLives = 2;
		playerLivesLost = 0;
		playerHP = 2;

		playerDestroyed = false;

		cheatCode = new string[]
		{
			"h",
			"a",
			"r",
			"d",
			"d",
			"e",
			"f",
			"e",
			"n",
			"s",
			"e"
		};

		cheatCodeIndex = 0;
		cheatMessageTime = 3f;

		// Looks for game.sav in the persistent data folder; when it is absent, SaveGame is called
		// with the same name instead of LoadGame.
		if (System.IO.File.Exists (Application.persistentDataPath + "/game.sav")) 
		{
			dataManager.LoadGame ("game");
		} 
		else 
		{
			dataManager.SaveGame ("game");
		}
	}

	void Start () 
	{
		// Read once here; this class never re-reads Config.buttonShoot.
		fireButton = Config.buttonShoot;
	}
	
	void Update () 
	{
		//enable cheat mode by entering characters "harddefense" on the keyboard, or with more than 10 fingers on the screen
		CheatSystem ();
	}

	void FixedUpdate () 
	{
		
	}

	void LateUpdate () 
	{
		
	}

	/// <summary>
	/// Builds a canvas from the given prefab and caches references by child path. Transform.Find
	/// returns null for a missing child, and reading .gameObject from it throws, so every named
	/// path must exist in its prefab. ImageBlack must exist in all three prefabs.
	/// </summary>
	public void CreateUI(GameObject menu)
	{
		if (menuCanvas == null) 
		{
			menuCanvas = Instantiate (menu);
			menuCanvas.SetActive (true);

			// Looked up for every prefab, because the fades and respawn need it on every screen.
			imageBlack = menuCanvas.transform.Find ("ImageBlack").gameObject;

			// For example, passing uILevelPrefab fills only the HUD and level fields below; the
			// main menu fields keep their old values.
			if (menu.name == uIMainMenuPrefab.name) 
			{
				panelMainMenu = menuCanvas.transform.Find ("PanelMainMenu").gameObject;
				panelMainMenu.SetActive (true);

				imageTitle = menuCanvas.transform.Find ("ImageTitle").gameObject;
				imageTitleVideo = menuCanvas.transform.Find ("ImageTitleVideo").gameObject;
				textStatusGame = panelMainMenu.transform.Find ("PanelStatusGame/TextStatus").gameObject;
				textHiScoreGame = panelMainMenu.transform.Find ("PanelScoreGame/TextHiScore").gameObject;
				textCheat = panelMainMenu.transform.Find ("TextCheat").gameObject;	
			}

			if (menu.name == uIBackLevelPrefab.name) 
			{
				panelIntro = menuCanvas.transform.Find ("PanelIntro").gameObject;
				panelBinaryMap = menuCanvas.transform.Find ("PanelBinaryMap").gameObject;
				panelStat = menuCanvas.transform.Find ("PanelStat").gameObject;
				panelPressFire = menuCanvas.transform.Find ("PanelPressFire").gameObject;
				textInfo = panelPressFire.transform.Find ("TextInfo").gameObject;
				textPressFire = panelPressFire.transform.Find ("TextPressFire").gameObject;
				panelOutro = menuCanvas.transform.Find ("PanelOutro").gameObject;
			}

			if (menu.name == uILevelPrefab.name) 
			{
				panelLevelMenu = menuCanvas.transform.Find ("PanelLevelMenu").gameObject;
				// The level menu starts hidden; other code is expected to show it.
				panelLevelMenu.SetActive (false);

				panelVirtualJoypad = menuCanvas.transform.Find ("PanelVirtualJoypad").gameObject;

				imageWhite = menuCanvas.transform.Find ("ImageWhite").gameObject;
				textLevelIntro = menuCanvas.transform.Find ("TextLevelIntro").gameObject;
				textLevelLocation = textLevelIntro.transform.Find ("TextLevelLocation").gameObject;
				textReadyDefender = menuCanvas.transform.Find ("TextReadyDefender").gameObject;
				textVictory = menuCanvas.transform.Find ("TextVictory").gameObject;
				textGameOver = menuCanvas.transform.Find ("TextGameOver").gameObject;

				// PlayerStatus reads these HUD references each call, so it must not run before the
				// level canvas exists.
				panelHudOne = menuCanvas.transform.Find ("PanelHudOne").gameObject;
				sliderMPS = panelHudOne.transform.Find ("PanelMPS/SliderMPS").gameObject;
				imageHP1 = panelHudOne.transform.Find ("PanelHP/HP1").gameObject;
				imageHP2 = panelHudOne.transform.Find ("PanelHP/HP2").gameObject;
				imageHPFrame3 = panelHudOne.transform.Find ("PanelHP/HPFrame3").gameObject;
				imageHP3 = panelHudOne.transform.Find ("PanelHP/HP3").gameObject;
				imageLive1 = panelHudOne.transform.Find ("PanelLives/Live1").gameObject;
				imageLive2 = panelHudOne.transform.Find ("PanelLives/Live2").gameObject;
				imageLive3 = panelHudOne.transform.Find ("PanelLives/Live3").gameObject;
				textPoints = panelHudOne.transform.Find ("PanelPoints/TextPoints").gameObject;
				textTime = panelHudOne.transform.Find ("PanelTime/TextTime").gameObject;
				textForceShield = panelHudOne.transform.Find ("TextForceShield").gameObject;
				textIbeamBox = panelHudOne.transform.Find ("TextIBeamBox").gameObject;
				textWeaponBox = panelHudOne.transform.Find ("TextWeaponBox").gameObject;
				textExtraLife = panelHudOne.transform.Find ("TextExtraLife").gameObject;
			}

		}
	}

	/// <summary>
	/// Raises the black overlay's alpha from 0 at 1.55 per second and stops once it passes 1, after
	/// about 0.65 s. For example, at 60 fps it takes about 39 frames. The overlay is left active
	/// and opaque.
	/// </summary>
	public IEnumerator FadeOutRaw() 
	{
		//fade in
		imageBlack.GetComponent<CanvasRenderer> ().SetAlpha (0f);
		float imageBlackAlpha = imageBlack.GetComponent<CanvasRenderer> ().GetAlpha ();
		imageBlack.SetActive (true);

		while (imageBlackAlpha <= 1f) 
		{
			imageBlackAlpha += 1.55f * Time.deltaTime;
			imageBlack.GetComponent<CanvasRenderer> ().SetAlpha (imageBlackAlpha);
			yield return null;
		}
	}

	/// <summary>
	/// Lowers the black overlay's alpha from 1 at 0.6 per second, over about 1.7 s, then hides the
	/// overlay.
	/// </summary>
	public IEnumerator FadeInRaw() 
	{
		//fade out
		imageBlack.GetComponent<CanvasRenderer> ().SetAlpha (1f);
		float imageBlackAlpha = imageBlack.GetComponent<CanvasRenderer> ().GetAlpha ();
		imageBlack.SetActive (true);

		while (imageBlackAlpha >= 0f) 
		{
			imageBlackAlpha -= 0.6f * Time.deltaTime;
			imageBlack.GetComponent<CanvasRenderer> ().SetAlpha (imageBlackAlpha);
			yield return null;
		}
		imageBlack.SetActive (false);
	}

	//------------------------flash effect----------------------------

	//when hit: speedIn = 8, speedOut = 2, pauseInBetween = 0.1, flashStrength = 1
	//when kill: speedIn = 8, speedOut = 2, pauseInBetween = 2, flashStrength = 0.1
	public void ScreenFlash(float speedIn, float speedOut, float pauseInBetween , float flashStrength)
	{
		screenFlashCoroutine = StartCoroutine (ScreenFlashCoroutine (speedIn, speedOut, pauseInBetween, flashStrength));
	}

	/// <summary>
	/// Needs imageWhite, which exists only after the level prefab has been built.
	/// </summary>
	private IEnumerator ScreenFlashCoroutine(float speedIn, float speedOut, float pauseInBetween , float flashStrength)
	{
		imageWhite.SetActive (true);

		//clamp flashStrength
		if (flashStrength > 1f) 
		{
			flashStrength = 1f;
		} 
		else if (flashStrength < 0f) 
		{
			flashStrength = 0f;
		}

		Image imageWhiteComponent = imageWhite.GetComponent<Image> ();
		imageWhiteComponent.color = new Color (1f, 1f, 1f, 0f);

		// For example, with speedIn 8 at 60 fps alpha rises about 0.133 per frame. It passes a
		// strength of 1 on the 8th frame, at about 1.07, and the next line snaps it back to
		// exactly flashStrength.
		while (imageWhiteComponent.color.a <= flashStrength) 
		{
			imageWhiteComponent.color = new Color (imageWhiteComponent.color.r, imageWhiteComponent.color.g, imageWhiteComponent.color.b, imageWhiteComponent.color.a + speedIn * Time.deltaTime);
			yield return null;
		}

		imageWhiteComponent.color = new Color (1f, 1f, 1f, flashStrength);
		// Hold time at full strength before fading out.
		yield return new WaitForSeconds (pauseInBetween);

		// The loop ends once alpha drops below 0; with speedOut 2 a full-strength flash fades in
		// about 0.5 s.
		while (imageWhiteComponent.color.a >= 0f) 
		{
			imageWhiteComponent.color = new Color (imageWhiteComponent.color.r, imageWhiteComponent.color.g, imageWhiteComponent.color.b, imageWhiteComponent.color.a - speedOut * Time.deltaTime);
			yield return null;
		}

		// Resets alpha to 0 before hiding, so the next flash starts clean even if the last step
		// overshot below zero.
		imageWhiteComponent.color = new Color (1f, 1f, 1f, 0f);
		imageWhite.SetActive (false);
	}

	//--------------------defender functions-------------------------

	public void CreatePlayer(int hp, float jForce, Vector2 pos)
	{
		cameraTools = Camera.main.GetComponent<CameraTools> ();

		// When a defender already exists the call does nothing, including not moving it to pos.
		if (player == null) 
		{
			player = Instantiate (defenderPrefab);
			cameraTools.followObject = player.transform;
			player.GetComponent<DefenderControls> ().jumpForce = jForce;
			player.GetComponent<Defender> ().hitPoints = hp;
			player.transform.position = new Vector3 (pos.x, pos.y, 0f);

			//weapon system and types images
			playerWeaponSystems = player.transform.Find ("WeaponSystems").gameObject;
			playerWeaponHam = player.transform.Find ("WeaponSystems/WeaponHam").gameObject;
			playerWeaponCannon = player.transform.Find ("WeaponSystems/WeaponCannon").gameObject;
			playerWeaponPF = player.transform.Find ("WeaponSystems/WeaponPF").gameObject;
			playerWeaponIBeam = player.transform.Find ("WeaponSystems/WeaponIBeam").gameObject;

			// Lets PlayerStatus resume HUD updates and death detection for the new defender.
			playerDestroyed = false;
		}
	}

	/// <summary>
	/// Does nothing while player is null, so points collected into newPoints during a respawn stay
	/// buffered until the new defender exists.
	/// </summary>
	public void PlayerStatus()
	{
		if (player != null) 
		{
			//player touches icons
			if (newPoints != 0) 
			{
				// For example, newPoints 50 with tacticalPoints 120 gives 170, every other counter
				// also gains 50, and the buffer goes back to 0.
				tacticalPoints += newPoints;
				tacticalPointsLevel += newPoints;
				tacticalPointsForShield += newPoints;
				tacticalPointsForWeapon += newPoints;
				tacticalPointsForWeaponIbeam += newPoints;
				tacticalPointsForExtraLife += newPoints;
				newPoints = 0;
			}

			// "000000" pads to six digits, so 170 shows as "000170"; values above 999999 print
			// with more digits.
			textPoints.GetComponent<Text> ().text = tacticalPoints.ToString ("000000");

			if (!playerDestroyed) 
			{
				//weapon status
				if (playerWeaponSystems != null) 
				{
					// Only the first active weapon, checked in the order Ham, Cannon, PF, IBeam,
					// drives the meter. Its label is shown and the other three are hidden, each
					// looked up with Find on every call.
					if (playerWeaponHam.activeSelf) 
					{
						panelHudOne.transform.Find ("PanelMPS/TextHam1000").gameObject.SetActive (true);
						panelHudOne.transform.Find ("PanelMPS/TextCannon").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextPF").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextIBeam").gameObject.SetActive (false);
						// Ham: the meter jumps to full on a shot and drains at 1/fireDelay per
						// second. For example, a fireDelay of 0.5 empties it from 1 in 0.5 s.
						if (playerWeaponHam.GetComponent<DefenderWeaponHam> ().fireAway) 
						{
							sliderMPS.GetComponent<Slider> ().value = 1f;
						} 
						else if (sliderMPS.GetComponent<Slider> ().value >= 0f) 
						{
							sliderMPS.GetComponent<Slider> ().value = Mathf.MoveTowards (sliderMPS.GetComponent<Slider> ().value, 0f, Time.deltaTime / playerWeaponHam.GetComponent<DefenderWeaponHam> ().fireDelay);
						}
					} 
					else if (playerWeaponCannon.activeSelf) 
					{
						panelHudOne.transform.Find ("PanelMPS/TextHam1000").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextCannon").gameObject.SetActive (true);
						panelHudOne.transform.Find ("PanelMPS/TextPF").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextIBeam").gameObject.SetActive (false);
						// Cannon: the meter is full while the round is loaded and drops by
						// 1/roundAmmo per call while firing. For example, a roundAmmo of 4 lowers
						// it by 0.25.
						if (playerWeaponCannon.GetComponent<DefenderWeaponCannon> ().currentAmmo >= playerWeaponCannon.GetComponent<DefenderWeaponCannon> ().roundAmmo) 
						{
							sliderMPS.GetComponent<Slider> ().value = 1f;
						} 
						else if (playerWeaponCannon.GetComponent<DefenderWeaponCannon> ().fireAway) 
						{
							sliderMPS.GetComponent<Slider> ().value = Mathf.MoveTowards (sliderMPS.GetComponent<Slider> ().value, 0f, 1f / playerWeaponCannon.GetComponent<DefenderWeaponCannon> ().roundAmmo);
						}
					} 
					else if (playerWeaponPF.activeSelf) 
					{
						panelHudOne.transform.Find ("PanelMPS/TextHam1000").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextCannon").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextPF").gameObject.SetActive (true);
						panelHudOne.transform.Find ("PanelMPS/TextIBeam").gameObject.SetActive (false);
						// PF: while charging, the meter moves toward 100 at 1/maxFireChargeTime
						// per second, and the Slider clamps it to its own maximum. With a 0 to 1
						// slider, a maxFireChargeTime of 2 fills it in 2 s. With no charge it
						// resets to 0.
						if (playerWeaponPF.GetComponent<DefenderWeaponPF> ().fireChargeTime > 0f) 
						{
							sliderMPS.GetComponent<Slider> ().value = Mathf.MoveTowards (sliderMPS.GetComponent<Slider> ().value, 100f, Time.deltaTime / playerWeaponPF.GetComponent<DefenderWeaponPF> ().maxFireChargeTime);
						} 
						else if (playerWeaponPF.GetComponent<DefenderWeaponPF> ().fireChargeTime <= 0f) 
						{
							sliderMPS.GetComponent<Slider> ().value = 0f;
						}
					} 
					else if (playerWeaponIBeam.activeSelf) 
					{
						panelHudOne.transform.Find ("PanelMPS/TextHam1000").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextCannon").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextPF").gameObject.SetActive (false);
						panelHudOne.transform.Find ("PanelMPS/TextIBeam").gameObject.SetActive (true);
						// IBeam: the meter rises at 1/fireDelay per second while firing and drops
						// straight to 0 otherwise.
						if (playerWeaponIBeam.GetComponent<DefenderWeaponIBeam> ().fireAway) 
						{
							sliderMPS.GetComponent<Slider> ().value = Mathf.MoveTowards (sliderMPS.GetComponent<Slider> ().value, 100f, Time.deltaTime / playerWeaponIBeam.GetComponent<DefenderWeaponIBeam> ().fireDelay);
						} 
						else if (sliderMPS.GetComponent<Slider> ().value >= 0f) 
						{
							sliderMPS.GetComponent<Slider> ().value = 0f;
						}
					}
				}

				//hitpoints' images visibility
				if (player.GetComponent<Defender> ().hitPoints >= 3) 
				{
					imageHP1.SetActive (true);
					imageHP2.SetActive (true);

					//requires energy globe
					if (imageHPFrame3.activeSelf) 
					{
						imageHP3.SetActive (true);
					}
				} 
				else if (player.GetComponent<Defender> ().hitPoints == 2) 
				{
					imageHP1.SetActive (true);
					imageHP2.SetActive (true);

					//requires energy globe
					if (imageHPFrame3.activeSelf) 
					{
						imageHP3.SetActive (false);
					}
				} 
				else if (player.GetComponent<Defender> ().hitPoints == 1) 
				{
					imageHP1.SetActive (true);
					imageHP2.SetActive (false);

					//requires energy globe
					if (imageHPFrame3.activeSelf) 
					{
						imageHP3.SetActive (false);
					}
				} 
				else 
				{
					imageHP1.SetActive (false);
					imageHP2.SetActive (false);

					//requires energy globe
					if (imageHPFrame3.activeSelf) 
					{
						imageHP3.SetActive (false);
					}
				}

				//lives's images visibility
				if (playerLives >= 3) 
				{
					imageLive1.SetActive (true);
					imageLive2.SetActive (true);
					imageLive3.SetActive (true);
				} 
				else if (playerLives == 2) 
				{
					imageLive1.SetActive (false);
					imageLive2.SetActive (true);
					imageLive3.SetActive (true);
				} 
				else if (playerLives == 1) 
				{
					imageLive1.SetActive (false);
					imageLive2.SetActive (false);
					imageLive3.SetActive (true);
				} 
				else 
				{
					imageLive1.SetActive (false);
					imageLive2.SetActive (false);
					imageLive3.SetActive (false);
				}

				//player is destroyed
				if (player.GetComponent<Defender> ().dead) 
				{
					playerDestroyed = true;
					player.GetComponent<Rigidbody2D> ().gravityScale = 1f;
					playerControlLevel = 1;

					// A death with lives left starts a respawn; a death at 0 lives sets gameOver
					// and leaves player set to the wreck.
					if (playerLives > 0) 
					{
						if (!cheatMode) 
						{
							playerLives -= 1;
							playerLivesLost += 1;
						}
						// Player is cleared before the respawn starts, so PlayerStatus stops
						// reading the wreck and CreatePlayer is free to spawn again. The wreck is
						// passed along so its jump force can be copied, and it is destroyed 10 s
						// after death.
						GameObject tempObject = player;
						player = null;
						StartCoroutine (PlayerRespawn (tempObject));
						Destroy (tempObject, 10f);
					} 
					else 
					{
						gameOver = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs the respawn sequence: lower the lift behind a black fade, spawn the new defender on it,
	/// show the ready message, and raise the lift while fading back in.
	/// </summary>
	IEnumerator PlayerRespawn (GameObject pp) 
	{
		//lift properties
		float lowerHeight = -45f;
		float upperHeight = -35f;

		// Leaves the death on screen for a second before fading.
		yield return new WaitForSeconds (1f);

		// Not awaited, so the fade to black runs while the lift descends.
		StartCoroutine (FadeOutRaw ());

		// Lift velocity is speed times Time.deltaTime. If that is a 0.02 fixed step, 360 gives 7.2
		// units per second, and the 10 units from -35 to -45 take about 1.4 s.
		yield return StartCoroutine (LiftMove ("down", lowerHeight, upperHeight, 360f, false));

		// Spawns 3 units above the lift surface, with playerHP rather than the old defender's
		// remaining hit points.
		CreatePlayer (playerHP, pp.GetComponent<DefenderControls> ().jumpForce, new Vector2 (groundLift.transform.position.x, groundLift.transform.position.y + 3f));
		// The Player tag is withheld until the end of this sequence, about 3.5 s after the lift
		// stops rising.
		player.tag = "Untagged";

		// Past three lost lives no message is set, and the text is not shown.
		if (playerLivesLost == 1) 
		{
			textReadyDefender.GetComponent<Text> ().text = "Ready\nDefender Two";
			textReadyDefender.SetActive (true);
		} 
		else if (playerLivesLost == 2) 
		{
			textReadyDefender.GetComponent<Text> ().text = "Ready\nDefender Three";
			textReadyDefender.SetActive (true);
		}
		else if (playerLivesLost == 3) 
		{
			textReadyDefender.GetComponent<Text> ().text = "Ready\nDefender Four";
			textReadyDefender.SetActive (true);
		}

		yield return new WaitForSeconds (1f);

		// The fade in runs while the lift rises at 240, which is slower than the descent at 360.
		StartCoroutine (FadeInRaw ());

		yield return StartCoroutine (LiftMove ("up", lowerHeight, upperHeight, 240f, false));

		yield return new WaitForSeconds (0.5f);

		textReadyDefender.SetActive (false);

		// Control returns before the tag does, so the defender can move for 3 s before it carries
		// the Player tag again.
		playerControlLevel = 0;

		yield return new WaitForSeconds (3f);

		player.tag = "Player";
	}

	/// <summary>
	/// Drives the defender horizontally toward vecPos.x after delayMove seconds. A force of mass
	/// times 15 gives an acceleration of 15 units per second squared, before drag. The defender has
	/// to pass the target before the push stops, and then its velocity is zeroed.
	/// playerControlLevel is left at 1.
	/// </summary>
	public IEnumerator PlayerAutopilot(Vector2 vecPos, float delayMove)
	{
		playerControlLevel = 1;

		//disable player weapon functions
		player.GetComponent<DefenderControls> ().shoot = false;
		player.GetComponent<DefenderControls> ().breaks = false;

		yield return new WaitForSeconds (delayMove);

		Rigidbody2D pRig = player.GetComponent<Rigidbody2D> ();

		// If x already equals the target, the first branch runs. For example, x 10 with target 10
		// pushes left until x drops below 10.
		if (player.transform.position.x >= vecPos.x) 
		{
			while (player.transform.position.x >= vecPos.x) 
			{
				pRig.AddForce (new Vector2 (pRig.mass * -15f, 0f));
				yield return new WaitForFixedUpdate ();
			}
		}
		else if (player.transform.position.x <= vecPos.x) 
		{
			while (player.transform.position.x <= vecPos.x) 
			{
				pRig.AddForce (new Vector2 (pRig.mass * 15f, 0f));
				yield return new WaitForFixedUpdate ();
			}
		}

		pRig.velocity = Vector2.zero;
	}

	//--------------------------------cheat system-------------------------------

	void CheatSystem()
	{
		//enter cheat code before the game starts, code: "harddefense"
		if (panelMainMenu != null && panelMainMenu.activeSelf) 
		{
			if (Application.isMobilePlatform) 
			{
				if (!cheatMode) 
				{
					//enable cheat mode when player touches screen with 11 or more fingers
					if (Input.touchCount > 10) 
					{
						cheatMode = true;
					}
				} 
				else 
				{
					textCheat.SetActive (true);
					textCheat.GetComponent<Text> ().text = "Infinite Defense ON";
					// Blinking is stopped so the message stays lit once the cheat is on.
					textCheat.GetComponent<TextBlink>().enabled = false;
				}
			} 
			else 
			{
				if (!cheatMode) 
				{
					// After the last key, menu input is cut off and the message is shown for
					// cheatMessageTime seconds before cheat mode turns on. That is about 180
					// frames at 60 fps.
					if (cheatCodeIndex == cheatCode.Length) 
					{
						menuCanvas.transform.Find ("EventSystem").gameObject.SetActive (false);
						textCheat.SetActive (true);
						if (cheatMessageTime <= 0f) 
						{
							textCheat.GetComponent<Text> ().text = "Infinite Defense ON";
							textCheat.GetComponent<TextBlink>().enabled = false;
							menuCanvas.transform.Find ("EventSystem").gameObject.SetActive (true);
							cheatMode = true;
						} 
						else 
						{
							cheatMessageTime -= Time.deltaTime;
						}
					} 
					else if (Input.anyKeyDown) 
					{
						// A wrong key resets to 0 without being tested as the first letter. For
						// example, in "hharddefense" the second h resets the index and the rest no
						// longer matches.
						if (Input.GetKeyDown (cheatCode [cheatCodeIndex])) 
						{
							cheatCodeIndex += 1;
						} 
						else 
						{
							cheatCodeIndex = 0;
						}
					}
				} 
				else 
				{
					textCheat.SetActive (true);
					textCheat.GetComponent<Text> ().text = "Infinite Defense ON";
					textCheat.GetComponent<TextBlink>().enabled = false;
				}
			}
		}
	}

	//-----------------------------skip to next level, on keypress--------------------------------

	public IEnumerator PressButtonOrWait(float t) 
	{
		while (!Input.GetKeyDown (escButton) && !Input.GetKeyDown (fireButton) && Input.touchCount == 0) 
		{
			if (t <= 0f) 
			{
				break;
			} 
			else 
			{
				t -= Time.deltaTime;
			}
			yield return null;
		}
	}

	//---------------------Kill all enemies effect---------------------

	public void KillAllEnemies()
	{
		// The guard ignores calls during the one-second pulse, so only one kill-all coroutine runs
		// at a time.
		if (!killAllEnemies) 
		{
			StartCoroutine (KillAllEnemiesCoroutine ());
		}
	}

	private IEnumerator KillAllEnemiesCoroutine () 
	{
		// Stays true for 1 s as a pulse that other code can poll; it is not cleared earlier.
		killAllEnemies = true;
		ScreenFlash (8f, 2f, 0.1f, 1f);
		yield return new WaitForSeconds (1f);
		killAllEnemies = false;
	}

	//------------------------go to level/intro lift move----------------------------

	public IEnumerator LiftMove(string direction, float downHeight, float upHeight, float speed, bool hasCamera) 
	{
		cameraTools = Camera.main.GetComponent<CameraTools>();

		// While the lift moves, the main ground collider is off and the lift and its side walls
		// hold the defender.
		ground.GetComponent<BoxCollider2D> ().enabled = false;
		groundLift.GetComponent<BoxCollider2D> ().enabled = true;
		groundRight.GetComponent<BoxCollider2D> ().enabled = true;
		groundLeft.GetComponent<BoxCollider2D> ().enabled = true;

		if (hasCamera) 
		{
			Camera.main.orthographicSize = 24f;
			cameraTools.maxXAndY = new Vector2 (cameraTools.maxXAndY.x, 15f);
			cameraTools.minXAndY = new Vector2 (cameraTools.minXAndY.x, -15f);
			cameraTools.ySmooth = 10f;
		}

		groundLiftLightRight.SetActive (true);
		groundLiftLightLeft.SetActive (true);

		//down and up movement for lift
		if (direction == "down") 
		{
			while (groundLift.transform.position.y >= downHeight) 
			{
				// Direction comes from this object's transform.up, so the GameManager's rotation
				// sets the lift's direction.
				groundLift.GetComponent<Rigidbody2D> ().velocity = - transform.up * speed * Time.deltaTime;
				yield return new WaitForFixedUpdate ();
			}
			groundLift.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			// Snaps to the exact height after the loop overshoots, which lets the equality check
			// below match.
			groundLift.transform.position = new Vector2 (groundLift.transform.position.x, downHeight);
		} 
		else if (direction == "up") 
		{
			while (groundLift.transform.position.y <= upHeight) 
			{
				groundLift.GetComponent<Rigidbody2D> ().velocity = transform.up * speed * Time.deltaTime;
				yield return new WaitForFixedUpdate ();
			}
			groundLift.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			groundLift.transform.position = new Vector2 (groundLift.transform.position.x, upHeight);
		}

		groundLiftLightRight.SetActive (false);
		groundLiftLightLeft.SetActive (false);

		// Colliders are handed back to the ground only when the lift ends exactly at the ground's
		// y. Otherwise the lift stays the active floor.
		if (groundLift.transform.position.y == ground.transform.position.y) 
		{
			ground.GetComponent<BoxCollider2D> ().enabled = true;
			groundLift.GetComponent<BoxCollider2D> ().enabled = false;
			groundRight.GetComponent<BoxCollider2D> ().enabled = false;
			groundLeft.GetComponent<BoxCollider2D> ().enabled = false;
		}

		if (hasCamera) 
		{
			// Bounds shrink 15 units per second, from ±15 to 0 in about 1 s, while the size grows
			// 12 per second, from 24 to 38 in about 1.2 s. The loop ends only when all three have
			// reached their targets.
			while (true) 
			{
				//camera's max and min y positions move back to zero
				if (cameraTools.maxXAndY.y >= 0f) 
				{
					cameraTools.maxXAndY = new Vector2 (cameraTools.maxXAndY.x, cameraTools.maxXAndY.y - 15f * Time.deltaTime);
				}
				if (cameraTools.minXAndY.y <= 0f) 
				{
					cameraTools.minXAndY = new Vector2 (cameraTools.minXAndY.x, cameraTools.minXAndY.y + 15f * Time.deltaTime);
				}
				//camera view distance grows to 38
				if (Camera.main.orthographicSize <= 38f) 
				{
					Camera.main.orthographicSize += 12f * Time.deltaTime;
				}
				if (cameraTools.maxXAndY.y <= 0f && cameraTools.minXAndY.y >= 0f && Camera.main.orthographicSize >= 38f) 
				{
					break;
				}
				yield return null;
			}
			// Removes any overshoot from the last frame by snapping to the final values.
			cameraTools.maxXAndY = new Vector2 (cameraTools.maxXAndY.x, 0f);
			cameraTools.minXAndY = new Vector2 (cameraTools.minXAndY.x, 0f);
			cameraTools.ySmooth = 0f;
			Camera.main.orthographicSize = 38f;
		}
	}
}
