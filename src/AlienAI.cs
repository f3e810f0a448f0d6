/*
 * Decides an alien's movement and firing by setting public intent flags: move axes, thrust
 * directions, and beamShoot, sapShoot, turretShoot and chargeShoot. This class applies no thrust
 * and spawns nothing itself. While warp is true Update does nothing, so an alien that warps in
 * stays idle until its growth ends. Afterwards the first Update starts one movement coroutine,
 * picked by tag and moveType. Each frame it also runs that tag's fire routines while the Alien is
 * alive and playerControlLevel is 0. Every movement loop ends on death, retreat, level completion
 * or a global retreat; a surviving alien then warps out and is destroyed. With speed-up on,
 * AlienMove.maxSpeed grows with the global kill count.
 */
using System.Collections;
using UnityEngine;

public class AlienAI : MonoBehaviour {

	[Header("Warping Options")]
	public bool warp;
	/// <summary>
	/// Scale units added or removed per second while warping; the warp uses the x scale for all
	/// three axes.
	/// </summary>
	public float warpSpeed;
	public float warpDelay;
	
	[Header("Move Options")]
	public string moveType;
	
	[Header("Weapon Options")]
	public int fireAmmo;
	public bool unlimitedAmmo;
	/// <summary>
	/// Each fire delay is the seconds between chance rolls; a delay of 0 switches that weapon off,
	/// because every fire routine requires it to be above 0.
	/// </summary>
	public float fireBeamDelay = 0f;
	public float fireSapDelay = 0f;
	public float fireChargeDelay = 0f;
	public float fireTurretDelay = 0f;
	[Range (0f, 100f)]
	public int fireChance;
	[Range (0f, 100f)]
	public int fireChanceTarget;

	[Header("Misc Options")]
	public bool randomStartDirection;
	public bool speedUpPerEveryAlienKilled;
	public float speedUpFact;
	public float borderH;
	public float borderV;

	public Transform[] targetSeekers;

	[HideInInspector]
	public bool retreat;
	[HideInInspector]
	public bool moveHorizontal;
	[HideInInspector]
	public bool thrustRight;
	[HideInInspector]
	public bool thrustLeft;
	[HideInInspector]
	public bool moveVertical;
	[HideInInspector]
	public bool thrustDown;
	[HideInInspector]
	public bool thrustUp;
	[HideInInspector]
	public bool beamShoot;
	[HideInInspector]
	public bool sapShoot;
	[HideInInspector]
	public bool turretShoot;
	[HideInInspector]
	public bool chargeShoot;
	
	private Collider2D col;
	private Rigidbody2D rig;
	private Animator anim;
	private GameObject weaponCannon;
	private float fireBeamTime;
	private float fireSapTime;
	private float fireChargeTime;
	private float fireTurretTime;
	private bool moveStart;
	private int d100;
	private Alien alien;
	private AlienMove alienMove;
	
