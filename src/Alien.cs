/*
 * Tracks one enemy's health and runs its death sequence. Awake caches components and copies the
 * starting hitPoints into HP, so HP keeps the original maximum while the public hitPoints is read
 * as current health. Update blinks the main sprite red at low health and calls Terminated once,
 * when health reaches zero or the game manager orders every enemy killed. Terminated pays out
 * points and kill counts, may spawn a core, and disables colliders. It then throws the body upward
 * with spin and destroys it five seconds later. Throughout, an HP below 50 marks a small enemy and
 * 50 or more marks a large one.
 */
using System.Collections;
using UnityEngine;

public class Alien : MonoBehaviour {

	public int hitPoints;
	public SpriteRenderer mainSpriteRenderer;
	public GameObject weaponSystems;
	public GameObject trails;
	public GameObject core;
	public bool dropCore;
	public float deathSpinMin;
	public float deathSpinMax;
	public int points;
	
	[HideInInspector]
	public bool dead;
        
	private SpriteRenderer[] otherRenderers;
	private Collider2D[] cols;
	private Rigidbody2D rig;
	private Animator anim;
	/// <summary>
	/// Starting health, fixed after Awake; used as the maximum for the 40% blink threshold and to
	/// pick the small or large death path.
	/// </summary>
	private int HP;
	private bool shake;
	private GameTools gameTools;
	
	
	
