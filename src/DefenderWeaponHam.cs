/*
 * While shoot is held, fires rockets without limit, one every fireDelay seconds, alternating the
 * spawn point to the right and left of roundNumber by firePosOffset. fireTime starts at 1, so the
 * first rocket comes about a second after the script starts updating.
 */
using UnityEngine;

public class DefenderWeaponHam : MonoBehaviour {
	
	public Rigidbody2D roundPrefab;
	public GameObject roundNumber;

	public float fireDelay = 2f;
	public float roundSpeed = 70f;
	public float firePosOffset;

	[HideInInspector] public bool fireAway;

	private AudioSource sfxRocketLaunch;
	private float shootPositionX;
	private float fireTime = 1f;
	private bool switchShootPosition;

	private Defender defender;
	private DefenderControls defenderControls;

	void Awake()
	{
		sfxRocketLaunch = GetComponent<AudioSource>();
		defender = GetComponentInParent<Defender>();
		defenderControls = GetComponentInParent<DefenderControls>();
	}

	void Update () 
	{
		if (defenderControls.shoot && defender.weaponSafetyOff && fireTime <= 0)
		{
			fireAway = true;
			if (!sfxRocketLaunch.isPlaying) 
			{
				sfxRocketLaunch.Play();
			}
			// This toggle alternates sides on each shot: first the right offset, then the left.
			if (!switchShootPosition)
			{
				shootPositionX = roundNumber.transform.position.x + firePosOffset;
				switchShootPosition = true;
			}
			else
			{
				shootPositionX = roundNumber.transform.position.x - firePosOffset;
				switchShootPosition = false;
			}

			Rigidbody2D newRound = Instantiate(roundPrefab, new Vector2(shootPositionX, roundNumber.transform.position.y), 
			                                   roundNumber.transform.rotation);
			newRound.velocity = transform.up * roundSpeed;
			fireTime = fireDelay;
		}
		else
		{
			fireAway = false;
			// The countdown stops just below zero, which is enough to pass the ready check.
			if (fireTime >= 0) fireTime -= Time.deltaTime;
		}
	}
}
