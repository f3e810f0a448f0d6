/*
 * Drives the Level scene through a scripted Game: Do sends input strings, Run, RunUntil and Frame
 * advance game time, and the tests then assert on GameManager.instance, the defender's components,
 * scene objects and the Trace log. Every test but the last two goes through Play, which waits out
 * the intro until the HUD is shown and playerControlLevel is 0. The last two start the scene
 * themselves so they can watch the intro unfold. Several tests raise the defender's hitPoints to
 * 50 before acting, and each test ends with NoExceptions.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The Level scene: its sequence, the defender's controls, weapons and state, bonuses, pause menu and effects.</summary>
	public class LevelTests : GameTest
	{
		/// <summary>
		/// Both accessors look things up again on every use, so after a respawn Ship reads the
		/// Defender on whatever object gm.player holds at that moment.
		/// </summary>
		static GameManager gm { get { return GameManager.instance; } }
		static Defender Ship { get { return gm.player.GetComponent<Defender>(); } }

		/// <summary>Starts the level and runs its intro until the defender has control, about 11.5 s of game time.</summary>
		Game Play (bool mobile = false, float frameTime = 1f / 20f)
		{
			// The frame time sets how much game time one simulated frame covers; 1/20 s is the
			// default here.
			Game g = Game.Start(new Options { scene = "Level", mobile = mobile, dataPath = dataPath, frameTime = frameTime });
			// Control is handed over once the HUD panel exists and is active and
			// playerControlLevel has dropped to 0; if that takes more than 15 s, the assertion
			// fails the test.
			Assert.True(g.RunUntil(() => gm.panelHudOne != null && gm.panelHudOne.activeSelf && gm.playerControlLevel == 0, 15f));
			return g;
		}

		/// <summary>
		/// Only living aliens count; with a null tag every living alien is returned, otherwise only
		/// those whose tag matches exactly.
		/// </summary>
		static Alien[] Aliens (string tag = null) { return Object.FindObjectsOfType<Alien>().Where(a => !a.dead && (tag == null || a.tag == tag)).ToArray(); }

		/// <summary>
		/// Sets each living alien's hitPoints to 0 and does nothing else, so the game's own code
		/// must notice and remove them on the following frames.
		/// </summary>
		static void KillAliens () { foreach (Alien a in Aliens()) a.hitPoints = 0; }

		/// <summary>
		/// True when the object at the path is shown and, if text is given, its text matches
		/// exactly; with null text any text passes.
		/// </summary>
		static bool Shows (string path, string text = null) { return Shown(path) && (text == null || TextAt(path) == text); }

		/// <summary>
		/// Follows the whole level path from the first wave to the briefing scene, taking the
		/// branch where the first wave is cleared before its timer runs out.
		/// </summary>
		[Fact]
		public void ClearingTheFirstWaveInTimeGivesTheBonusThenTheLastWaveAndTheBossLeadToTheBriefingScene ()
		{
			Game g = Play();
			Assert.Contains(g.Trace, l => l.EndsWith("TextLevelIntro: Binary Void, Battlefield"));
			Assert.Contains(g.Trace, l => l.EndsWith("TextReadyDefender: Ready\\nDefender One"));
			// The first wave is exactly 48 drones, and that count feeds the points check further
			// down.
			Assert.Equal(48, Aliens("AlienDrone").Length);
			// The wave timer has to appear showing 59 seconds left before the wave is cleared.
			Assert.True(g.RunUntil(() => Shows("PanelTime/TextTime", "00:00:59:00"), 2f));
			KillAliens();
			// The intro text field is reused for the bonus message, with its line break taken
			// literally.
			Assert.True(g.RunUntil(() => Shows("TextLevelIntro", "Destroyer alert avoided\n20000TP bonus"), 2f));
			Assert.True(g.RunUntil(() => Aliens("AlienReaver").Length == 12, 20f));
			Assert.Single(Aliens("AlienBomber"));
			// Each of the 48 drones is expected to be worth at least 20 points on top of the
			// bonus: 20000 + 48 × 20 = 20960 is the minimum.
			Assert.True(gm.tacticalPoints >= 20000 + 48 * 20);
			KillAliens();
			Assert.True(g.RunUntil(() => Object.FindObjectOfType<AlienDestroyer>() != null, 8f));
			// Waits 5 s after the destroyer appears before killing its Hull segment.
			g.Run(5f);
			Object.FindObjectOfType<AlienDestroyer>().transform.Find("Hull").GetComponent<AlienDestroyerSegment>().hitPoints = 0;
			Assert.True(g.RunUntil(() => Shown("TextVictory"), 5f));
			Assert.True(g.RunUntil(() => gm.groundLift.transform.position.y <= -45f, 8f));
			// After victory the ground lift must sink to y ≤ -45 before the scene switches to
			// BackLevel.
			Assert.True(g.RunUntil(() => EngineHost.ActiveScene == "BackLevel", 8f));
			NoExceptions();
		}

		[Fact]
		public void AWaveNotClearedInTimeBringsTheDestroyerCutsceneThenTheBomberWave ()
		{
			// A 1/10 s frame halves the number of frames needed for the 61 s wait on the timer.
			Game g = Play(false, 1f / 10f);
			gm.cheatMode = true;
			Assert.True(g.RunUntil(() => Shown("PanelTime/TextTime"), 1f));
			// Leaves the first wave alive until its timer disappears, which is the branch where
			// the wave is not cleared in time.
			Assert.True(g.RunUntil(() => !Shown("PanelTime/TextTime"), 61f));
			Assert.True(g.RunUntil(() => Object.FindObjectOfType<AlienDestroyer>() != null, 5f));
			// During the destroyer cutscene playerControlLevel is 1; it returns to 0 once control
			// is given back.
			Assert.Equal(1, gm.playerControlLevel);
			Assert.True(g.RunUntil(() => Shown("ImageWhite"), 10f));
			Assert.True(g.RunUntil(() => gm.playerControlLevel == 0, 10f));
			// Because the wave was not cleared, the bonus message must never have been traced.
			Assert.DoesNotContain(g.Trace, l => l.Contains("20000TP bonus"));
			// In this branch the next wave is 24 fighters plus a single bomber, not the 12 reavers
			// of the cleared branch.
			Assert.True(g.RunUntil(() => Aliens("AlienFighter").Length == 24, 5f));
			Assert.Single(Aliens("AlienBomber"));
			NoExceptions();
		}

		[Fact]
		public void KeysAndAxisMoveAtCappedSpeedBrakeJumpOnlyFromTheGroundAfterTheDelayAndShoot ()
		{
			Game g = Play();
			Ship.hitPoints = 50;
			Rigidbody2D body = gm.player.GetComponent<Rigidbody2D>();
			DefenderControls controls = gm.player.GetComponent<DefenderControls>();
			g.Do("axis=Horizontal,1");
			g.Run(1f);
			// The upper bound allows for one physics step of acceleration past maxSpeed, that is
			// maxSpeed + moveForce × fixedDeltaTime.
			Assert.InRange(body.velocity.x, 5f, controls.maxSpeed + controls.moveForce * Time.fixedDeltaTime);
			g.Do("axis=Horizontal,0");
			g.Do("key=Mouse2");
			g.Run(0.5f);
			// Holding the pick button turns on both blr and bll, sets controls.pick and raises the
			// body's drag to 5; releasing it turns blr off and brings drag back to 1.
			Assert.True(Ship.blr.activeSelf && Ship.bll.activeSelf && controls.pick);
			Assert.Equal(5f, body.drag);
			g.Do("up=Mouse2");
			g.Run(0.1f);
			Assert.False(Ship.blr.activeSelf || controls.pick);
			Assert.Equal(1f, body.drag);
			g.Do("tap=Mouse1");
			g.Run(0.2f);
			Assert.True(body.velocity.y > 0f && !Ship.grounded);
			// A second tap while airborne must not add lift, so vertical speed stays below 2.
			g.Do("tap=Mouse1");
			g.Run(0.1f);
			Assert.True(body.velocity.y < 2f);
			Assert.True(g.RunUntil(() => Ship.grounded && body.velocity.y == 0f, 2f));
			// A tap right after landing is ignored and the defender stays grounded; after a
			// further second a tap jumps again, which shows a delay between jumps.
			g.Do("tap=Mouse1");
			g.Run(0.2f);
			Assert.True(Ship.grounded);
			g.Run(1f);
			g.Do("tap=Mouse1");
			g.Run(0.2f);
			Assert.False(Ship.grounded);
			g.Do("key=Mouse0");
			// Holding the shoot key must produce a Rocket within 1.5 s, since rockets are the
			// weapon the defender starts with.
			Assert.True(g.RunUntil(() => Object.FindObjectOfType<Rocket>() != null, 1.5f));
			NoExceptions();
		}

		[Fact]
		public void OnMobileTheVirtualJoystickAndButtonsDriveTheDefenderAndTheMenuButtonPauses ()
		{
			// With mobile set, the virtual joypad replaces keys; a drag with offsets presses a
			// control and a drag with no offsets releases it.
			Game g = Play(true);
			Ship.hitPoints = 50;
			Rigidbody2D body = gm.player.GetComponent<Rigidbody2D>();
			Assert.True(Shown("PanelVirtualJoypad/VirtualJoyaxis"));
			// The offsets are -700 and -340 on the joystick, and the result must be rightward
			// speed above 5.
			g.Do("drag=VirtualJoyaxis,-700,-340");
			g.Run(1f);
			Assert.True(body.velocity.x > 5f);
			g.Do("drag=VirtualJoyaxis");
			g.Do("drag=VirtualJoybuttons/ButtonPick,0,0");
			g.Run(0.5f);
			Assert.True(Ship.blr.activeSelf && body.drag == 5f);
			g.Do("drag=VirtualJoybuttons/ButtonPick");
			g.Do("drag=VirtualJoybuttons/ButtonJump,0,0");
			g.Run(0.2f);
			g.Do("drag=VirtualJoybuttons/ButtonJump");
			Assert.False(Ship.grounded);
			g.Do("drag=VirtualJoybuttons/ButtonShoot,0,0");
			Assert.True(g.RunUntil(() => Object.FindObjectOfType<Rocket>() != null, 1.5f));
			g.Do("drag=VirtualJoybuttons/ButtonShoot");
			g.Do("drag=VirtualJoybuttons/ButtonMenu,0,0");
			g.Run(0.1f);
			g.Do("drag=VirtualJoybuttons/ButtonMenu");
			// Releasing the menu button opens the level menu and freezes time with timeScale 0.
			Assert.True(Shown("PanelLevelMenu") && Time.timeScale == 0f);
			NoExceptions();
		}

		[Fact]
		public void PickedBoxesGiveTheirWeaponFullAndAnEmptyWeaponGoesBackToRockets ()
		{
			Game g = Play();
			Ship.hitPoints = 50;
			Transform weapons = gm.player.transform.Find("WeaponSystems");
			// Drops a weapon box 3 units above the defender so that it falls within reach of the
			// pick.
			Object.Instantiate(Resources.Load<GameObject>("WeaponBox"), gm.player.transform.position + Vector3.up * 3f, Quaternion.identity);
			g.Do("key=Mouse2");
			// WeaponHam being deactivated marks the moment the picked weapon takes over from
			// rockets.
			Assert.True(g.RunUntil(() => !weapons.Find("WeaponHam").gameObject.activeSelf, 2f));
			g.Do("up=Mouse2");
			DefenderWeaponCannon cannon = weapons.GetComponentInChildren<DefenderWeaponCannon>();
			DefenderWeaponPF pf = weapons.GetComponentInChildren<DefenderWeaponPF>();
			// The box gives either the cannon or the PF; whichever one is active must be full, 50
			// rounds for the cannon or 3 for the PF, and its HUD label must be shown.
			Assert.True(cannon != null ? cannon.currentAmmo == 50 && Shown("PanelMPS/TextCannon") : pf.currentAmmo == 3 && Shown("PanelMPS/TextPF"));
			// Fires in cycles of 0.6 s held and 0.3 s released, at most 12 cycles, stopping early
			// once WeaponHam comes back after the ammo runs out.
			for (int i = 0; i < 12 && !weapons.Find("WeaponHam").gameObject.activeSelf; i++)
			{
				g.Do("key=Mouse0");
				g.Run(0.6f);
				g.Do("up=Mouse0");
				g.Run(0.3f);
			}
			// When the ammo runs out the HUD goes back to the rocket label and hides both
			// special-weapon labels.
			Assert.True(Shown("PanelMPS/TextHam1000") && !Shown("PanelMPS/TextCannon") && !Shown("PanelMPS/TextPF"));

			Object.Instantiate(Resources.Load<GameObject>("WeaponBoxIBeam"), gm.player.transform.position + Vector3.up * 3f, Quaternion.identity);
			g.Do("key=Mouse2");
			Assert.True(g.RunUntil(() => Shown("PanelMPS/TextIBeam"), 2f));
			g.Do("up=Mouse2");
			DefenderWeaponIBeam beam = weapons.GetComponentInChildren<DefenderWeaponIBeam>();
			Assert.Equal(2, beam.currentAmmo);
			g.Do("key=Mouse0");
			// With the I-beam the shoot button charges the SliderMPS gauge, which must reach 0.5
			// before an IBeam appears.
			Assert.True(g.RunUntil(() => Find("PanelMPS/SliderMPS").GetComponent<Slider>().value >= 0.5f, 2f));
			Assert.True(g.RunUntil(() => Object.FindObjectOfType<IBeam>() != null, 2f));
			// Two I-beam charges are used up within 8 s, and then rockets return.
			Assert.True(g.RunUntil(() => Shown("PanelMPS/TextHam1000"), 8f));

			// A pickup while a weapon still slides in takes over: firing waits for the new weapon, and each comes to rest in place.
			g.Do("up=Mouse0");
			Ship.ActivateWeaponCannon();
			g.Run(0.6f);
			Ship.ActivateWeaponPF();
			g.Run(0.3f);
			// Firing is held back while the newly picked PF is still sliding in.
			Assert.False(Ship.weaponSafetyOff);
			Ship.ActivateWeaponPF();
			g.Run(2f);
			Assert.True(Ship.weaponSafetyOff);
			// Both the cannon and the PF end at local y 0.5, so an interrupted slide still
			// finishes at its rest position.
			Assert.Equal(0.5f, weapons.Find("WeaponCannon").localPosition.y);
			Assert.Equal(0.5f, weapons.Find("WeaponPF").localPosition.y);
			NoExceptions();
		}

		[Fact]
		public void DamageTiltAndFallDestroyTheDefenderWhichRespawnsOnTheLiftUntilTheGameIsOver ()
		{
			Game g = Play();
			SpriteRenderer hull = gm.player.transform.Find("Hull").GetComponent<SpriteRenderer>();
			// At full health the hull is tinted; at 2 hitPoints it turns white and the third HP
			// marker is hidden.
			Assert.NotEqual(Color.white, hull.color);
			// The run starts with Live2 shown and Live1 hidden, matching the two remaining lives
			// counted below.
			Assert.True(Shown("PanelHP/HP3") && !Shown("PanelLives/Live1") && Shown("PanelLives/Live2"));
			Ship.hitPoints = 2;
			g.Run(0.1f);
			Assert.Equal(Color.white, hull.color);
			Assert.False(Shown("PanelHP/HP3"));
			Ship.hitPoints = 0;
			g.Run(0.1f);
			// The first death takes playerLives from 2 to 1, and the ready text moves on to
			// Defender Two.
			Assert.Equal(1, gm.playerLives);
			Assert.True(g.RunUntil(() => Shows("TextReadyDefender", "Ready\nDefender Two"), 5f));
			Assert.True(g.RunUntil(() => gm.playerControlLevel == 0, 5f));
			Assert.False(Shown("PanelLives/Live2"));
			// Tilting the defender 90° is enough on its own to destroy it, and the lives count
			// drops to 0.
			gm.player.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
			g.Run(0.1f);
			Assert.Equal(0, gm.playerLives);
			Assert.True(g.RunUntil(() => Shows("TextReadyDefender", "Ready\nDefender Three"), 5f));
			Assert.True(g.RunUntil(() => gm.playerControlLevel == 0, 5f));
			// With no lives left, holding right must lead to game over within 20 s; the HUD is
			// hidden and the main menu loads within 7 s after that.
			g.Do("axis=Horizontal,1");
			Assert.True(g.RunUntil(() => Shown("TextGameOver"), 20f));
			Assert.False(Shown("PanelHudOne"));
			Assert.True(g.RunUntil(() => EngineHost.ActiveScene == "MainMenu", 7f));
			NoExceptions();
		}

		[Fact]
		public void InCheatModeADeathCostsNoLife ()
		{
			Game g = Play();
			// Cheat mode is set before the death, so after the respawn playerLives is still the
			// starting 2.
			gm.cheatMode = true;
			Ship.hitPoints = 0;
			Assert.True(g.RunUntil(() => gm.player != null && gm.playerControlLevel == 0, 10f));
			Assert.Equal(2, gm.playerLives);
			NoExceptions();
		}

		[Fact]
		public void PointsBringTheForceShieldBothWeaponBoxesAndAnExtraLifeUpToThree ()
		{
			Game g = Play();
			Ship.hitPoints = 50;
			// Adding 20000 to newPoints must, within 0.2 s, give a force shield and an extra life,
			// taking lives from 2 to 3.
			gm.newPoints += 20000;
			g.Run(0.2f);
			Assert.True(Shown("TextForceShield") && Shown("TextExtraLife"));
			Assert.NotNull(Object.FindObjectOfType<ForceShield>());
			Assert.Equal(3, gm.playerLives);
			Assert.True(g.RunUntil(() => Shown("TextIBeamBox"), 6.5f));
			// The I-beam box spawns 16 units to one side, either left or right, which is why the
			// absolute value is checked.
			Assert.Equal(16f, Mathf.Abs(GameObject.Find("WeaponBoxIBeam(Clone)").transform.position.x));
			g.Run(2f);
			// A second 20000 points brings neither message nor a fourth life, so the extra life is
			// capped at three.
			gm.newPoints += 20000;
			g.Run(0.2f);
			Assert.False(Shown("TextExtraLife") || Shown("TextForceShield"));
			Assert.Equal(3, gm.playerLives);
			// The ordinary weapon box has to follow within 36.5 s.
			Assert.True(g.RunUntil(() => Shown("TextWeaponBox"), 36.5f));
			Assert.NotNull(GameObject.Find("WeaponBox(Clone)"));
			NoExceptions();
		}

		[Fact]
		public void EscapePausesIntoTheLevelMenuResumeGoesOnAndAbortReturnsToTheMainMenuWithoutGameOver ()
		{
			Game g = Play();
			DefenderControls controls = gm.player.GetComponent<DefenderControls>();
			g.Do("key=Mouse0");
			g.Run(0.1f);
			g.Do("tap=escape");
			g.Run(0.1f);
			// A shoot key held down when pausing still reads as held while time is frozen.
			Assert.True(Shown("PanelLevelMenu") && Time.timeScale == 0f && controls.shoot);
			float time = Time.time;
			g.Do("up=Mouse0");
			g.Run(1f);
			// Time.time must not advance during one second of running while paused.
			Assert.Equal(time, Time.time);
			g.Do("click=PanelLevelMenu/ButtonResume");
			g.Run(0.1f);
			// Resuming clears the held shoot input, even though its release was sent during the
			// pause.
			Assert.False(Shown("PanelLevelMenu") || controls.shoot);
			Assert.True(Time.time > time);
			g.Do("tap=escape");
			g.Run(0.1f);
			g.Do("click=PanelLevelMenu/ButtonAbort");
			Assert.True(g.RunUntil(() => EngineHost.ActiveScene == "MainMenu", 3f));
			// Aborting from the menu returns to the main menu without ever tracing the game-over
			// text.
			Assert.DoesNotContain(g.Trace, l => l.Contains("TextGameOver"));
			NoExceptions();
		}

		[Fact]
		public void IntroTextsUnfoldAndBlinkTheScreenFadesInLiftLightsFlickerTheHudGlidesInAndTheCameraFollowsWithinBoundsAndShakes ()
		{
			// Starts the scene directly rather than through Play, so the intro can be inspected
			// before control is given.
			Game g = Game.Start(new Options { scene = "Level", dataPath = dataPath, frameTime = 1f / 20f });
			Assert.True(g.RunUntil(() => Shown("TextLevelLocation"), 3f));
			g.Run(1f);
			// Checked one second after it appears, the location text must be partly typed: between
			// 2 and 13 characters long.
			Assert.InRange(TextAt("TextLevelLocation").Length, 2, 13);
			Assert.Contains(g.Trace, l => l.EndsWith("TextLevelIntro: "));
			SpriteRenderer light = GameObject.Find("Ground/LiftLightRight/LightBlinking").GetComponent<SpriteRenderer>();
			float before = light.color.a;
			g.Frame();
			// The blinking lift light must change alpha from one frame to the next.
			Assert.NotEqual(before, light.color.a);
			Assert.True(g.RunUntil(() => gm.groundLift.transform.position.y > -44f, 8f));
			// While the lift is rising, the black cover is part-way through its fade, with alpha
			// strictly between 0.01 and 0.99.
			Assert.InRange(gm.imageBlack.GetComponent<CanvasRenderer>().GetAlpha(), 0.01f, 0.99f);
			// During the intro the camera is zoomed to size 24 at y -15; by the time control is
			// given it has widened to 38.
			Assert.Equal(24f, Camera.main.orthographicSize);
			Assert.Equal(-15f, Camera.main.transform.position.y);
			Assert.True(g.RunUntil(() => Shown("PanelHudOne"), 5f));
			RectTransform hud = Find("PanelHudOne").GetComponent<RectTransform>();
			// While the HUD is still gliding in, its bottom offset is below -9; it settles at
			// exactly -9 and 9 once control is given.
			Assert.True(hud.offsetMin.y < -9f && !Shown("ImageBlack") && !Shown("LiftLightRight/LightBlinking"));
			Assert.True(g.RunUntil(() => gm.playerControlLevel == 0, 3f));
			Assert.Equal(new Vector2(-9f, 9f), new Vector2(hud.offsetMin.y, hud.offsetMax.y));
			Assert.Equal(38f, Camera.main.orthographicSize);
			g.Do("axis=Horizontal,1");
			Assert.True(g.RunUntil(() => gm.player.transform.position.x > 20f, 5f));
			g.Run(0.5f);
			// Once the defender is past x 20, the camera stops at x 10, y 0, which is the edge of
			// its bounds.
			Assert.Equal(new Vector3(10f, 0f, -10f), Camera.main.transform.position);
			CameraTools tools = Camera.main.GetComponent<CameraTools>();
			tools.shake = true;
			g.Frame();
			Assert.NotEqual(new Vector3(10f, 0f, -10f), Camera.main.transform.position);
			// Shaking moves the camera within one frame, and the shake flag must turn itself off
			// within a second.
			Assert.True(g.RunUntil(() => !tools.shake, 1f));
			NoExceptions();
		}

		[Fact]
		public void TheLiftCarriesTheDefenderAndLetsGoZStaysPinnedAndSilentEffectsAreRemoved ()
		{
			Game g = Game.Start(new Options { scene = "Level", dataPath = dataPath, frameTime = 1f / 20f });
			g.Frame();
			Assert.True(g.RunUntil(() => gm.groundLift.transform.position.y > -44f, 10f));
			// While the lift rises the defender is its child, and it is detached by the time
			// control is given.
			Assert.Equal(gm.groundLift.transform, gm.player.transform.parent);
			Assert.True(g.RunUntil(() => gm.playerControlLevel == 0, 6f));
			Assert.Null(gm.player.transform.parent);
			Assert.True(Ship.grounded);
			Transform background = GameObject.Find("Background").transform;
			// Pushes the background 4 units toward the camera; one frame later its z must be back
			// at 10.
			background.position += Vector3.back * 4f;
			g.Frame();
			Assert.Equal(10f, background.position.z);
			Ship.hitPoints = 0;
			g.Run(0.1f);
			GameObject explosion = GameObject.Find("ExplosionDefender(Clone)");
			Assert.NotNull(explosion);
			// The defender's explosion effect has to remove itself within 3 s.
			Assert.True(g.RunUntil(() => explosion == null, 3f));
			NoExceptions();
		}
	}
}