	private void Awake() {
		col = GetComponent<Collider2D>();
		rig = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		alien = GetComponent<Alien>();
		alienMove = GetComponent<AlienMove>();
		moveHorizontal = false;
		thrustRight = false;
		thrustLeft = false;
		moveVertical = false;
		thrustDown = false;
		thrustUp = false;
		// Timers start full, so the first roll waits a whole delay. They are set here before Start
		// scales the delays for mobile, so that first wait is unscaled.
		fireBeamTime = fireBeamDelay;
		fireSapTime = fireSapDelay;
		fireChargeTime = fireChargeDelay;
		fireTurretTime = fireTurretDelay;
	}

	
	private void Start() {
		if (Application.isMobilePlatform) {
			fireBeamDelay *= 1.5f;
			fireSapDelay *= 1.5f;
			fireChargeDelay *= 1.5f;
			fireTurretDelay *= 1.5f;
		}
		if (tag == "AlienReaver") {
			// Only Reavers look up the cannon, and only Reavers call FireWeaponTurret, which
			// rotates it.
			weaponCannon = transform.Find("WeaponSystems/WeaponCannon").gameObject;
		}
		if (warp) {
			StartCoroutine(Warp("in"));
		}
	}

	
	private void Update() {
		if (!warp) {
			if (!moveStart) {
				// StartCoroutine runs the coroutine up to its first yield, so moveStart is already
				// true when this call returns and no second movement coroutine starts. Tags or
				// moveTypes that match nothing leave moveStart false, and the check repeats each
				// frame.
				if (tag == "AlienDrone" || tag == "AlienFighter" || col.tag == "AlienReaver") {
					if (moveType == "edgedown") {
						StartCoroutine(MovementTypeA(speedUpPerEveryAlienKilled));
					} else if (moveType == "edge") {
                        StartCoroutine(MovementTypeB(speedUpPerEveryAlienKilled));
                    }
				} else if (tag == "AlienBomber") {
					StartCoroutine(MovementTypeF());
				}
			}

			if (!alien.dead) {
				if (GameManager.instance.playerControlLevel == 0) {
					if (tag == "AlienDrone" || tag == "AlienFighter") {
						FireWeaponBeam();
					}
					else if (tag == "AlienReaver") {
						FireWeaponTurret();
						FireWeaponCharge();
						FireWeaponSap();
					}
					else if (tag == "AlienBomber") {
						FireWeaponCharge();
					}
				}
			}
		}
	}
	/// <summary>
	/// The collider is off for the whole warp. Warp-in starts at scale 0.1, waits warpDelay, then
	/// grows until just past baseScale.x and snaps to the exact base scale. Warp-out shrinks x
	/// until it falls below 0.1 and leaves the collider off. Example: base 1 and warpSpeed 2 give
	/// about 0.45 s of growth.
	/// </summary>
	private IEnumerator Warp(string type) {
		warp = true;
		alien.trails.SetActive(false);
		Vector3 baseScale = transform.localScale;
		col.enabled = false;
		float newScale = 0.1f;
		if (type == "in") {
			transform.localScale = new Vector3(newScale, newScale, newScale);
			yield return new WaitForSeconds(warpDelay);
			while (newScale <= baseScale.x) {
				newScale += warpSpeed * Time.deltaTime;
				transform.localScale = new Vector3(newScale, newScale, newScale);
				yield return null;
			}
			transform.localScale = baseScale;
			col.enabled = true;
		} else if (type == "out") {
			yield return new WaitForSeconds(warpDelay);
			while (newScale <= baseScale.x) {
				baseScale.x -= warpSpeed * Time.deltaTime;
				transform.localScale = new Vector3(baseScale.x, baseScale.x, baseScale.x);
				yield return null;
			}
			transform.localScale = new Vector3(newScale, newScale, newScale);
		}
		alien.trails.SetActive(true);
		warp = false;
	}
	/// <summary>
	/// Zigzags down in rows around the spawn point. Thrust continues until x passes base ± (borderH
	/// - 38), and a turn triggers past base ± (borderH - 43); with borderH 50 that is 12 and 7
	/// units. On each turn the alien drops one row if it is still above the floor at base.y -
	/// borderV.
	/// </summary>
	private IEnumerator MovementTypeA(bool speedUp) {
		moveStart = true;
		Vector2 basePosVec = transform.position;
		int dir;
		if (randomStartDirection) {
			dir = Random.Range(0, 2);
		} else {
			dir = 0;
		}
		float newPosY = transform.position.y;
		while (!alien.dead && !retreat && !GameManager.instance.levelComplete && !GameManager.instance.retreatAllEnemies) {
			if (speedUp) { 
				alienMove.maxSpeed = 1f + (GameManager.instance.enemyKilled * speedUpFact);
			}
			if (dir == 0 && transform.position.x < basePosVec.x + (borderH - 38f)) {
				moveHorizontal = true;
				thrustRight = true;
				thrustLeft = false;
				if (transform.position.x > basePosVec.x + (borderH - 43f)) {
					if (transform.position.y > basePosVec.y - borderV) {
						// Yielding the nested enumerator runs the whole descent before this loop
						// continues.
						yield return MovementTypeA1(basePosVec, newPosY);
					}
					// The row is re-read after the drop, so the next descent is measured from
					// where this one ended.
					newPosY = transform.position.y;
					dir = 1;
				}
			} else if (dir == 1 && transform.position.x > basePosVec.x - (borderH - 38f)) {
				moveHorizontal = true;
				thrustRight = false;
				thrustLeft = true;
				if (transform.position.x < basePosVec.x - (borderH - 43f)) {
					if (transform.position.y > basePosVec.y - borderV) {
						yield return MovementTypeA1(basePosVec, newPosY);
					}
					newPosY = transform.position.y;
					dir = 0;
				}
			}
			yield return null;
		}
		moveHorizontal = false;
		thrustRight = false;
		thrustLeft = false;
		thrustDown = false;
		if (!alien.dead) {
			yield return StartCoroutine (Warp("out"));
			Destroy(gameObject);
		}
	}
	/// <summary>
	/// Stops, then thrusts down until the alien is 3 units below the row start, reaches the floor,
	/// or an exit condition appears.
	/// </summary>
	private IEnumerator MovementTypeA1(Vector2 basePosVec, float newPosY) {
		rig.velocity = Vector2.zero;
		moveHorizontal = false;
		moveVertical = true;
		while (transform.position.y >= basePosVec.y - borderV && transform.position.y > newPosY - 3f) {
			thrustDown = true;
			if (alien.dead || retreat || GameManager.instance.levelComplete || GameManager.instance.retreatAllEnemies) {
				break;
			}
			yield return null;
		}
		// Velocity is zeroed only after a normal finish; on exit the alien keeps its momentum into
		// the warp-out.
		if (!alien.dead && !retreat && !GameManager.instance.levelComplete && !GameManager.instance.retreatAllEnemies) {
			rig.velocity = Vector2.zero;
		}
		moveVertical = false;
		thrustDown = false;
	}
	/// <summary>
	/// Bounces between the fixed world positions x = -borderH and x = borderH, not relative to the
	/// spawn point. It turns once past the border, but thrust is allowed to continue up to 5 units
	/// beyond it.
	/// </summary>
	private IEnumerator MovementTypeB(bool speedUp) {
		moveStart = true;
        int dir;
        if (randomStartDirection) {
            dir = Random.Range(0, 2);
        }
        else {
            dir = 0;
        }
        moveHorizontal = true;
        while (!alien.dead && !retreat && !GameManager.instance.levelComplete && !GameManager.instance.retreatAllEnemies) {
            if (speedUp) { 
                alienMove.maxSpeed = 1f + (GameManager.instance.enemyKilled * speedUpFact);
            }
            if (dir == 0 && transform.position.x < borderH + 5f) {
                thrustRight = true;
                thrustLeft = false;
                if (transform.position.x > borderH) {
                    dir = 1;
                }
            } else if (dir == 1 && transform.position.x > -borderH - 5f) {
                thrustRight = false;
                thrustLeft = true;
                if (transform.position.x < -borderH) {
                    dir = 0;
                }
            }
            yield return null;
        }
        moveHorizontal = false;
        thrustRight = false;
        thrustLeft = false;
        if (!alien.dead) {
            yield return StartCoroutine (Warp("out"));
            Destroy(gameObject);
        }
	}

