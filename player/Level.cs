// The Level scene (ground with its lift, camera, level sequence), its UI prefab and the defender prefab with its weapons.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Tagged puts the ground pieces on layer 8 and the defender on layer 9.
		/// </summary>
		const int GroundLayer = 8, PlayerLayer = 9;

		static void Level ()
		{
			Loader();
			// The camera is limited to x -10 to 10, with y fixed at 0.
			Camera().Add<CameraTools>(c => { c.maxXAndY = new Vector2(10f, 0f); c.minXAndY = new Vector2(-10f, 0f); c.shakeDuration = 0.5f; });
			// The 160 x 90 background sits at z 10, and PositionCorection is given the same z.
			Obj("Background", new Vector3(0f, 0f, 10f)).Add<SpriteRenderer>(s => s.sprite = new Sprite("Background", 160f, 90f)).gameObject.Add<PositionCorection>(p => p.Z = 10f);

			// The floor's top is at -34 from x = -70 to 70 (a ship driven off an end falls); while the lift moves, GroundLeft and
			// GroundRight stand in for it around the shaft. The lift lights start on, as GameObject.Find only finds active objects.
			GameObject ground = Obj("Ground", new Vector3(0f, -35f, 0f)).Tagged("Untagged", GroundLayer);
			ground.Add<BoxCollider2D>(b => b.size = new Vector2(140f, 2f));
			ground.Add<SpriteRenderer>(s => s.sprite = new Sprite("Ground", 140f, 2f));
			// GroundLeft at x -37.5 and 65 wide covers -70 to -5; GroundRight covers 5 to 70,
			// leaving exactly the lift's 10-unit width open.
			Obj("GroundLeft", new Vector3(-37.5f, 0f, 0f), ground.transform).Tagged("Untagged", GroundLayer).Add<BoxCollider2D>(b => { b.size = new Vector2(65f, 2f); b.enabled = false; });
			Obj("GroundRight", new Vector3(37.5f, 0f, 0f), ground.transform).Tagged("Untagged", GroundLayer).Add<BoxCollider2D>(b => { b.size = new Vector2(65f, 2f); b.enabled = false; });
			GameObject lift = Obj("GroundLift", Vector3.zero, ground.transform).Tagged("Untagged", GroundLayer);
			// Kinematic, so the lift moves only when code moves it.
			lift.Add<Rigidbody2D>(r => r.bodyType = RigidbodyType2D.Kinematic);
			lift.Add<BoxCollider2D>(b => b.size = new Vector2(10f, 2f));
			lift.Add<SpriteRenderer>(s => s.sprite = new Sprite("GroundLift", 10f, 2f));
			lift.Add<PlatformHoldObject>();
			foreach (string side in new[] { "Right", "Left" })
			{
				// The lights sit 6 units either side of the shaft centre and 1.5 above the
				// ground's centre.
				GameObject light = Obj("LiftLight" + side, new Vector3(side == "Right" ? 6f : -6f, 1.5f, 0f), ground.transform);
				GameObject blinking = Obj("LightBlinking", light.transform);
				// Alpha starts at 0, and the flicker varies it between 0.2 and 1 at speed 4.
				blinking.Add<SpriteRenderer>(s => { s.sprite = new Sprite("LiftLight", 1f, 1f); s.color = new Color(1f, 0.6f, 0f, 0f); });
				blinking.Add<SpriteAlphaFlicker>(f => { f.minAlpha = 0.2f; f.maxAlpha = 1f; f.flickerSpeed = 4f; });
			}

			Obj("SceneLevel").Add<SceneLevel>();
		}

		static GameObject UILevelPrefab ()
		{
			Transform canvas = UI("UILevel", null, typeof(Canvas)).transform;
			// Without this EventSystem, Game.Do would ignore click, slide and drag actions on this
			// canvas.
			EventSystem eventSystem = Obj("EventSystem", canvas).Add<EventSystem>();

			GameObject menu = UI("PanelLevelMenu", canvas, typeof(MenuLevel), typeof(Menu));
			MenuLevel menuLevel = menu.GetComponent<MenuLevel>();
			menuLevel.eventSystem = eventSystem;
			Button resume = Button("ButtonResume", menu.transform, "Resume", menuLevel, "ResumeGame");
			// Resume first calls ResumeGame, then hides its own menu through SetActive with the
			// fixed argument false.
			Wire(resume.onClick, menu, "SetActive", false);
			menuLevel.firstSelectedObject = resume.gameObject;
			// Abort has no second listener, so the menu stays active after it.
			Button("ButtonAbort", menu.transform, "Abort", menuLevel, "AbortGame");
			menu.Hidden();

			Transform joypad = UI("PanelVirtualJoypad", canvas).transform;
			GameObject axis = UI("VirtualJoyaxis", joypad, typeof(Image), typeof(VirtualJoyaxis));
			RectTransform axisRect = axis.GetComponent<RectTransform>();
			// The stick area is 200 x 200 at (-760, -340), with an 80 x 80 knob image inside.
			axisRect.anchoredPosition = new Vector2(-760f, -340f);
			axisRect.sizeDelta = new Vector2(200f, 200f);
			UI("ImageAxis", axis.transform, typeof(Image)).GetComponent<RectTransform>().sizeDelta = new Vector2(80f, 80f);
			GameObject buttons = UI("VirtualJoybuttons", joypad, typeof(VirtualJoybuttons));
			VirtualJoybuttons joybuttons = buttons.GetComponent<VirtualJoybuttons>();
			foreach (string b in new[] { "Shoot", "Jump", "Pick", "Menu" })
			{
				EventTrigger trigger = UI("Button" + b, buttons.transform, typeof(Image), typeof(EventTrigger)).GetComponent<EventTrigger>();
				foreach (EventTriggerType type in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp })
				{
					EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
					// Each button gets PointerDown and PointerUp entries that call, for example,
					// ButtonShootDown and ButtonShootUp, taking the event's own data.
					Wire(entry.callback, joybuttons, "Button" + b + (type == EventTriggerType.PointerDown ? "Down" : "Up"));
					trigger.triggers.Add(entry);
				}
			}
			joypad.gameObject.Hidden();

			Picture("ImageWhite", canvas).color = new Color(1f, 1f, 1f, 0f);
			// Transform.Find looks up the direct child just created, so it can be hidden after its
			// colour is set.
			canvas.Find("ImageWhite").gameObject.Hidden();
			Text intro = Label("TextLevelIntro", canvas, "");
			intro.gameObject.Add<TextBlink>();
			// The location text is a child of the intro text, so it appears only when both are
			// active.
			Label("TextLevelLocation", intro.transform, "").gameObject.Add<TextUnfold>().gameObject.Hidden();
			intro.gameObject.Hidden();
			Label("TextReadyDefender", canvas, "").gameObject.Add<TextBlink>().gameObject.Hidden();
			Label("TextVictory", canvas, "Victory").gameObject.Add<TextUnfold>().gameObject.Hidden();
			Label("TextGameOver", canvas, "Game Over").gameObject.Add<TextBlink>().gameObject.Hidden();

			Transform hud = UI("PanelHudOne", canvas, typeof(HudGlideIn)).transform;
			Transform mps = UI("PanelMPS", hud).transform;
			// The slider runs from 0 to 1 and has no listener.
			Slider("SliderMPS", mps, 0f, 1f);
			Label("TextHam1000", mps, "HAM 1000");
			Label("TextCannon", mps, "Cannon").gameObject.Hidden();
			Label("TextPF", mps, "Plasma").gameObject.Hidden();
			Label("TextIBeam", mps, "I-Beam").gameObject.Hidden();
			Transform hp = UI("PanelHP", hud).transform;
			foreach (string name in new[] { "HP1", "HP2", "HPFrame3", "HP3" }) Picture(name, hp);
			// With HPFrame3 and HP3 hidden, only HP1 and HP2 show at first.
			hp.Find("HPFrame3").gameObject.Hidden();
			hp.Find("HP3").gameObject.Hidden();
			Transform lives = UI("PanelLives", hud).transform;
			foreach (string name in new[] { "Live1", "Live2", "Live3" }) Picture(name, lives);
			// Points start as six zeros.
			Label("TextPoints", UI("PanelPoints", hud).transform, "000000");
			Label("TextTime", UI("PanelTime", hud).transform, "").gameObject.Add<TextTimer>().gameObject.Hidden();
			Label("TextForceShield", hud, "Force Shield").gameObject.Add<TextBlink>().gameObject.Hidden();
			Label("TextIBeamBox", hud, "I-Beam Box").gameObject.Add<TextBlink>().gameObject.Hidden();
			Label("TextWeaponBox", hud, "Weapon Box").gameObject.Add<TextBlink>().gameObject.Hidden();
			Label("TextExtraLife", hud, "Extra Life").gameObject.Add<TextBlink>().gameObject.Hidden();
			hud.gameObject.Hidden();

			// Created last, ImageBlack is drawn over everything else on the canvas.
			Picture("ImageBlack", canvas).color = Color.black;
			return canvas.gameObject;
		}

		/// <summary>The defender: a 3 x 1.5 ship on the Player layer with four weapons, lights, trails and two ground checks.</summary>
		static GameObject DefenderPrefab ()
		{
			GameObject d = Obj("Defender").Tagged("Player", PlayerLayer);
			d.Add<Rigidbody2D>(r => r.drag = 1f);
			d.Add<BoxCollider2D>(b => b.size = new Vector2(3f, 1.5f));
			d.Add<Animator>();
			d.Add<AudioSource>(a => a.playOnAwake = false);
			// The hull sprite is 3 x 1.5, the same size as the collider.
			SpriteRenderer hull = Obj("Hull", d.transform).Add<SpriteRenderer>(s => s.sprite = new Sprite("Hull", 3f, 1.5f));

			Transform weapons = Obj("WeaponSystems", d.transform).transform;
			// HAM is the only weapon built with its clip already on its audio source.
			GameObject ham = Weapon("WeaponHam", weapons, "RocketLaunch", 0.5f);
			// The muzzle is 0.5 above a weapon that is already 0.5 above the ship, so rockets
			// start 1 unit above the ship's centre.
			ham.Add<DefenderWeaponHam>(w => { w.roundPrefab = Round("Rocket"); w.roundNumber = Obj("Muzzle", new Vector3(0f, 0.5f, 0f), ham.transform); w.firePosOffset = 0.3f; });
			GameObject cannon = Weapon("WeaponCannon", weapons, null, 0f);
			cannon.Add<DefenderWeaponCannon>(w =>
			{
				w.roundPrefab = Round("Shell");
				// The cannon has two muzzles, 0.3 to each side.
				w.roundNumbers = new[] { Obj("MuzzleRight", new Vector3(0.3f, 0.5f, 0f), cannon.transform), Obj("MuzzleLeft", new Vector3(-0.3f, 0.5f, 0f), cannon.transform) };
				w.shootClips = new[] { Clip("CannonShot", 0.1f) };
			});
			GameObject pf = Weapon("WeaponPF", weapons, null, 0f);
			pf.Add<DefenderWeaponPF>(w => { w.roundPrefab = Round("GrenadePlasma"); w.roundNumber = Obj("Muzzle", new Vector3(0f, 0.5f, 0f), pf.transform); w.shootClips = new[] { Clip("PlasmaShot", 0.5f) }; });
			GameObject beam = Weapon("WeaponIBeam", weapons, null, 0f);
			// The I-Beam has two clips in this order: charge, then shot.
			beam.Add<DefenderWeaponIBeam>(w => { w.roundPrefab = Round("IBeam"); w.roundNumber = Obj("Muzzle", new Vector3(0f, 0.5f, 0f), beam.transform); w.shootClips = new[] { Clip("IBeamCharge", 1f), Clip("IBeamShot", 1f) }; });
			// Only HAM stays active at the start.
			foreach (GameObject w in new[] { cannon, pf, beam }) w.Hidden();

			// At y -0.75, the trails sit at the bottom edge of the 1.5-tall hull.
			GameObject trails = Obj("Trails", new Vector3(0f, -0.75f, 0f), d.transform);
			// MainModule is a struct view, so setting loop on the local copy changes the particle
			// system.
			trails.Add<ParticleSystem>(p => { ParticleSystem.MainModule main = p.main; main.loop = true; });
			Transform lights = Obj("Lights", d.transform).transform;
			foreach (string name in new[] { "LR", "LL", "BLR", "BLL" })
				Obj(name, lights).Add<SpriteRenderer>(s => { s.sprite = new Sprite(name, 0.2f, 0.2f); s.color = name.StartsWith("B") ? Color.red : Color.white; });
			lights.Find("BLR").gameObject.Hidden();
			lights.Find("BLL").gameObject.Hidden();
			// The ground checks are 1 unit either side and 1 below centre, 0.25 below the hull's
			// bottom edge.
			Transform[] checks = { Obj("GroundCheckRight", new Vector3(1f, -1f, 0f), d.transform).transform, Obj("GroundCheckLeft", new Vector3(-1f, -1f, 0f), d.transform).transform };

			Tools(d);
			// The Defender is added after every child exists, so its references point at the
			// objects built above.
			d.Add<Defender>(x =>
			{
				x.mainSpriteRenderers = new[] { hull };
				x.weaponSystems = weapons.gameObject;
				x.trails = trails;
				x.lights = lights.gameObject;
				x.pickupClip = Clip("Pickup", 0.5f);
				x.hitClips = new[] { Clip("HitDefender", 0.3f) };
				x.groundChecks = checks;
			});
			d.Add<DefenderControls>();
			return d;
		}

		/// <summary>A weapon half a unit above the ship's centre, with its sound source.</summary>
		static GameObject Weapon (string name, Transform parent, string clip, float seconds)
		{
			GameObject w = Obj(name, new Vector3(0f, 0.5f, 0f), parent);
			// A null clip name leaves the source without a clip.
			w.Add<AudioSource>(a => { a.playOnAwake = false; if (clip != null) a.clip = Clip(clip, seconds); });
			w.Add<SpriteRenderer>(s => s.sprite = new Sprite(name, 0.5f, 1f));
			return w;
		}

		/// <summary>
		/// The weapons take the named prefab's Rigidbody2D as their round.
		/// </summary>
		static Rigidbody2D Round (string name) { return Prefab(name).GetComponent<Rigidbody2D>(); }
	}
}
