// The prefabs the level loads or instantiates: aliens, the destroyer, shield, weapon boxes, rounds and effects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>Layers: 8 Ground, 9 Player, 10 Enemies, 12 wrecks; rounds get layers of their own (the project's collision matrix):
		/// the player's rounds, the enemies' grenades, mines and bombs (which the player's rounds can hit), and their beams and rays.</summary>
		public const int LayerPlayerRounds = 11, LayerEnemyRounds = 13, LayerEnemyBeams = 14;

		/// <summary>
		/// Cache from prefab name to the built template. Prefab fills it and RegisterResources
		/// empties it.
		/// </summary>
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		/// <summary>A level prefab by name, built once per run.</summary>
		public static GameObject Prefab (string name)
		{
			GameObject prefab;
			// A destroyed cached prefab compares equal to null through Unity's overloaded ==, so
			// it is rebuilt from its builder instead of being returned dead.
			if (!prefabs.TryGetValue(name, out prefab) || prefab == null)
			{
				Func<GameObject> build;
				// Only names that have an entry in LevelResources.builders can be built; any other
				// name throws.
				if (!LevelResources.builders.TryGetValue(name, out build)) throw new ArgumentException("no prefab " + name);
				// Builders call P for nested prefabs, such as AlienCore and the effects that Tools
				// uses. Those are built and cached first, and this name is stored only after its
				// own builder returns.
				prefabs[name] = prefab = EngineHost.Prefab(build);
			}
			return prefab;
		}

		/// <summary>Fills a GameTools' effect prefabs (muzzle flash, charge hue, explosions, fire, sparks).</summary>
		public static GameTools Tools (GameObject go) { return LevelResources.Tools(go); }

		/// <summary>The prefabs scripts load with Resources.Load, and the collision matrix: rounds pass their own side and each other,
		/// and the player's rounds pass the enemies' beams.</summary>
		static void RegisterResources ()
		{
			// Emptying the cache makes this registration build fresh templates rather than reuse
			// ones from an earlier call.
			prefabs.Clear();
			// Only these eight are registered. AlienCore, the rounds and the effects still get
			// built, on demand, because these prefabs fetch them through P.
			foreach (string name in new[] { "AlienDrone", "AlienFighter", "AlienReaver", "AlienBomber", "AlienDestroyer", "ForceShield", "WeaponBox", "WeaponBoxIBeam" })
				EngineHost.RegisterResource(name, Prefab(name));
			// Layer 9 is Player and 10 is Enemies. Player rounds ignore the player and each other.
			Physics2D.IgnoreLayerCollision(LayerPlayerRounds, 9);
			Physics2D.IgnoreLayerCollision(LayerPlayerRounds, LayerPlayerRounds);
			// Enemy grenades, mines and bombs ignore the aliens and each other, but they still
			// meet the player's rounds.
			Physics2D.IgnoreLayerCollision(LayerEnemyRounds, 10);
			Physics2D.IgnoreLayerCollision(LayerEnemyRounds, LayerEnemyRounds);
			// Beams ignore the Enemies layer, both round layers and other beams, while Ground,
			// Player and the wreck layer still collide with them.
			foreach (int layer in new[] { 10, LayerPlayerRounds, LayerEnemyRounds, LayerEnemyBeams }) Physics2D.IgnoreLayerCollision(LayerEnemyBeams, layer);
		}
	}

	static class LevelResources
	{
		/// <summary>
		/// The same layer numbers Scenes uses for Enemies and Player, used here when tagging
		/// objects.
		/// </summary>
		const int Enemies = 10, PlayerLayer = 9;

		/// <summary>
		/// Maps every buildable name to a function that assembles its template. The lambdas fix the
		/// arguments, so "WeaponBoxIBeam" becomes Box("WeaponBoxIBeam", "IBeam", 200), and
		/// "ExplosionDefender" becomes a 2-second effect with the Explosion sound.
		/// </summary>
		internal static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>
		{
			{ "AlienDrone", Drone }, { "AlienFighter", Fighter }, { "AlienReaver", Reaver }, { "AlienBomber", Bomber },
			{ "AlienDestroyer", Destroyer }, { "AlienCore", Core }, { "ForceShield", ForceShield },
			{ "WeaponBox", () => Box("WeaponBox", "Random", 100) }, { "WeaponBoxIBeam", () => Box("WeaponBoxIBeam", "IBeam", 200) },
			{ "Rocket", Rocket }, { "Shell", Shell }, { "GrenadePlasma", GrenadePlasma }, { "IBeam", IBeam },
			{ "BeamGreen", () => Beam<BeamGreen>("BeamGreen", b => b.hitClips = Clips("BeamGreenHit")) },
			{ "BeamRed", () => Beam<BeamRed>("BeamRed", b => b.hitClips = Clips("BeamRedHit")) },
			{ "GrenadeNova", GrenadeNova }, { "GrenadeStar", GrenadeStar }, { "MineContact", MineContact },
			{ "MineProximity", MineProximity }, { "BombLarge", BombLarge }, { "RayCapital", RayCapital },
			{ "ExplosionSmall", () => Effect("ExplosionSmall", 0.5f, "Explosion") }, { "ExplosionMedium", () => Effect("ExplosionMedium", 1f, "Explosion") },
			{ "ExplosionDefender", () => Effect("ExplosionDefender", 2f, "Explosion") }, { "ExplosionLarge", () => Effect("ExplosionLarge", 1.5f, "Explosion") },
			{ "ExplosionPlasma", () => Effect("ExplosionPlasma", 1f, "Explosion") }, { "ExplosionBurn", () => Effect("ExplosionBurn", 0.5f) },
			{ "ExplosionNova", () => Effect("ExplosionNova", 1f, "Nova") }, { "ExplosionStar", () => Effect("ExplosionStar", 0.5f, "Explosion") },
			{ "FireOne", () => Effect("FireOne", 1f, null, true) }, { "FireTwo", () => Effect("FireTwo", 1f, null, true) },
			{ "FireThree", () => Effect("FireThree", 1f, null, true) },
			{ "SparksFire", () => Effect("SparksFire", 0.3f) }, { "SparksForce", () => Effect("SparksForce", 0.3f) },
			{ "SparksShell", () => Effect("SparksShell", 0.3f) }, { "SparksBurn", () => Effect("SparksBurn", 0.3f) },
			{ "MuzzleFlash", () => Glow("MuzzleFlash", "Flash") }, { "ChargeHue", () => Glow("ChargeHue", "Hue") },
		};

		/// <summary>
		/// Goes through the Scenes cache, so a shared prefab like ExplosionSmall is built once and
		/// the same template is referenced everywhere.
		/// </summary>
		static GameObject P (string name) { return Scenes.Prefab(name); }

		/// <summary>
		/// Weapons hold rounds by their Rigidbody2D. Every round built here comes from RoundObj,
		/// which adds one.
		/// </summary>
		static Rigidbody2D Round (string name) { return P(name).GetComponent<Rigidbody2D>(); }

		/// <summary>
		/// Each name becomes one clip, with 0.3 passed to Clip as its seconds value.
		/// </summary>
		static AudioClip[] Clips (params string[] names) { return names.Select(n => Clip(n, 0.3f)).ToArray(); }

		/// <summary>
		/// Adds a GameTools that points at eleven shared effect templates. Larger or special
		/// explosions such as ExplosionLarge or ExplosionNova are instead set on the round that
		/// uses them.
		/// </summary>
		internal static GameTools Tools (GameObject go)
		{
			return go.Add<GameTools>(g =>
			{
				g.muzzleFlashPrefab = P("MuzzleFlash");
				g.chargeHuePrefab = P("ChargeHue");
				g.explosionSmallPrefab = P("ExplosionSmall");
				g.explosionMediumPrefab = P("ExplosionMedium");
				g.explosionDefenderPrefab = P("ExplosionDefender");
				g.fireOnePrefab = P("FireOne");
				g.fireTwoPrefab = P("FireTwo");
				g.fireThreePrefab = P("FireThree");
				g.sparksFirePrefab = P("SparksFire");
				g.sparksForcePrefab = P("SparksForce");
				g.sparksShellPrefab = P("SparksShell");
			});
		}

		/// <summary>
		/// The sprite takes the object's name and is w by h. sortingOrder stacks the art: trails 0,
		/// bodies 2, cores and boxes 3, shield and ray 4, rounds 5, glows 6. Higher values draw in
		/// front.
		/// </summary>
		static SpriteRenderer Art (GameObject go, float w, float h, int order = 0)
		{
			return go.Add<SpriteRenderer>(r => { r.sprite = new Sprite(go.name, w, h); r.sortingOrder = order; });
		}

		/// <summary>
		/// Makes a new object with Obj, at local position at under parent, and gives it a sprite.
		/// </summary>
		static SpriteRenderer Art (Transform parent, string name, float w, float h, Vector3 at = default(Vector3), int order = 0)
		{
			return Art(Obj(name, at, parent), w, h, order);
		}

		/// <summary>
		/// Defaults to a dynamic body of mass 1. A gravity of 0 keeps aliens and straight-flying
		/// rounds level, and 1 lets cores, boxes, grenades and bombs fall.
		/// </summary>
		static Rigidbody2D Body (GameObject go, float gravity, float mass = 1f, RigidbodyType2D type = RigidbodyType2D.Dynamic)
		{
			return go.Add<Rigidbody2D>(r => { r.gravityScale = gravity; r.mass = mass; r.bodyType = type; });
		}

		/// <summary>
		/// offsetY moves the box off the pivot. IBeam uses +0.5 and RayCapital −0.5, so a 1-unit
		/// box spans 0..1 or −1..0.
		/// </summary>
		static BoxCollider2D BoxCol (GameObject go, float w, float h, bool trigger = false, float offsetY = 0f)
		{
			BoxCollider2D c = go.AddComponent<BoxCollider2D>();
			c.size = new Vector2(w, h);
			c.isTrigger = trigger;
			c.offset = new Vector2(0f, offsetY);
			return c;
		}

		static CircleCollider2D Circle (GameObject go, float r, bool trigger = false)
		{
			CircleCollider2D c = go.AddComponent<CircleCollider2D>();
			c.radius = r;
			c.isTrigger = trigger;
			return c;
		}

		/// <summary>
		/// playOnAwake is off, so nothing sounds on spawn. A null clip name leaves the clip empty
		/// for the object's script to set.
		/// </summary>
		static AudioSource Sound (GameObject go, string clip, float seconds = 0.5f)
		{
			return go.Add<AudioSource>(s => { s.playOnAwake = false; s.clip = clip == null ? null : Clip(clip, seconds); });
		}

		/// <summary>A weapon object with its sound and muzzle points.</summary>
		static GameObject[] Weapon (Transform systems, string name, Vector3 at, params Vector3[] muzzles)
		{
			// The weapon's shot clip is its name plus "Shot", so WeaponBeam loads WeaponBeamShot.
			GameObject weapon = Obj(name, at, systems);
			Sound(weapon, name + "Shot");
			// Muzzles are numbered from 1 (Muzzle1, Muzzle2...). Only the muzzles are returned,
			// and On finds the weapon again through their parent.
			return muzzles.Select((m, i) => Obj("Muzzle" + (i + 1), m, weapon.transform)).ToArray();
		}

		/// <summary>
		/// Needs at least one muzzle, since muzzles[0] is read. Every Weapon call here passes one
		/// or more. The component goes on the weapon object, not on a muzzle.
		/// </summary>
		static T On<T> (GameObject[] muzzles, Action<T> init) where T : Component { return muzzles[0].transform.parent.gameObject.Add(init); }

		// ---------- aliens ----------

		/// <summary>An alien: body, collider, animator, sound, effects, AI and movement; weapons are added by the caller.</summary>
		static GameObject Alien (string name, int hitPoints, int points, float w, float h, Action<AlienAI> ai, Action<Transform, AlienAI> weapons)
		{
			// Each alien is tagged with its own name, on the Enemies layer.
			GameObject go = Obj(name).Tagged(name, Enemies);
			Body(go, 0f);
			BoxCol(go, w, h);
			go.Add<Animator>();
			Sound(go, null);
			Tools(go);
			SpriteRenderer body = Art(go.transform, "Body", w, h, Vector3.zero, 2);
			GameObject trails = Obj("Trails", go.transform);
			// Trails sit at a third of the width either side, on the top edge. For the Drone (4 by
			// 2.5) that is x ±1.33, y 1.25.
			Art(trails.transform, "TrailLeft", 0.3f, 1f, new Vector3(-w / 3f, h / 2f, 0f));
			Art(trails.transform, "TrailRight", 0.3f, 1f, new Vector3(w / 3f, h / 2f, 0f));
			GameObject systems = Obj("WeaponSystems", go.transform);
			// The seeker sits 0.2 below the bottom edge. For the Drone that is −2.5/2 − 0.2 =
			// −1.45.
			Transform seeker = Obj("TargetSeeker", new Vector3(0f, -h / 2f - 0.2f, 0f), go.transform).transform;
			AlienAI alienAI = go.Add<AlienAI>(a =>
			{
				a.warp = true;
				a.warpSpeed = 2f;
				a.warpDelay = 0.5f;
				a.borderH = 46f;
				a.borderV = 20f;
				a.speedUpFact = 0.2f;
				a.targetSeekers = new[] { seeker };
				// The per-alien callback runs after the defaults, so it can override them, as the
				// Bomber does with warp.
				ai(a);
			});
			go.Add<AlienMove>(m => { m.maxSpeed = 2f; m.moveForceH = 20f; m.moveForceV = 20f; });
			go.Add<Alien>(a =>
			{
				a.hitPoints = hitPoints;
				a.points = points;
				a.mainSpriteRenderer = body;
				a.weaponSystems = systems;
				a.trails = trails;
				// Building any alien also builds and caches AlienCore, because the core template
				// is fetched here.
				a.core = P("AlienCore");
				a.dropCore = true;
				a.deathSpinMin = -60f;
				a.deathSpinMax = 60f;
			});
			// Weapons are added last, once the WeaponSystems child exists to hold them.
			weapons(systems.transform, alienAI);
			return go;
		}

		static GameObject Drone ()
		{
			// Drone: 10 hit points, 20 points, a 4 by 2.5 box, and one green-beam muzzle 1.5 below
			// its centre.
			return Alien("AlienDrone", 10, 20, 4f, 2.5f, a => { a.moveType = "edgedown"; a.fireAmmo = 2; a.fireBeamDelay = 2f; a.fireChance = 5; a.fireChanceTarget = 25; },
				(s, a) => Beams(s, 20f, new Vector3(0f, -1.5f, 0f)));
		}

		static GameObject Fighter ()
		{
			// Fighter: two beam muzzles, at x −1.2 and 1.2, on one weapon.
			return Alien("AlienFighter", 20, 30, 4.5f, 2.5f, a => { a.moveType = "edge"; a.fireAmmo = 3; a.fireBeamDelay = 1.5f; a.fireChance = 8; a.fireChanceTarget = 35; },
				(s, a) => Beams(s, 25f, new Vector3(-1.2f, -1.4f, 0f), new Vector3(1.2f, -1.4f, 0f)));
		}

		static void Beams (Transform systems, float speed, params Vector3[] at)
		{
			GameObject[] muzzles = Weapon(systems, "WeaponBeam", Vector3.zero, at);
			// The muzzle objects themselves are handed over as roundNumbers.
			On<AlienWeaponBeam>(muzzles, w => { w.roundPrefab = Round("BeamGreen"); w.roundNumbers = muzzles; w.roundSpeed = speed; });
		}

		static GameObject Reaver ()
		{
			return Alien("AlienReaver", 40, 50, 5f, 3f, a => { a.moveType = "edge"; a.fireAmmo = 4; a.fireTurretDelay = 3f; a.fireChargeDelay = 4f; a.fireChance = 10; a.fireChanceTarget = 30; },
				(s, a) =>
				{
					// The cannon's single muzzle sits at the weapon's origin but 1 unit forward on
					// z.
					GameObject[] cannon = Weapon(s, "WeaponCannon", new Vector3(0f, -1.5f, 0f), new Vector3(0f, 0f, 1f));
					On<AlienWeaponTurret>(cannon, w => { w.roundPrefab = Round("GrenadeStar"); w.turretNumbers = cannon; w.roundSpeed = 20f; });
					GameObject[] charge = Weapon(s, "WeaponCharge", Vector3.zero, new Vector3(0f, -1.8f, 0f));
					// Two round templates per charge weapon. The Reaver lists nova first and the
					// Bomber lists the contact mine first.
					On<AlienWeaponCharge>(charge, w => { w.roundPrefabs = new[] { Round("GrenadeNova"), Round("MineProximity") }; w.chargeNumbers = charge; w.roundSpeed = 10f; });
					GameObject[] sap = Weapon(s, "WeaponSap", Vector3.zero, new Vector3(-1.5f, -1.8f, 0f), new Vector3(1.5f, -1.8f, 0f));
					On<AlienWeaponSap>(sap, w => { w.roundPrefab = Round("MineContact"); w.roundNumbers = sap; w.roundSpeed = 6f; });
				});
		}

		static GameObject Bomber ()
		{
			// Bomber: 100 hit points, 300 points, 8 by 3, with no warp.
			GameObject go = Alien("AlienBomber", 100, 300, 8f, 3f, a => { a.warp = false; a.fireAmmo = 3; a.fireChargeDelay = 1f; a.fireChanceTarget = 50; },
				(s, a) =>
				{
					GameObject[] charge = Weapon(s, "WeaponCharge", Vector3.zero, new Vector3(0f, -1.8f, 0f));
					On<AlienWeaponCharge>(charge, w => { w.roundPrefabs = new[] { Round("MineContact"), Round("GrenadeNova") }; w.chargeNumbers = charge; w.roundSpeed = 8f; w.roundSpeedAxisX = true; });
				});
			// Overrides the Alien defaults after the fact: maxSpeed 8 instead of 2 and moveForceH
			// 40 instead of 20. moveForceV stays at 20.
			go.GetComponent<AlienMove>().maxSpeed = 8f;
			go.GetComponent<AlienMove>().moveForceH = 40f;
			return go;
		}

		static GameObject Core ()
		{
			GameObject go = Obj("AlienCore").Tagged("AlienCore", Enemies);
			Body(go, 1f);
			// A solid 0.8 circle and a 1.5 trigger circle, both centred on the core.
			Circle(go, 0.8f);
			Circle(go, 1.5f, true);
			go.Add<Animator>();
			Tools(go);
			Art(go.transform, "Body", 1.6f, 1.6f, Vector3.zero, 3);
			// The core self-destructs after 15 seconds and is worth 500 points.
			go.Add<AlienCore>(c => { c.deathSpinMin = -60f; c.deathSpinMax = 60f; c.selfDestructTime = 15f; c.points = 500; });
			return go;
		}

		// ---------- the destroyer ----------

		static AlienDestroyerSegment Segment (Transform ship, string name, Vector3 at, float w, float h, int hitPoints, int points, float explosionTime, bool flash, bool keepRedAlert)
		{
			// Segments get no Rigidbody2D of their own. In Unity 2D physics their colliders attach
			// to the ship root's body, so the whole destroyer moves as one body.
			GameObject go = Obj(name, at, ship).Tagged("AlienDestroyer", Enemies);
			BoxCol(go, w, h);
			go.Add<Animator>();
			Sound(go, null);
			Tools(go);
			Art(go.transform, "Body", w, h, Vector3.zero, 2);
			return go.Add<AlienDestroyerSegment>(s =>
			{
				s.hitPoints = hitPoints;
				s.points = points;
				s.explosionTime = explosionTime;
				s.explosionDelayTime = 0.2f;
				s.explosionFlash = flash;
				s.keepRedAlert = keepRedAlert;
			});
		}

		static AlienDestroyerSegment Side (Transform ship, string name, float x, out Transform seeker)
		{
			// Each side is 8 by 6 at height 1, with 150 hit points and 1500 points. It explodes
			// over 2 seconds without a flash and keeps the red alert.
			AlienDestroyerSegment side = Segment(ship, name, new Vector3(x, 1f, 0f), 8f, 6f, 150, 1500, 2f, false, true);
			GameObject trails = Obj("Trails", side.transform);
			Art(trails.transform, "Trail", 1f, 2f, new Vector3(0f, 3.5f, 0f));
			GameObject systems = Obj("WeaponSystems", side.transform);
			GameObject[] beams = Weapon(systems.transform, "WeaponBeamRed", new Vector3(0f, -3f, 0f), new Vector3(-2f, -0.5f, 0f), new Vector3(2f, -0.5f, 0f));
			On<AlienDestroyerWeaponBeamRed>(beams, w =>
			{
				w.roundPrefab = Round("BeamRed");
				// With x = 12 both muzzles go to roundNumbersRight and the left list is empty.
				// With x = −12 it is the reverse.
				w.roundNumbersRight = x > 0 ? beams : new GameObject[0];
				w.roundNumbersLeft = x > 0 ? new GameObject[0] : beams;
				w.roundSpeed = 30f;
			});
			side.weaponSystems = systems;
			side.trails = trails;
			// The side spans −3..3 vertically, so this seeker sits 0.5 below its bottom edge.
			seeker = Obj("TargetSeeker", new Vector3(0f, -3.5f, 0f), side.transform).transform;
			return side;
		}

		static GameObject Destroyer ()
		{
			GameObject go = Obj("AlienDestroyer");
			// The only body of the ship: gravity 0 and mass 20, shared by the hull and sides.
			Body(go, 0f, 20f);
			Tools(go);
			// The hull is 16 by 8 at the ship origin, with 300 hit points and 5000 points, and a
			// 3-second flashing explosion.
			AlienDestroyerSegment hull = Segment(go.transform, "Hull", Vector3.zero, 16f, 8f, 300, 5000, 3f, true, false);
			Transform h = hull.transform;
			GameObject trails = Obj("Trails", h);
			// Front and back trails sit 5 below and above the hull centre and start hidden.
			Art(trails.transform, "Front", 4f, 3f, new Vector3(0f, -5f, 0f)).gameObject.Hidden();
			Art(trails.transform, "Back", 4f, 3f, new Vector3(0f, 5f, 0f)).gameObject.Hidden();
			GameObject systems = Obj("WeaponSystemsC", h);
			GameObject[] cannon = Weapon(systems.transform, "WeaponCannon", new Vector3(0f, -4.5f, 0f), new Vector3(0f, 0f, 1f));
			On<AlienDestroyerWeaponCannon>(cannon, w => { w.roundPrefab = Round("GrenadeStar"); w.roundNumbers = cannon; w.roundSpeed = 25f; });
			// The ray's muzzle is the weapon origin, 0.5 below the hull's bottom edge at −4.
			GameObject[] ray = Weapon(systems.transform, "WeaponRay", new Vector3(0f, -4.5f, 0f), Vector3.zero);
			On<AlienDestroyerWeaponRay>(ray, w => { w.roundPrefab = Round("RayCapital"); w.roundNumbers = ray; w.roundChargeTime = 1.5f; w.shootClips = new[] { Clip("RayCharge", 1f), Clip("RayShot", 1.5f) }; });
			// Eight bomb muzzles at x = −7 + 2i, so −7, −5 … 7, along the hull's top edge at y 4.
			GameObject[] bombs = Weapon(systems.transform, "WeaponBombs", new Vector3(0f, 4f, 0f), Enumerable.Range(0, 8).Select(i => new Vector3(-7f + 2f * i, 0f, 0f)).ToArray());
			On<AlienDestroyerWeaponBombs>(bombs, w => { w.roundPrefab = Round("BombLarge"); w.roundNumbers = bombs; w.roundForce = 40f; });
			hull.weaponSystems = systems;
			hull.trails = trails;
			Transform center = Obj("TargetSeeker", new Vector3(0f, -4.5f, 0f), h).transform;
			Transform right, left;
			// Sides at x ±12 with half width 4 start at ±8, exactly where the 16-wide hull ends.
			Side(go.transform, "SideRight", 12f, out right);
			Side(go.transform, "SideLeft", -12f, out left);
			// Added after the hull and sides exist under the root.
			go.Add<AlienDestroyer>();
			go.Add<AlienDestroyerAI>(a =>
			{
				a.numberOfAttackTypes = 1;
				a.beamRedFireDelay = 2f;
				a.cannonFireDelay = 1.5f;
				a.targetSeekersCenter = new[] { center };
				a.targetSeekersRight = new[] { right };
				a.targetSeekersLeft = new[] { left };
				a.cutsceneScaleFactor = 1f;
			});
			go.Add<AlienDestroyerMove>();
			return go;
		}

		// ---------- shield and boxes ----------

		/// <summary>The shield: an emitter in the middle with its own collider and body (rounds and bombs ask the root for
		/// ForceShield), and bricks either side, each with a body of its own for the bomb's blast.</summary>
		static GameObject ForceShield ()
		{
			GameObject go = Obj("ForceShield").Tagged("ForceShield");
			// Kinematic, so forces and gravity never move the emitter.
			Body(go, 0f, 1f, RigidbodyType2D.Kinematic);
			BoxCol(go, 2f, 1f);
			Sound(go, null);
			Art(go, 2f, 1f, 4);
			go.Add<ForceShield>(s => s.hitClips = Clips("ForceHit"));
			// Eight 2-wide bricks centred at ±2 … ±8. Together with the 2-wide emitter they close
			// a wall from −9 to 9.
			foreach (float x in new[] { -8f, -6f, -4f, -2f, 2f, 4f, 6f, 8f })
			{
				GameObject brick = Obj("ForceBrick", new Vector3(x, 0f, 0f), go.transform).Tagged("ForceBrick");
				Body(brick, 0f, 1f, RigidbodyType2D.Kinematic);
				BoxCol(brick, 2f, 1f);
				Art(brick, 2f, 1f, 4);
				// Only the bricks get GameTools for effects. The emitter root does not.
				Tools(brick);
				brick.Add<ForceBrick>(b => b.hitClips = Clips("ForceHit"));
			}
			return go;
		}

		/// <summary>A weapon box on the player's layer (the aliens' seekers see it, the player's rounds pass it): a solid body that lands
		/// and a larger trigger to pick it from.</summary>
		static GameObject Box (string name, string weapon, int points)
		{
			GameObject go = Obj(name).Tagged("WeaponBox", PlayerLayer);
			Body(go, 1f);
			// A solid 2 by 2 box plus a concentric 3 by 3 trigger that reaches 0.5 past each side.
			BoxCol(go, 2f, 2f);
			BoxCol(go, 3f, 3f, true);
			go.Add<Animator>();
			Sound(go, null);
			Tools(go);
			Art(go.transform, "Body", 2f, 2f, Vector3.zero, 3);
			Art(go.transform, "Corona", 3f, 3f, Vector3.zero, 2);
			// weaponSystem names the weapon handed out, "Random" or "IBeam", worth 100 or 200
			// points.
			go.Add<WeaponBox>(b => { b.weaponSystem = weapon; b.points = points; b.deathSpinMin = -60f; b.deathSpinMax = 60f; });
			return go;
		}

		// ---------- rounds ----------

		static GameObject RoundObj (string name, string tag, int layer, float gravity)
		{
			// Common start of every round: tag, layer, and a dynamic body of mass 1 with the given
			// gravity.
			GameObject go = Obj(name).Tagged(tag, layer);
			Body(go, gravity);
			return go;
		}

		static GameObject Rocket ()
		{
			// Player rounds use trigger colliders on their own layer, with no gravity.
			GameObject go = RoundObj("Rocket", "Untagged", Scenes.LayerPlayerRounds, 0f);
			BoxCol(go, 0.5f, 1.5f, true);
			Art(go, 0.5f, 1.5f, 5);
			Tools(go);
			go.Add<Rocket>(r => r.hitClips = Clips("RocketHit"));
			return go;
		}

		static GameObject Shell ()
		{
			GameObject go = RoundObj("Shell", "Untagged", Scenes.LayerPlayerRounds, 0f);
			BoxCol(go, 0.3f, 1.5f, true);
			Art(go, 0.3f, 1.5f, 5);
			Tools(go);
			go.Add<Shell>(s => s.hitClips = Clips("ShellHit"));
			return go;
		}

		static GameObject GrenadePlasma ()
		{
			// The plasma grenade falls, and it fetches three effect templates that are built on
			// first use.
			GameObject go = RoundObj("GrenadePlasma", "Untagged", Scenes.LayerPlayerRounds, 1f);
			Circle(go, 0.5f, true);
			SpriteRenderer sprite = Art(go.transform, "MainSprite", 1f, 1f, Vector3.zero, 5);
			go.Add<GrenadePlasma>(g => { g.mainSprite = sprite.gameObject; g.explosionPrefab = P("ExplosionPlasma"); g.explosionBurnPrefab = P("ExplosionBurn"); g.sparksBurnPrefab = P("SparksBurn"); });
			return go;
		}

		/// <summary>The beam grows upward from the muzzle: its collider sits above the pivot.</summary>
		static GameObject IBeam ()
		{
			GameObject go = RoundObj("IBeam", "Untagged", Scenes.LayerPlayerRounds, 0f);
			// Scaling x by 2 widens the beam to 2 units. With the +0.5 offset, a y scale of 5
			// stretches the box over 0..5 above the pivot.
			go.transform.localScale = new Vector3(2f, 1f, 1f);
			BoxCol(go, 1f, 1f, true, 0.5f);
			Art(go, 1f, 1f, 5);
			Tools(go);
			go.Add<IBeam>();
			return go;
		}

		static GameObject Beam<T> (string name, Action<T> init) where T : Component
		{
			// Every enemy beam lands on LayerEnemyBeams as a 0.3 by 2 trigger. The init callback
			// sets the beam type's own fields.
			GameObject go = RoundObj(name, "Untagged", Scenes.LayerEnemyBeams, 0f);
			BoxCol(go, 0.3f, 2f, true);
			Art(go, 0.3f, 2f, 5);
			Tools(go);
			go.Add(init);
			return go;
		}

		static GameObject Grenade (string name)
		{
			// Enemy grenades get gravity and a solid, non-trigger circle, so they bounce and rest
			// instead of passing through.
			GameObject go = RoundObj(name, "Untagged", Scenes.LayerEnemyRounds, 1f);
			Circle(go, 0.5f);
			Tools(go);
			Art(go.transform, "MainSprite", 1f, 1f, Vector3.zero, 5);
			return go;
		}

		static GameObject GrenadeNova ()
		{
			GameObject go = Grenade("GrenadeNova");
			// Find relies on the child name "MainSprite" given in Grenade.
			go.Add<GrenadeNova>(g => { g.mainSprite = go.transform.Find("MainSprite").gameObject; g.explosionPrefab = P("ExplosionNova"); g.hitClips = Clips("NovaHit"); });
			return go;
		}

		static GameObject GrenadeStar ()
		{
			GameObject go = Grenade("GrenadeStar");
			go.Add<GrenadeStar>(g => { g.mainSprite = go.transform.Find("MainSprite").gameObject; g.explosionPrefab = P("ExplosionStar"); g.hitClips = Clips("StarHit"); });
			return go;
		}

		/// <summary>The contact mine falls and lands; its Mine child is the trigger switched on when it lands.</summary>
		static GameObject MineContact ()
		{
			// The root's solid circle makes the mine fall and land. Both it and its Mine child
			// carry the MineContact tag.
			GameObject go = RoundObj("MineContact", "MineContact", Scenes.LayerEnemyRounds, 1f);
			Circle(go, 0.5f);
			Sound(go, "MineBeep", 0.2f);
			Tools(go);
			GameObject sprite = Art(go.transform, "MainSprite", 1f, 1f, Vector3.zero, 5).gameObject;
			GameObject mine = Obj("Mine", go.transform).Tagged("MineContact", Scenes.LayerEnemyRounds);
			// The 3 by 1.5 trigger starts disabled.
			BoxCol(mine, 3f, 1.5f, true).enabled = false;
			go.Add<MineContact>(m => { m.mainSprite = sprite; m.explosionPrefab = P("ExplosionMedium"); });
			return go;
		}

		static GameObject MineProximity ()
		{
			// No gravity: this mine drifts at its own speed toward objects tagged Player.
			GameObject go = RoundObj("MineProximity", "MineProximity", Scenes.LayerEnemyRounds, 0f);
			Circle(go, 0.5f);
			Sound(go, "MineBeep", 0.2f);
			Tools(go);
			GameObject sprite = Art(go.transform, "MainSprite", 1f, 1f, Vector3.zero, 5).gameObject;
			go.Add<MineProximity>(m =>
			{
				m.mainSprite = sprite;
				m.explosionPrefab = P("ExplosionMedium");
				m.damageCore = 2;
				m.hitPoints = 2;
				m.detonationDelay = 0.5f;
				m.speed = 6f;
				m.selfDestructTime = 12f;
				m.mineRemoveTime = 20f;
				m.targetTag = "Player";
				m.targetFollow = true;
				m.targetFollowTime = 3f;
			});
			return go;
		}

		static GameObject BombLarge ()
		{
			// The bomb falls and has a solid 1.5 box.
			GameObject go = RoundObj("BombLarge", "BombLarge", Scenes.LayerEnemyRounds, 1f);
			BoxCol(go, 1.5f, 1.5f);
			Sound(go, "BombBeep", 0.5f);
			Tools(go);
			GameObject sprite = Art(go.transform, "MainSprite", 1.5f, 1.5f, Vector3.zero, 5).gameObject;
			go.Add<BombLarge>(b => { b.mainSprite = sprite; b.explosionPrefab = P("ExplosionLarge"); });
			return go;
		}

		/// <summary>The ray grows downward from the muzzle: its collider sits below the pivot.</summary>
		static GameObject RayCapital ()
		{
			GameObject go = RoundObj("RayCapital", "Untagged", Scenes.LayerEnemyBeams, 0f);
			// Three units wide. With the −0.5 offset, any y scale stretches the box downward only.
			go.transform.localScale = new Vector3(3f, 1f, 1f);
			BoxCol(go, 1f, 1f, true, -0.5f);
			Art(go, 1f, 1f, 4);
			Tools(go);
			go.Add<RayCapital>();
			return go;
		}

		// ---------- effects ----------

		/// <summary>A particle effect removed by RemoveParticleSource once it and its sound are done (loops stay until their timer or parent ends them).</summary>
		static GameObject Effect (string name, float seconds, string sound = null, bool loop = false)
		{
			GameObject go = Obj(name);
			// MainModule is a struct, but in Unity its property setters write straight into the
			// particle system, so these assignments take effect.
			ParticleSystem.MainModule main = go.Add<ParticleSystem>().main;
			main.duration = seconds;
			main.loop = loop;
			go.Add<ParticleSystemRenderer>();
			// Only effects given a sound get an AudioSource. Burn, fire and sparks are silent, and
			// the clip uses the same seconds as the effect.
			if (sound != null) go.Add<AudioSource>(s => s.clip = Clip(sound, seconds));
			go.Add<RemoveParticleSource>(r => r.particleSources = new GameObject[0]);
			return go;
		}

		/// <summary>Muzzle flash and charge hue: GameTools tints the named child's sprite.</summary>
		static GameObject Glow (string name, string child)
		{
			GameObject go = Obj(name);
			// Sorting order 6 draws the glow above rounds at 5.
			Art(go.transform, child, 1f, 1f, Vector3.zero, 6);
			return go;
		}
	}
}