	/// <summary>
	/// Bomber cycle: an idle wait of 40 to 60 s, then repeated passes. Each pass teleports to x =
	/// ±100, y = 32 and thrusts across for another 40 to 60 s. The first wait stops only on retreat
	/// or level completion, not on death or a global retreat.
	/// </summary>
	private IEnumerator MovementTypeF() {
		moveStart = true;
		int dir = 0;
		float t = Random.Range(40f, 60f);
		while (t > 0f && !retreat) { 
			if (GameManager.instance.levelComplete) {
				break;
			}
            t -= Time.deltaTime;
            yield return null;
        }
        while (!alien.dead && !retreat && !GameManager.instance.levelComplete && !GameManager.instance.retreatAllEnemies) {
            rig.velocity = Vector2.zero;
            if (fireAmmo <= 0) {
                // Ammo is refilled to at least 1 on every pass, so even a bomber that has used its
                // ammo gets one more charge shot each pass.
                fireAmmo = 1;
            }
            moveHorizontal = true;
            if (Random.Range(0, 2) == 0) {
                dir = -1;
            } else {
                dir = 1;
            }
            alien.trails.SetActive(false);
            // dir -1 spawns on the left and thrusts right with z rotation 0; dir 1 spawns on the
            // right, is turned 180 degrees and thrusts left.
            transform.position = new Vector3(100 * dir, 32, 0);
            alien.trails.SetActive(true);
            t = Random.Range(40f, 60f);
            while (t > 0f && !retreat && !GameManager.instance.levelComplete && !GameManager.instance.retreatAllEnemies) {
                if (dir == -1) {
                    transform.eulerAngles = new Vector3(transform.rotation.x, transform.rotation.y, 0);
                    thrustRight = true;
                    thrustLeft = false;
                } else if (dir == 1) {
                    transform.eulerAngles = new Vector3(transform.rotation.x, transform.rotation.y, 180);
                    thrustRight = false;
                    thrustLeft = true;
                }
                t -= Time.deltaTime;
                yield return null;
            }
            yield return null;
        }
        moveHorizontal = false;
        thrustRight = false;
        thrustLeft = false;
        if (!alien.dead) {
            yield return StartCoroutine (Warp("out"));
            Destroy(gameObject);
        }
	}