	private void Awake() {
		otherRenderers = GetComponentsInChildren<SpriteRenderer>();
		cols = GetComponents<Collider2D>();
		rig = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		gameTools = GetComponent<GameTools>();
		// On mobile the body starts kinematic; Terminated switches it back to Dynamic, because
		// forces and torque do not move a kinematic body.
		if (Application.isMobilePlatform) {
			rig.bodyType = RigidbodyType2D.Kinematic;
		}
		anim.SetBool("Dead", dead);
		HP = hitPoints;
	}

	
	private void Update() {
		// Example: with HP 100 the sprite blinks while hitPoints is 1 to 40.
		if (hitPoints > 0 && hitPoints <= (HP * 0.4f)) {
			gameTools.SpriteBlink(mainSpriteRenderer, new Color32(255, 0, 0, 255), 4, 2);
		}
		if (hitPoints <= 0 || GameManager.instance.killAllEnemies) {
			// The dead flag stops Terminated from running again on every later frame.
			if (!dead) {
				Terminated();
			}
		}
	}

	
	private void FixedUpdate() {
		anim.SetFloat("Speed", Mathf.Abs(rig.velocity.x));
	}

	
	private void Terminated() {
		if (rig.bodyType == RigidbodyType2D.Kinematic) { 
			rig.bodyType = RigidbodyType2D.Dynamic;
		}
        
		bool CoreDropGame = false;
		// Cores can drop only once the tactical high score has reached 21000.
		if (GameManager.instance.tacticalPointsHiScoreGame >= 21000) {
			CoreDropGame = true;
		}
		if (dropCore & CoreDropGame) {
			// The int overload excludes its upper bound, so d100 is 0 to 100, which is 101 values.
			// HP under 10 then gives a 1 in 101 chance, and HP of 50 or more gives 33 in 101.
			int d100 = Random.Range(0, 100 + 1);
			if ((HP < 10 && d100 < 1) || (HP >= 10 && HP < 20 && d100 < 2) || (HP >= 20 && HP < 50 && d100 < 3) || (HP >= 50 && d100 < 33)) {
				GameObject c = Instantiate(core, transform.position, Quaternion.identity);
				c.GetComponent<Rigidbody2D>().AddForce(Vector2.down * 20f, ForceMode2D.Impulse);
			}
		}
		
		GameManager.instance.newPoints += points;
		if (HP < 50) {
			GameManager.instance.playerSmallKillCount++;
			GameManager.instance.enemyKilled++;
		}
		else {
			GameManager.instance.playerLargeKillCount++;
		}
		
		foreach (SpriteRenderer w in otherRenderers) {
			w.color = Color.white;
		}
		foreach (Collider2D c in cols) {
			c.enabled = false;
		}

		if (HP < 50) {
			if (!GameManager.instance.killAllEnemies) {
				gameTools.OnExplode(gameObject, "Medium", 0f, 0f, 1f, false);
			}
			// An overkill below -10 hides the sprites outright; a smaller overkill flings the
			// wreck upward with random spin.
			if (hitPoints >= -10) {
				if (Random.Range(0, 2) == 1) {
					gameTools.OnFire(gameObject, "FireTrail", 0f, 0f, 1f, 0, true);
				}
				rig.AddForce(Vector2.up * rig.mass * Random.Range(5f, 10f), ForceMode2D.Impulse);
				rig.AddTorque(Random.Range(deathSpinMin, deathSpinMax));
			}
			else {
				foreach (SpriteRenderer w in otherRenderers) {
					w.enabled = false;
				}
			}
		}
		else {
			if (!GameManager.instance.killAllEnemies) {
				StartCoroutine(ExplosionArray());
			}
			gameTools.OnFire(gameObject, "FireTrail", 0f, 0f, 2.5f, 0, true);
			// No force mode is given, so this is a continuous force for one step, not an impulse,
			// which is why the numbers are far larger than in the small-enemy branch.
			rig.AddForce(Vector2.up * rig.mass * Random.Range(400f, 550f));
			rig.AddTorque(Random.Range(deathSpinMin, deathSpinMax));
		}
		rig.gravityScale = 1f;
		
		Destroy(weaponSystems);
		Destroy(trails);
		dead = true;
		anim.SetBool("Dead", dead);
		// The wreck is kept for five seconds so the fall, fire and explosions can play before
		// removal.
		Destroy(gameObject, 5f);
	}
	
	
	/// <summary>
	/// The shake flag keeps a second call from stacking another scale oscillation on top of a
	/// running one.
	/// </summary>
	public void Shake() {
		if (!shake) {
			StartCoroutine(ShakeCoroutine());
		}
	}
	
	
	/// <summary>
	/// Alternates scale between baseScale*fact and baseScale/fact every 0.05 s. t drops by one
	/// frame's deltaTime per toggle rather than by the wait, so at about 60 fps the loop runs
	/// roughly seven times.
	/// </summary>
	private IEnumerator ShakeCoroutine() {
		shake = true;
		float t = 0.1f;
		int dir = -1;
        float fact = 0.97f;
        if (HP < 50) {
            fact = 0.97f;
        }
        else {
            fact = 0.99f;
        }
		Vector3 baseScale = transform.localScale;
        while (t >= 0) {
			if (dir == 1) {
				transform.localScale = baseScale * fact;
				dir = -1;
			}
			else {
				transform.localScale = baseScale * 1 / fact;
				dir = 1;
			}
			t -= Time.deltaTime;
			yield return new WaitForSeconds(0.05f);
		}
		transform.localScale = baseScale;
		shake = false;
	}
	
	
	/// <summary>
	/// Staggers six or seven explosions at random offsets around the body over 1.75 s, or 2 s when
	/// the optional centre blast is rolled.
	/// </summary>
	private IEnumerator ExplosionArray() {
		gameTools.OnExplode(gameObject, "Medium", Random.Range(-3f, -1f), Random.Range(-2f, -1f), 1f, false);
		gameTools.OnExplode(gameObject, "Medium", Random.Range(0f, 3f), Random.Range(0f, 2f), 1f, false);
		yield return new WaitForSeconds(0.5f);
		gameTools.OnExplode(gameObject, "Medium", Random.Range(-4f, 4f), Random.Range(-2f, 2f), 1f, false);
		yield return new WaitForSeconds(0.25f);
		gameTools.OnExplode(gameObject, "Medium", Random.Range(-4f, 4f), Random.Range(-2f, 2f), 1f, false);
		if (Random.Range(0, 2) == 1) { 
			yield return new WaitForSeconds(0.25f);
			gameTools.OnExplode(gameObject, "Medium", 0f, 0f, 1f, false);
		}
		yield return new WaitForSeconds(1f);
		gameTools.OnExplode(gameObject, "Medium", Random.Range(-4f, 4f), Random.Range(-2f, 2f), 1f, false);
	}
}
