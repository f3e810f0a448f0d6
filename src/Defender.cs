/*
 * Runs the player ship's state: ground detection, shield display, death checks, hitbox and light
 * layout per animation state, weapon switching and a slowing status effect. Awake finds the
 * weapons and lights by child path, so those paths must exist. Update sets grounded, which
 * DefenderControls reads for jumping. Weapon scripts fire only while weaponSafetyOff is true, and
 * it is false while a newly picked weapon slides in. Other scripts lower hitPoints, and Update
 * calls Terminated once they reach zero.
 */
using UnityEngine;
using System.Collections;

public class Defender : MonoBehaviour {

	public int hitPoints = 2;

	public SpriteRenderer[] mainSpriteRenderers;
	public GameObject weaponSystems;
	public GameObject trails;
	public GameObject lights;

	public AudioClip pickupClip;
	public AudioClip[] hitClips;

	public Transform[] groundChecks;
	/// <summary>
	/// These are the brake lights; they are public so DefenderControls can switch them on and off.
	/// </summary>
	[HideInInspector] public GameObject blr;
	[HideInInspector] public GameObject bll;

	[HideInInspector] public bool grounded = false;
	[HideInInspector] public bool weaponSafetyOff = false;
	[HideInInspector] public bool dead = false;

	private BoxCollider2D hitbox;
	private float hitboxSizeX, hitboxSizeY;
	private Rigidbody2D rig;
	private Animator anim;
	private AudioSource sfx;

	private GameObject weaponHam, weaponCannon, weaponPF, weaponIbeam;
	private GameObject lr, ll;
	private GameTools gameTools;
	private DefenderControls defenderControls;

	/// <summary>
	/// This records that the shield colouring was already cleared, so the reset to white runs once
	/// each time hit points drop below 3.
	/// </summary>
	private bool shieldDown;
	private bool underStatusEffectNova = false;
	/// <summary>
	/// Counts weapon slide-ins; an older MoveOutWeapon coroutine stops as soon as this changes.
	/// </summary>
	private int weaponMoves;
	private GameObject weaponMoving;
	private Vector3 weaponMovingBasePos;

	void Awake()
	{
		hitbox = GetComponent<BoxCollider2D>();
		hitboxSizeX = hitbox.size.x;
		hitboxSizeY = hitbox.size.y;
		rig = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		anim.SetInteger("DeadDir", 0);
		anim.SetBool("Dead", dead);
		sfx = GetComponent<AudioSource>();
		gameTools = GetComponent<GameTools>();
		weaponHam = transform.Find("WeaponSystems/WeaponHam").gameObject;
		weaponCannon = transform.Find("WeaponSystems/WeaponCannon").gameObject;
		weaponPF = transform.Find("WeaponSystems/WeaponPF").gameObject;
		weaponIbeam = transform.Find("WeaponSystems/WeaponIBeam").gameObject;
		lr = lights.transform.Find("LR").gameObject;
		ll = lights.transform.Find("LL").gameObject;
		blr = lights.transform.Find("BLR").gameObject;
		bll = lights.transform.Find("BLL").gameObject;
		defenderControls = GetComponent<DefenderControls>();
	}	

	void Start () 
	{
		weaponSafetyOff = true;
	}
	