	/// <summary>
	/// Counts the timer down each call; once it expires it makes exactly one roll and resets, so at
	/// most one shot per delay. d100 runs 0 to 100. With the player below, the threshold is
	/// fireChanceTarget + kills/2, otherwise fireChance + kills/4, both using integer division.
	/// Example: fireChance 10 and 8 kills give d100 &lt; 12, so 12 of 101.
	/// </summary>
	private void FireWeaponBeam() {
		if (fireAmmo > 0) {
			if (fireBeamDelay > 0f) {
				if (fireBeamTime <= 0f) {
					bool CheckPlayer = false;
					foreach (Transform t in targetSeekers) {
						// 1 << layer turns the Player layer index into a mask; the line runs along
						// each seeker's own negative up axis, so it follows the seeker's rotation.
						CheckPlayer = CheckPlayer || Physics2D.Linecast (t.position, t.position + t.transform.up * -1000f, 1 << LayerMask.NameToLayer("Player"));
					}

					d100 = Random.Range(0, 100 + 1);
					if ((CheckPlayer && d100 < fireChanceTarget + GameManager.instance.enemyKilled / 2) || d100 < fireChance + GameManager.instance.enemyKilled / 4) { 
						if (tag == "AlienFighter") {
							anim.SetTrigger("Fire");
						}
						if (!unlimitedAmmo) {
							fireAmmo--;
						}
						beamShoot = true;
					}
					fireBeamTime = fireBeamDelay;
				} else {
					fireBeamTime -= Time.deltaTime;
				}
			}
		}
	}

	/// <summary>
	/// Untargeted, with a flat 10 in 101 chance per expired delay and no kill bonus.
	/// </summary>
	private void FireWeaponSap() {
		if (fireAmmo > 0) {
			if (fireSapDelay > 0f) {
				if (fireSapTime <= 0f) {
					d100 = Random.Range(0, 100 + 1);
					if (d100 < 10) {
						if (!unlimitedAmmo) {
							fireAmmo--;
						}
						sapShoot = true;
					}
					fireSapTime = fireSapDelay;
				} else {
					fireSapTime -= Time.deltaTime;
				}
			}
		}
	}
	
	private void FireWeaponCharge() {
		if (fireAmmo > 0) {
			if (fireChargeDelay > 0f) {
				if (fireChargeTime <= 0f) {
					bool checkPlayer = false;
					foreach (Transform t in targetSeekers) {
						// Unlike the beam, this line goes straight down in world space whatever
						// the seeker's rotation, and a shot needs the player underneath.
						checkPlayer = checkPlayer || Physics2D.Linecast (t.position, new Vector2(t.position.x, t.position.y - 1000f), 1 << LayerMask.NameToLayer("Player"));
					}
					d100 = Random.Range(0, 100 + 1);
					if (checkPlayer && d100 < fireChanceTarget) { 
						if (!unlimitedAmmo) {
							fireAmmo--;
						}
						chargeShoot = true;
					}
					fireChargeTime = fireChargeDelay;
				} else {
					fireChargeTime -= Time.deltaTime;
				}
			}
		}
	}

	private void FireWeaponTurret() {
		if (fireAmmo > 0) {
			if (fireTurretDelay > 0f) {
				if (fireTurretTime <= 0f) {
					d100 = Random.Range(0, 100 + 1);
					// The turret chance grows by one point per three kills. It aims with LookAt at
					// the player, or at a fixed 90 degrees on x when no object is tagged Player.
					if (d100 < fireChance + GameManager.instance.enemyKilled / 3) {
						if (GameObject.FindWithTag("Player") != null) {
							weaponCannon.transform.LookAt(GameObject.FindWithTag("Player").transform.position);
						} else {
							weaponCannon.transform.eulerAngles = new Vector3(90f, 0, 0);
						}
						if (!unlimitedAmmo) {
							fireAmmo--;
						}
						turretShoot = true;
					}
					fireTurretTime = fireTurretDelay;
				} else {
					fireTurretTime -= Time.deltaTime;
				}
			}
		}
	}
}
