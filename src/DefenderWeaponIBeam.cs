/*
 * Fires a charged beam. Pressing shoot starts a charge of fireDelay seconds with a looping sound
 * and a glow effect, and fireAway keeps the charge going even if shoot is released. When the
 * charge finishes, it plays the release clip, spawns one round and uses one ammo. At zero ammo,
 * holding shoot switches back to the Ham once the last sound has finished.
 */
using UnityEngine;

public class DefenderWeaponIBeam : MonoBehaviour {
	
	public Rigidbody2D roundPrefab;
	public GameObject roundNumber;

	public int roundAmmo = 2;
	public float fireDelay = 2f;

	public AudioClip[] shootClips;

	[HideInInspector] public int currentAmmo;
	[HideInInspector] public bool fireAway;

	private AudioSource sfx;
	private float fireTime;
	private GameTools gameTools;
	private Defender defender;
	private DefenderControls defenderControls;

	void Awake()
	{
		sfx = GetComponent<AudioSource>();
		gameTools = transform.root.GetComponent<GameTools>();
		defender = GetComponentInParent<Defender>();
		defenderControls = GetComponentInParent<DefenderControls>();
		currentAmmo = roundAmmo;
	}

	void Update () 
	{
		if (defenderControls.shoot && defender.weaponSafetyOff)
		{
			if (currentAmmo > 0)
			{
				// fireAway latches the charge, so the glow and the sound loop start only once per
				// shot.
				if (!fireAway)
				{
					gameTools.ChargeHue(this.roundNumber.transform.position, 10f, 10f, new Color32(100, 200, 255, 255), 0f, fireDelay, true);
					if (!sfx.isPlaying)
					{
						sfx.loop = true;
						sfx.clip = shootClips[0];
						sfx.Play();
					}
					fireAway = true;
				}
			}
			else
			{
				if (!sfx.isPlaying) 
				{
					transform.root.gameObject.GetComponent<Defender>().ActivateWeaponHam();
					gameObject.SetActive(false);
				}
			}
		}
		if (fireAway)
		{
			if (fireTime >= fireDelay)
			{
				sfx.Stop();
				if (!sfx.isPlaying)
				{
					sfx.loop = false;
					sfx.clip = shootClips[1];
					sfx.Play();
				}
				Instantiate(roundPrefab, roundNumber.transform.position, roundNumber.transform.rotation);
				fireTime = 0f;
				currentAmmo --;
				fireAway = false;
			}
			else
			{
				fireTime += Time.deltaTime;
				// Pick stays off for the whole charge.
				defenderControls.pick = false;
			}
		}
	}
}