	void Update ()
	{
		//***Ground Check***
		grounded = false;
		foreach (Transform t in groundChecks)
		{
			// grounded becomes true if a line from the ship's centre to any ground-check point
			// crosses the Ground layer.
			grounded |= Physics2D.Linecast(transform.position, t.position, 1 << LayerMask.NameToLayer("Ground"));
		}
		anim.SetBool("Grounded", grounded);
		//--------------
		if (!dead)
		{
			//***Gravity Check***
			if (Mathf.Abs(Physics2D.gravity.y) <= 9.81f)
			{
				rig.gravityScale = 9.81f / Mathf.Abs(Physics2D.gravity.y);
			}
			//-------------------
			//***Main Hit Points Check***
			if (hitPoints >= 3)
			{
				foreach (SpriteRenderer s in mainSpriteRenderers)
				{
					gameTools.SpriteBlink(s, new Color32(100, 200, 255, 255), 1f, 0.5f);
				}
				if (shieldDown) shieldDown = false;
			}
			else if (hitPoints < 3 && shieldDown == false)
			{
				foreach (SpriteRenderer s in mainSpriteRenderers)
				{
					s.color = Color.white;
				}
				shieldDown = true;
			}

			if (!grounded)
			{
				if (trails.activeSelf == false) trails.gameObject.SetActive(true);
			}
			else
			{
				if (trails.activeSelf) trails.gameObject.SetActive(false);
			}
			
			// A tilt between 88 and 272 degrees, roughly on its back, or falling below y = -100
			// kills the ship outright.
			if ((Mathf.Abs(transform.rotation.eulerAngles.z) > 88f && 
			    Mathf.Abs(transform.rotation.eulerAngles.z) < 272f) ||
			    transform.position.y < -100f) 
			{
				hitPoints = 0;
			}
			// Terminated sets dead, so this call runs only once.
			if (hitPoints <= 0) Terminated();
		}
	}

