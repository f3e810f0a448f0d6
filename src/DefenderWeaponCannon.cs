/*
 * While shoot is held, fires a volley from every muzzle in roundNumbers each time fireRate seconds
 * build up, using one ammo per volley. At zero ammo it switches back to the Ham through Defender
 * and disables itself. Releasing shoot stops the sound.
 */
using UnityEngine;

public class DefenderWeaponCannon : MonoBehaviour {
	
	public Rigidbody2D roundPrefab;
	public GameObject[] roundNumbers;

	public float roundSpeed = 100f;
	public int roundAmmo = 50;
	public float fireRate = 0.08f;

	public AudioClip[] shootClips;

	[HideInInspector] public int currentAmmo;
	[HideInInspector] public bool fireAway;

	private AudioSource sfx;
	private GameTools gameTools;
	private Defender defender;
	private DefenderControls defenderControls;

	private float fireTime;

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
				// fireTime grows only while shoot is held and no volley fires, and it is kept on
				// release; with fireRate 0.08, a volley follows roughly every 0.08 s of holding.
				if (fireTime >= fireRate)
				{
					fireAway = true;
					if (!sfx.isPlaying)
					{
						sfx.PlayOneShot(shootClips[0]);
					}
					foreach (GameObject g in roundNumbers)
					{
						gameTools.MuzzleFlash(g, fireRate, new Color32(255, 255, 255, 255), 20);
						Rigidbody2D newRound = Instantiate(roundPrefab, g.transform.position, g.transform.rotation);
						newRound.velocity = transform.up * roundSpeed;
					}
					// A volley uses one ammo however many muzzles fire.
					currentAmmo --;
					fireTime = 0f;
				}
				else
				{
					fireAway = false;
					fireTime += Time.deltaTime;
				}
			}
			else
			{
				fireAway = false;
				transform.root.gameObject.GetComponent<Defender>().ActivateWeaponHam();
				gameObject.SetActive(false);
			}
		}
		else
		{
			fireAway = false;
			sfx.Stop();
		}
	}

	void FixedUpdate()
	{

	}
}
