/*
 * Coordinates a three-part ship made of a hull and two side segments, each with its own hitPoints
 * and dead flag. Update reacts to each side's death once: if the hull still lives, its hitPoints
 * drop to two thirds, never below 1, and a rear trail turns on. FixedUpdate handles hull death
 * once. It counts a large kill, disables every child collider, zeroes both sides, and lets the
 * wreck sink slowly while spinning until it is destroyed after 20 s.
 */
using UnityEngine;

public class AlienDestroyer : MonoBehaviour {
	
	private Rigidbody2D rig;
	[HideInInspector]
	public bool terminated;
	
	private Collider2D[] cols;
	private AlienDestroyerSegment hull;
	private AlienDestroyerSegment sideRight;
	private AlienDestroyerSegment sideLeft;
	private bool terminatedSideRight;
	private bool terminatedSideLeft;
	
	private void Awake() {
		cols = GetComponentsInChildren<Collider2D>();
		rig = GetComponent<Rigidbody2D>();
		hull = transform.Find("Hull").GetComponent<AlienDestroyerSegment>();
		sideRight = transform.Find("SideRight").GetComponent<AlienDestroyerSegment>();
		sideLeft = transform.Find("SideLeft").GetComponent<AlienDestroyerSegment>();
	}
	
	private void Update() {
		if (sideRight.dead && !terminatedSideRight) {
			if (!hull.dead) {
				// Integer math: a hull of 90 becomes 60, then 40 after the second side. A hull of
				// 1 would give 0, so it is held at 1 to keep the hull alive.
				int newHitPoints = (hull.hitPoints * 2) / 3;
				if (newHitPoints > 0) {
					hull.hitPoints = newHitPoints;
				} else {
					hull.hitPoints = 1;
				}
				hull.transform.Find("Trails/Back").gameObject.SetActive(true);
			}
			terminatedSideRight = true;
		}
		if (sideLeft.dead && !terminatedSideLeft) {
			if (!hull.dead) {
				int newHitPoints = (hull.hitPoints * 2) / 3;
				if (newHitPoints > 0) {
					hull.hitPoints = newHitPoints;
				} else {
					hull.hitPoints = 1;
				}
				hull.transform.Find("Trails/Back").gameObject.SetActive(true);
			}
            terminatedSideLeft = true;
		}
	}
	
	private void FixedUpdate() {
		if (hull.dead && !terminated) {
			GameManager.instance.playerLargeKillCount++;
			foreach (Collider2D c in cols) {
				c.enabled = false;
			}
			rig.velocity = Vector2.zero;
			// Zeroing the sides lets their own segment logic treat them as destroyed along with
			// the hull.
			if (sideRight.hitPoints > 0) {
				sideRight.hitPoints = 0;
			}
			if (sideLeft.hitPoints > 0) {
				sideLeft.hitPoints = 0;
			}
			rig.gravityScale = 0.1f;
			float angularVelocity = 0f;
			if (Random.Range(0, 2) == 0) {
				angularVelocity = -5f;
			} else {
				angularVelocity = 5f;
			}
			rig.angularVelocity = angularVelocity;
			Destroy(gameObject, 20f);
			terminated = true;
		}	
	}
}