	void FixedUpdate()
	{
		//***Animations***
		anim.SetFloat("Speed", rig.velocity.x);
		//---------------
		//***Hitbox and Lights***
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("DefenderIdle") || 
			anim.GetCurrentAnimatorStateInfo(0).IsName("DefenderLandIdle") ||
		    anim.GetCurrentAnimatorStateInfo(0).IsName("DefenderJumpIdle") ||
		    anim.GetCurrentAnimatorStateInfo(0).IsName("DefenderHitIdle"))
		{
			lr.SetActive(true);
			ll.SetActive(true);
			lr.transform.localPosition = new Vector3(0.232f, 0.1f, 0f);
			ll.transform.localPosition = new Vector3(-0.232f, 0.1f, 0f);
			blr.transform.localPosition = new Vector3(0.232f, 0.1f, 0f);
			bll.transform.localPosition = new Vector3(-0.232f, 0.1f, 0f);
			hitbox.size = new Vector2(hitboxSizeX * 0.45f, hitboxSizeY);
		}
		else if (anim.GetCurrentAnimatorStateInfo(0).IsName("DefenderTransitionRight"))
		{
			lr.SetActive(true);
			ll.SetActive(true);
			lr.transform.localPosition = new Vector3(0.7f, 0.1f, 0f);
			ll.transform.localPosition = new Vector3(0.3f, 0.1f, 0f);
			blr.transform.localPosition = new Vector3(0.7f, 0.1f, 0f);
			bll.transform.localPosition = new Vector3(0.3f, 0.1f, 0f);
			hitbox.size = new Vector2(hitboxSizeX * 0.6f, hitboxSizeY);
		}
		else if (anim.GetCurrentAnimatorStateInfo(0).IsName("DefenderTransitionLeft"))
		{
			lr.SetActive(true);
			ll.SetActive(true);
			lr.transform.localPosition = new Vector3(-0.3f, 0.1f, 0f);
			ll.transform.localPosition = new Vector3(-0.7f, 0.1f, 0f);
			blr.transform.localPosition = new Vector3(-0.3f, 0.1f, 0f);
			bll.transform.localPosition = new Vector3(-0.7f, 0.1f, 0f);
			hitbox.size = new Vector2(hitboxSizeX * 0.6f, hitboxSizeY);
		}
		else if (anim.GetCurrentAnimatorStateInfo(0).IsName("DefenderMoveRight"))
		{
			lr.SetActive(false);
			ll.SetActive(false);
			blr.transform.localPosition = new Vector3(-0.9f, 0.1f, 0f);
			bll.transform.localPosition = new Vector3(-0.9f, 0.1f, 0f);
			hitbox.size = new Vector2(hitboxSizeX, hitboxSizeY);
		}
		else if (anim.GetCurrentAnimatorStateInfo(0).IsName("DefenderMoveLeft"))
		{
			lr.SetActive(false);
			ll.SetActive(false);
			blr.transform.localPosition = new Vector3(0.9f, 0.1f, 0f);
			bll.transform.localPosition = new Vector3(0.9f, 0.1f, 0f);
			hitbox.size = new Vector2(hitboxSizeX, hitboxSizeY);
		}
		else
		{
			// Any other state restores full width and leaves the lights where they were.
			hitbox.size = new Vector2(hitboxSizeX, hitboxSizeY);
		}
		//------------------------
	}

	void OnCollisionEnter2D (Collision2D col)
	{
		// Ramming an alien sets its hit points to -10 instead of subtracting, so it dies whatever
		// its health.
		if (col.gameObject.tag == "AlienDrone" || 
		    col.gameObject.tag == "AlienFighter" ||
		    col.gameObject.tag == "AlienReaver" ||
		    col.gameObject.tag == "AlienBomber" ||
		    col.gameObject.tag == "AlienDestroyer")
		{
			gameTools.Sparks(this.gameObject, "SparksFire", 0f, 0f, 1f);
			col.gameObject.GetComponent<Alien>().hitPoints = -10;
		}
		if (col.gameObject.tag == "ForceShield")
		{
			gameTools.Sparks(this.gameObject, "SparksForce", 0f, 0f, 1f);
			col.gameObject.GetComponent<ForceShield>().Hit();
		}
	}

	/// <summary>
	/// Each Activate method enables one weapon, disables the other three and starts its slide-in.
	/// All except the Ham first refill the chosen weapon's ammo to roundAmmo.
	/// </summary>
	public void ActivateWeaponHam()
	{
		if (!sfx.isPlaying)
		{
			sfx.PlayOneShot(pickupClip, 0.2f);
		}
		weaponHam.SetActive(true);
		weaponCannon.SetActive(false);
		weaponPF.SetActive(false);
		weaponIbeam.SetActive(false);
		StartCoroutine(MoveOutWeapon(weaponHam));
	}
	public void ActivateWeaponCannon()
	{
		if (!sfx.isPlaying)
		{
			sfx.PlayOneShot(pickupClip, 0.2f);
		}
		weaponCannon.GetComponent<DefenderWeaponCannon>().currentAmmo = 
			weaponCannon.GetComponent<DefenderWeaponCannon>().roundAmmo;
		weaponHam.SetActive(false);
		weaponCannon.SetActive(true);
		weaponPF.SetActive(false);
		weaponIbeam.SetActive(false);
		StartCoroutine(MoveOutWeapon(weaponCannon));
	}
	public void ActivateWeaponPF()
	{
		if (!sfx.isPlaying)
		{
			sfx.PlayOneShot(pickupClip, 0.2f);
		}
		weaponPF.GetComponent<DefenderWeaponPF>().currentAmmo = 
			weaponPF.GetComponent<DefenderWeaponPF>().roundAmmo;
		weaponHam.SetActive(false);
		weaponCannon.SetActive(false);
		weaponPF.SetActive(true);
		weaponIbeam.SetActive(false);
		StartCoroutine(MoveOutWeapon(weaponPF));
	}
	public void ActivateWeaponIBeam()
	{
		if (!sfx.isPlaying)
		{
			sfx.PlayOneShot(pickupClip, 0.2f);
		}
		weaponIbeam.GetComponent<DefenderWeaponIBeam>().currentAmmo = 
			weaponIbeam.GetComponent<DefenderWeaponIBeam>().roundAmmo;
		weaponHam.SetActive(false);
		weaponCannon.SetActive(false);
		weaponPF.SetActive(false);
		weaponIbeam.SetActive(true);
		StartCoroutine(MoveOutWeapon(weaponIbeam));
	}
	/// <summary>
	/// Slides the weapon up from 2.5% of its resting height to the resting height at 0.6 units per
	/// second, with firing blocked until it arrives. It ends by snapping to the exact base position
	/// to remove the overshoot from the last step. A new slide-in puts the weapon of one still
	/// running back at rest and takes over from it.
	/// </summary>
	IEnumerator MoveOutWeapon(GameObject weapon)
	{
		weaponSafetyOff = false;
		if (weaponMoving != null)
		{
			weaponMoving.transform.localPosition = weaponMovingBasePos;
		}
		// Takes a new slide-in number; a later call changes weaponMoves, and this coroutine then
		// exits without setting weaponSafetyOff, leaving that to the newer coroutine.
		int move = ++weaponMoves;
		weaponMoving = weapon;
		Vector3 basePos = weapon.transform.localPosition;
		weaponMovingBasePos = basePos;
		// With a resting y of 0.4, the weapon starts at 0.01 and takes about 0.65 s to rise back.
		float newPosY = basePos.y * 0.025f;
		float moveSpeed = 0.6f;
		weapon.transform.localPosition = new Vector3(basePos.x, newPosY, basePos.z);
		while (newPosY <= basePos.y)
		{
			newPosY += moveSpeed * Time.deltaTime;
			weapon.transform.localPosition = new Vector3(basePos.x, newPosY, basePos.z);
			yield return null;
			if (move != weaponMoves)
			{
				yield break;
			}
		}
		weapon.transform.localPosition = basePos;
		weaponSafetyOff = true;
		yield return null;
	}

	/// <summary>
	/// A call made while the effect is running is ignored and does not extend it.
	/// </summary>
	public void StatusEffectNova(float duration)
	{
		if (!underStatusEffectNova)
		{
			StartCoroutine(StatusEffectNovaCoroutine(duration));
		}
	}
	IEnumerator StatusEffectNovaCoroutine(float dur)
	{
		underStatusEffectNova = true;
		//slow defender
        float baseMaxSpeed = defenderControls.maxSpeed;
        float t = dur;
		defenderControls.maxSpeed = baseMaxSpeed * 0.1f;
        while (t > 0)
        {
        	foreach (SpriteRenderer s in mainSpriteRenderers)
			{
				gameTools.SpriteBlink(s, new Color32(0, 255, 185, 255), 2f, 1f);
			}
            t -= Time.deltaTime;
            yield return null;
        }
        defenderControls.maxSpeed = baseMaxSpeed;
		foreach (SpriteRenderer s in mainSpriteRenderers)
		{
			s.color = Color.white;
		}
		underStatusEffectNova = false;
	}

	void Terminated()
	{
		this.gameObject.layer = 12;
		// Clearing the tag means tag checks, such as BeamGreen's Player branch, no longer match
		// the wreck.
		this.gameObject.tag = "Untagged";
		this.gameObject.transform.Find("Hull").GetComponent<SpriteRenderer>().sortingOrder = 8;
		foreach (SpriteRenderer s in mainSpriteRenderers)
		{
			s.color = Color.white;
		}
		Destroy(trails);
		weaponSystems.SetActive(false);
		lights.SetActive(false);
		gameTools.OnExplode(this.gameObject, "Defender", 0f, 0f, 1f);
		gameTools.OnFire(this.gameObject, "FireFlame", 0f, -0.5f, 1f, 0, true);
		// A forward speed above 0.1 selects death direction 0; standing still or moving left
		// selects 1.
		if (anim.GetFloat("Speed") > 0.1f)
		{
			anim.SetInteger("DeadDir", 0);
		}
		else if (anim.GetFloat("Speed") <= 0.1f)
		{
			anim.SetInteger("DeadDir", 1);
		}
		dead = true;
		anim.SetBool("Dead", dead);
	}
}
