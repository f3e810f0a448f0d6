/*
 * Exercises the Level scene's combat at 30 frames a second: prefabs are instantiated directly,
 * rounds are placed below or above a target and given a vertical speed, and hit points are read by
 * reflection from whichever component has them. Damage tests spread their targets along x so each
 * round meets only its own, and score checks add tacticalPoints and newPoints. Tests needing the
 * wave or the player's control wait for it through Level(true); the destroyer is either built by
 * Boss or, in the last test, reached by clearing the level's waves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>Combat, enemies and the boss in the Level scene: prefabs placed as the level places them,
	/// rounds fired as the weapons fire them (instantiated at a muzzle, then given their speed).</summary>
	public class CombatTests : GameTest
	{
		static GameManager gm { get { return GameManager.instance; } }
		static Defender Ship { get { return gm.player.GetComponent<Defender>(); } }
		static Vector3 ShipAt { get { return gm.player.transform.position; } }

		/// <summary>Starts the level; with toControl, runs its intro until the wave is up and the defender has control.</summary>
		Game Level (bool toControl = false, int seed = 0)
		{
			Game g = Game.Start(new Options { scene = "Level", seed = seed, dataPath = dataPath, frameTime = 1f / 30f });
			g.Run(0.1f);
			// Control is reached when playerControlLevel is 0 and all 48 aliens of the wave are
			// alive.
			if (toControl) Assert.True(g.RunUntil(() => gm.playerControlLevel == 0 && Aliens().Length == 48, 15f));
			return g;
		}

		static Alien[] Aliens () { return Object.FindObjectsOfType<Alien>().Where(a => !a.dead).ToArray(); }

		static int Count (string prefab) { return EngineHost.Objects.Count(o => o.name == prefab + "(Clone)"); }

		static GameObject Spawn (string prefab, float x, float y) { return Object.Instantiate(Scenes.Prefab(prefab), new Vector3(x, y, 0f), Quaternion.identity); }

		static Rigidbody2D Fire (string round, Vector3 at, float speedUp = 0f)
		{
			// Instantiating the Rigidbody2D clones its whole prefab and returns the clone's body;
			// the speed is straight up, so a negative value fires down.
			Rigidbody2D r = Object.Instantiate(Scenes.Prefab(round).GetComponent<Rigidbody2D>(), at, Quaternion.identity);
			r.velocity = Vector2.up * speedUp;
			return r;
		}

		/// <summary>Reads the target's hit points, also once it is gone.</summary>
		static Func<int> HitPoints (GameObject target)
		{
			// First throws if no component has a public hitPoints field; reflection lets one
			// helper serve bombers, bricks, mines and segments alike.
			MonoBehaviour m = target.GetComponents<MonoBehaviour>().First(c => c.GetType().GetField("hitPoints") != null);
			return () => (int)m.GetType().GetField("hitPoints").GetValue(m);
		}

		/// <summary>The destroyer as the level sends it in for the fight.</summary>
		static GameObject Boss (bool warpIn)
		{
			GameObject boss = Object.Instantiate(Scenes.Prefab("AlienDestroyer"));
			AlienDestroyerAI ai = boss.GetComponent<AlienDestroyerAI>();
			ai.readyForFight = true;
			ai.warpIn = warpIn;
			ai.numberOfAttackTypes = 4;
			return boss;
		}

		// ---------- combat ----------

		[Fact]
		public void TheShipsRocketsKillDronesForPointsAndCountsAndTheBlastsAreRemoved ()
		{
			Game g = Level(true);
			g.Do("key=Mouse0");
			Assert.True(g.RunUntil(() => gm.playerSmallKillCount >= 2, 20f));
			Assert.True(Count("ExplosionMedium") > 0);
			g.Do("up=Mouse0");
			g.Run(0.1f);
			int kills = gm.playerSmallKillCount;
			// Drone kills count as small kills and as enemyKilled, each worth 20: 3 kills give 60.
			Assert.Equal(kills, gm.enemyKilled);
			Assert.Equal(0, gm.playerLargeKillCount);
			Assert.Equal(20 * kills, gm.tacticalPoints + gm.newPoints);
			Assert.Equal(48 - kills, Aliens().Length);
			Assert.True(g.RunUntil(() => Count("ExplosionMedium") == 0 && Object.FindObjectsOfType<Alien>().Length == 48 - kills, 6f));
			NoExceptions();
		}

		[Fact]
		public void EachRoundDamagesEachKindOfTargetByItsOwnRule ()
		{
			Game g = Level();
			float x = 80f;
			Func<string, float, string, string, int> after = (round, speed, prefab, part) =>
			{
				GameObject target = Spawn(prefab, x, 0f);
				if (part != null) target = target.transform.Find(part).gameObject;
				Func<int> hitPoints = HitPoints(target);
				Fire(round, target.transform.position + Vector3.down * 2.5f, speed);
				g.Run(0.1f);
				x += 12f;
				return hitPoints();
			};
			// A bomber starts at 100, as the plasma results below show (100 - 65 = 35): a rocket
			// takes 10, a shell 1, and the beam leaves 0.
			Assert.Equal(90, after("Rocket", 70f, "AlienBomber", null));
			Assert.Equal(99, after("Shell", 100f, "AlienBomber", null));
			Assert.Equal(0, after("IBeam", 0f, "AlienBomber", null));
			// Cores and large bombs start at 1, so a rocket leaves -9 and a shell 0; a proximity
			// mine starts at 2, leaving -8 and 1.
			Assert.Equal(-9, after("Rocket", 70f, "AlienCore", null));
			Assert.Equal(0, after("Shell", 100f, "AlienCore", null));
			// A brick starts at 1, as the check below shows: a rocket leaves -1, a shell nothing,
			// the beam -99.
			Assert.Equal(-1, after("Rocket", 70f, "ForceShield", "ForceBrick"));
			Assert.Equal(1, after("Shell", 100f, "ForceShield", "ForceBrick"));
			Assert.Equal(-99, after("IBeam", 0f, "ForceShield", "ForceBrick"));
			Assert.Equal(-9, after("Rocket", 70f, "BombLarge", null));
			Assert.Equal(0, after("Shell", 100f, "BombLarge", null));
			Assert.Equal(-8, after("Rocket", 70f, "MineProximity", null));
			Assert.Equal(-99, after("IBeam", 0f, "MineContact", null));
			Assert.Equal(1, after("Shell", 100f, "MineProximity", null));

			// The shield's emitter only sparks and stops the rocket; its bricks keep their points.
			GameObject shield = Spawn("ForceShield", x, 0f);
			Rigidbody2D rocket = Fire("Rocket", new Vector3(x, -2.5f, 0f), 70f);
			g.Run(0.1f);
			// rocket == null uses Unity's equality, true once the object is destroyed.
			Assert.True(rocket == null && shield.GetComponentsInChildren<ForceBrick>().All(b => b.hitPoints == 1));

			// Plasma: 60 + 5 within 4 units, 5 within 16, half the core damage on boss segments.
			GameObject near = Spawn("AlienBomber", 400f, 0f), far = Spawn("AlienBomber", 410f, 0f);
			GameObject boss = Boss(false);
			boss.transform.position = new Vector3(450f, 0f, 0f);
			g.Run(0.05f);
			Fire("GrenadePlasma", new Vector3(400f, -2f, 0f), 0.1f);
			Fire("GrenadePlasma", boss.transform.position + Vector3.down * 3f, 0.1f);
			g.Run(0.2f);
			Assert.Equal(35, HitPoints(near)());
			// near is 2 units from its grenade and takes 65; far, about 10 away, takes only the
			// outer 5.
			Assert.Equal(95, HitPoints(far)());
			Assert.Equal(265, HitPoints(boss.transform.Find("Hull").gameObject)());
			Assert.Equal(2, Count("ExplosionPlasma"));
			NoExceptions();
		}

		[Fact]
		public void KillsCountSmallOrLargeAndCoresDropOnlyOnceTheHiScoreReaches21000 ()
		{
			Game g = Level();
			Func<int> killBombers = () =>
			{
				for (int i = 0; i < 12; i++) Fire("IBeam", Spawn("AlienBomber", 80f + 10f * i, 0f).transform.position + Vector3.down * 2.5f);
				g.Run(0.2f);
				return Count("AlienCore");
			};
			Assert.Equal(0, killBombers());
			Assert.Equal(12, gm.playerLargeKillCount);
			Assert.Equal(0, gm.enemyKilled);
			// Bombers count as large kills, 300 points each, and not in enemyKilled: 12 × 300 =
			// 3600.
			Assert.Equal(12 * 300, gm.tacticalPoints + gm.newPoints);
			// With the game's hi-score at 21000 the same kills drop cores.
			gm.tacticalPointsHiScoreGame = 21000;
			Assert.True(killBombers() > 0);
			NoExceptions();
		}

		[Fact]
		public void PickingUpACoreGivesItsPointsAndKillsEveryEnemy ()
		{
			Game g = Level(true);
			GameObject core = Spawn("AlienCore", ShipAt.x, ShipAt.y + 1f);
			g.Run(1f);
			// A second after spawning above the ship the core is on layer 8; Mouse2 is the pick-up
			// input named in the briefing.
			Assert.Equal(8, core.layer);
			g.Do("key=Mouse2");
			Assert.True(g.RunUntil(() => gm.killAllEnemies, 1f));
			g.Run(0.2f);
			Assert.Empty(Aliens());
			Assert.Equal(48, gm.enemyKilled);
			Assert.Equal(500 + 48 * 20 + 20000, gm.tacticalPoints + gm.newPoints); // the core, the wave and the level's bonus for clearing it
			Assert.True(core == null);
			Assert.Equal(0, Count("ExplosionMedium"));
			NoExceptions();
		}

		// ---------- enemies ----------

		[Fact]
		public void TheWaveWarpsInSweepsDownFiresWithinItsAmmoSpeedsUpPerKillAndRetreats ()
		{
			Game g = Level();
			Assert.True(g.RunUntil(() => Aliens().Length == 48, 12f));
			g.Frame();
			Alien drone = Aliens().OrderBy(a => a.transform.position.y).ThenBy(a => a.transform.position.x).First();
			// The lowest, leftmost drone is checked: just warped in, it is under a fifth of its
			// size with its collider off, and full-sized and collidable 1.2 seconds later.
			Assert.True(drone.transform.localScale.x < 0.2f && !drone.GetComponent<Collider2D>().enabled);
			g.Run(1.2f);
			Assert.True(drone.transform.localScale.x == 1f && drone.GetComponent<Collider2D>().enabled);
			Vector3 start = drone.transform.position;
			bool rightThenDown = false, backLeft = false;
			HashSet<GameObject> beams = new HashSet<GameObject>();
			// The condition is always false, so RunUntil just runs 11 seconds while sampling;
			// backLeft counts only after the drone has been 2.5 right and 2.5 down at once.
			g.RunUntil(() =>
			{
				Vector3 p = drone.transform.position;
				rightThenDown |= p.x > start.x + 2.5f && p.y < start.y - 2.5f;
				backLeft |= rightThenDown && p.x < start.x - 1f;
				beams.UnionWith(EngineHost.Objects.Where(o => o.name == "BeamGreen(Clone)"));
				return false;
			}, 11f);
			Assert.True(rightThenDown && backLeft);
			AlienAI[] ais = Object.FindObjectsOfType<AlienAI>();
			Assert.All(ais, a => Assert.InRange(a.fireAmmo, 0, 2));
			Assert.True(beams.Count > 0);
			// Every alien had 2 shots, so the beams seen equal the ammo spent.
			Assert.Equal(ais.Sum(a => 2 - a.fireAmmo), beams.Count);

			Fire("IBeam", drone.transform.position + Vector3.down * 3f);
			Assert.True(g.RunUntil(() => gm.enemyKilled > 0, 1f));
			Assert.True(g.RunUntil(() => Aliens().All(a => a.GetComponent<AlienMove>().maxSpeed == 1f + gm.enemyKilled * 0.2f), 8f));

			gm.retreatAllEnemies = true;
			Assert.True(g.RunUntil(() => Aliens().All(a => a.transform.localScale.x < 1f), 1.5f));
			Assert.True(g.RunUntil(() => Object.FindObjectsOfType<Alien>().Length == 0, 6f));
			NoExceptions();
		}

		[Fact]
		public void FightersBounceBetweenTheBordersAndBombersWaitThenCrossAtHeight32 ()
		{
			Game g = Level();
			GameObject fighter = Spawn("AlienFighter", 40f, 10f), bomber = Spawn("AlienBomber", -200f, 200f);
			Assert.True(g.RunUntil(() => fighter.transform.position.x > 46f, 8f));
			// Starting at x 40, the fighter passes 46 and then turns back below 44.
			Assert.True(g.RunUntil(() => fighter.transform.position.x < 44f, 8f));
			g.Run(30f);
			Assert.Equal(new Vector3(-200f, 200f, 0f), bomber.transform.position);
			Assert.True(g.RunUntil(() => bomber.transform.position.y == 32f, 40f));
			float x = bomber.transform.position.x;
			// It crosses at y 32 from x -100 or 100 and heads inward, rotated 0 from the left and
			// 180 from the right; the 3 is the decimal precision.
			Assert.Equal(100f, Mathf.Abs(x));
			g.Run(2f);
			Assert.True(Mathf.Abs(bomber.transform.position.x) < 100f);
			Assert.Equal(x < 0 ? 0f : 180f, bomber.transform.eulerAngles.z, 3);
			NoExceptions();
		}

		/// <summary>Fires a beam down at the ship from above, or lets a grenade, mine or bomb fall on it (or dx beside it); returns its hit points after.</summary>
		static int OnShip (Game g, string round, int hitPoints, float dx = 0f, float seconds = 1f)
		{
			Defender ship = Ship;
			ship.hitPoints = hitPoints;
			bool beam = round.StartsWith("Beam");
			// Beams start 2.5 above the ship moving down at 20; other rounds start 1.2 above at
			// rest, dx to the side.
			Fire(round, ShipAt + new Vector3(dx, beam ? 2.5f : 1.2f, 0f), beam ? -20f : 0f);
			g.Run(seconds);
			return ship.hitPoints;
		}

		[Fact]
		public void BeamsTakeOnePointFromAShieldedShipAndTheirDamageOtherwise ()
		{
			Game g = Level();
			Assert.Equal(3, Ship.hitPoints);
			Assert.Equal(2, OnShip(g, "BeamGreen", 3));
			Assert.Equal(1, OnShip(g, "BeamGreen", 2));
			// Red does 2 to a ship with 2 points but only 1 to one with 4; green takes 1 either
			// way.
			Assert.Equal(3, OnShip(g, "BeamRed", 4));
			Assert.Equal(0, OnShip(g, "BeamRed", 2));
			Assert.Equal(0, Count("BeamGreen") + Count("BeamRed"));
			NoExceptions();
		}

		[Fact]
		public void NovaSlowsAWeakShipAndTheStarHitsHardestAtItsCore ()
		{
			Game g = Level();
			Assert.Equal(2, OnShip(g, "GrenadeNova", 3));
			// At 2 points the nova costs nothing but cuts top speed to 0.7, restored to 7 within
			// three seconds; the 3 is decimal precision.
			Assert.Equal(2, OnShip(g, "GrenadeNova", 2));
			Assert.Equal(0.7f, gm.player.GetComponent<DefenderControls>().maxSpeed, 3);
			g.Run(3f);
			Assert.Equal(7f, gm.player.GetComponent<DefenderControls>().maxSpeed);
			Assert.Equal(1, OnShip(g, "GrenadeStar", 3));
			// The star takes 2 on a direct hit; 3 units aside it spares a 3-point ship but takes
			// one from a 2-point ship.
			Assert.Equal(3, OnShip(g, "GrenadeStar", 3, 3f));
			Assert.Equal(1, OnShip(g, "GrenadeStar", 2, 3f));

			// A force shield over the ship takes either grenade, which then neither explodes nor hurts the ship.
			Func<string, int, int> shielded = (round, hitPoints) =>
			{
				Ship.hitPoints = hitPoints;
				GameObject shield = Spawn("ForceShield", ShipAt.x, ShipAt.y + 2f);
				// The grenade starts 2.6 above the ship, just over the shield at 2, which is
				// destroyed after each try.
				Fire(round, ShipAt + Vector3.up * 2.6f);
				g.Run(0.2f);
				Object.Destroy(shield);
				return Ship.hitPoints;
			};
			Assert.Equal(3, shielded("GrenadeNova", 3));
			Assert.Equal(2, shielded("GrenadeStar", 2));
			NoExceptions();
		}

		[Fact]
		public void MinesAndTheBombBlastTheShipByTheirRules ()
		{
			Game g = Level();
			g.Run(1f);
			Assert.Equal(3, OnShip(g, "MineContact", 3, 0f, 0.1f));
			// The contact mine's point comes off when it goes, within half a second, and throws
			// the ship upward faster than 4.
			Assert.True(g.RunUntil(() => Count("MineContact") == 0, 0.5f));
			Assert.Equal(2, Ship.hitPoints);
			Assert.True(gm.player.GetComponent<Rigidbody2D>().velocity.y > 4f);
			g.Run(1f);
			Assert.Equal(1, OnShip(g, "MineProximity", 3, 2f));
			Assert.Equal(20, OnShip(g, "BombLarge", 20, 3f, 2.5f));
			Assert.True(g.RunUntil(() => Count("BombLarge") == 0, 2f));
			// The large bomb 3 aside does nothing for 2.5 seconds, then takes 10 when it blasts.
			Assert.Equal(10, Ship.hitPoints);
			NoExceptions();
		}

		// ---------- boss ----------

		[Fact]
		public void TheDestroyerArrivesAtTenLosesHullPointsWithEachSideAndEndsWithItsHull ()
		{
			Game g = Level();
			GameObject boss = Boss(true);
			g.Run(0.1f);
			Collider2D[] cols = boss.GetComponentsInChildren<Collider2D>();
			// Warping in, it starts above y 55 with all colliders off until it arrives between y 8
			// and 10.
			Assert.True(boss.transform.position.y > 55f && cols.All(c => !c.enabled));
			Rigidbody2D body = boss.GetComponent<Rigidbody2D>();
			float climb = 0f;
			Assert.True(g.RunUntil(() => { climb = Mathf.Max(climb, Mathf.Abs(body.velocity.y)); return cols.All(c => c.enabled); }, 12f));
			Assert.InRange(climb, 4f, 5f + 1000f / body.mass * Time.fixedDeltaTime); // half the top speed of 10, and one step of thrust
			Assert.InRange(boss.transform.position.y, 8f, 10f);
			AlienDestroyerSegment hull = boss.transform.Find("Hull").GetComponent<AlienDestroyerSegment>();
			Action<string> beamTwice = part => { for (int i = 0; i < 2; i++) Fire("IBeam", boss.transform.Find(part).position + Vector3.down * 5f); g.Run(0.2f); };
			beamTwice("SideRight");
			Assert.Equal(200, hull.hitPoints);
			Assert.True(boss.transform.Find("Hull/Trails/Back").gameObject.activeSelf);
			// With the hull at 1, losing the left side leaves it at 1, so here only hits on the
			// hull end the fight.
			hull.hitPoints = 1;
			beamTwice("SideLeft");
			Assert.Equal(1, hull.hitPoints);
			beamTwice("Hull");
			Assert.True(boss.GetComponent<AlienDestroyer>().terminated && cols.All(c => !c.enabled));
			Assert.Equal(1, gm.playerLargeKillCount);
			// Two sides and the hull give 2 × 1500 + 5000 = 8000, and the destroyer counts as one
			// large kill.
			Assert.Equal(2 * 1500 + 5000, gm.tacticalPoints + gm.newPoints);
			g.Run(20f);
			Assert.True(boss == null);
			NoExceptions();
		}

		[Fact]
		public void TheDestroyersRayChargesOnceAndThenFiresFromEachPoint ()
		{
			Game g = Level();
			AlienDestroyerAI ai = Boss(false).GetComponent<AlienDestroyerAI>();
			// With the AI off only the ray acts; a copied round-number child gives it a second
			// firing point.
			ai.enabled = false;
			AlienDestroyerWeaponRay ray = ai.GetComponentInChildren<AlienDestroyerWeaponRay>();
			ray.roundNumbers = new[] { ray.roundNumbers[0], Object.Instantiate(ray.roundNumbers[0], ray.transform) };
			ai.rayShoot = true;
			g.Run(ray.roundChargeTime - 0.2f);
			Assert.Empty(Object.FindObjectsOfType<RayCapital>());
			// Nothing before the charge time less 0.2 seconds, then one ray per point by 0.2
			// after, and rayShoot cleared.
			g.Run(0.4f);
			Assert.Equal(2, Object.FindObjectsOfType<RayCapital>().Length);
			Assert.False(ai.rayShoot);
			NoExceptions();
		}

		[Fact]
		public void TheLevelsDestroyerIdlesSwipesBombsFromTheBackgroundAndTracksTheShipWithItsRayAndCannon ()
		{
			Game g = Level(true, 3);
			gm.cheatMode = true;
			// Zeroing hit points clears each wave in turn until 12 reavers come, then the
			// destroyer.
			foreach (Alien a in Aliens()) a.hitPoints = 0;
			Assert.True(g.RunUntil(() => Aliens().Count(a => a.tag == "AlienReaver") == 12, 25f));
			foreach (Alien a in Aliens()) a.hitPoints = 0;
			Assert.True(g.RunUntil(() => Object.FindObjectOfType<AlienDestroyer>() != null, 8f));
			GameObject boss = Object.FindObjectOfType<AlienDestroyer>().gameObject;
			AlienDestroyerAI ai = boss.GetComponent<AlienDestroyerAI>();
			HashSet<GameObject> fired = new HashSet<GameObject>();
			bool idle = false, swipe = false, background = false, bombs = false, ray = false, cannon = false;
			// Each flag latches once seen. Background needs y 60, half scale and the collider off;
			// bombs count only after that phase and with thrustDown clear; the fired set judges
			// each grenade once, on its first frame, by its speed toward the ship.
			g.RunUntil(() =>
			{
				Vector3 p = boss.transform.position;
				idle |= ai.maxSpeed == 4f && Mathf.Abs(p.x) <= 4f;
				swipe |= p.y >= 15f && Mathf.Abs(p.x) >= 49f;
				background |= p.y >= 60f && boss.transform.localScale.x == 0.5f && !boss.GetComponentInChildren<Collider2D>().enabled;
				bombs |= background && Count("BombLarge") > 0 && !ai.thrustDown;
				ray |= Object.FindObjectsOfType<RayCapital>().Any(r => r.GetComponent<Collider2D>().enabled);
				// Each round of the cannon leaves toward the ship at its 25.
				foreach (GameObject o in EngineHost.Objects.Where(o => o.name == "GrenadeStar(Clone)" && fired.Add(o)).ToList())
					cannon |= gm.player != null && Vector2.Dot(o.GetComponent<Rigidbody2D>().velocity, (Ship.transform.position - o.transform.position).normalized) > 20f;
				return idle && swipe && bombs && ray && cannon;
			}, 200f);
			Assert.True(idle && swipe && background && bombs && ray && cannon, idle + " " + swipe + " " + background + " " + bombs + " " + ray + " " + cannon);
			NoExceptions();
		}
	}
}
