/*
 * Fires a round whose strength depends on charge. Holding shoot builds fireChargeTime up to about
 * maxFireChargeTime. Releasing after at least 0.25 s fires with an impulse proportional to the
 * charge; an earlier release cancels. It runs in FixedUpdate, so the charge grows by the physics
 * step. At zero ammo, pressing shoot switches back to the Ham.
 */
using UnityEngine;

public class DefenderWeaponPF : MonoBehaviour {
	
	public Rigidbody2D roundPrefab;
	public GameObject roundNumber;

	public float roundMaxForce = 36f;
	public int roundAmmo = 3;

	public AudioClip[] shootClips;

	[HideInInspector] public int currentAmmo;
	[HideInInspector] public float maxFireChargeTime;
	[HideInInspector] public float fireChargeTime;
	[HideInInspector] public bool fireAway;

	private AudioSource sfx;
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
		maxFireChargeTime = 1f;
		fireChargeTime = 0f;
	}

	void FixedUpdate () 
	{
		if (currentAmmo > 0)
		{
			if (defenderControls.shoot && defender.weaponSafetyOff)
			{
				fireAway = false;
				gameTools.ChargeHue(this.roundNumber.transform.position, 1f, 10f, new Color32(100, 200, 255, 255), 0f, maxFireChargeTime, false);
				// The check runs before the add, so the charge can exceed maxFireChargeTime by one
				// step.
				if (fireChargeTime <= maxFireChargeTime)
				{
					fireChargeTime += Time.deltaTime;
				}
			}
			else if (fireChargeTime >= 0.25f)
			{
				fireAway = true;
			}
			else
			{
				gameTools.ChargeHueDestroy();
				fireChargeTime = 0f;
			}

			if (fireAway)
			{
				fireAway = false;
				gameTools.ChargeHueDestroy();
				sfx.Stop();
				if (!sfx.isPlaying)
				{
					sfx.loop = false;
					sfx.clip = shootClips[0];
					sfx.Play();
				}
				Rigidbody2D newRound = Instantiate(roundPrefab, roundNumber.transform.position, 
				                                   roundNumber.transform.rotation);
				// The impulse is roundMaxForce times the charge in seconds: 0.5 s gives 18, and a
				// full second gives 36.
				newRound.AddForce(transform.up * roundMaxForce * fireChargeTime, ForceMode2D.Impulse);
				fireChargeTime = 0f;
				currentAmmo --;
			}
		}
		else
		{
			if (defenderControls.shoot == true)
			{
				transform.root.gameObject.GetComponent<Defender>().ActivateWeaponHam();
				gameObject.SetActive(false);
			}
		}
	}
}
