/*
 * Runs a hostile beam that damages or triggers the first tagged object it touches, then shrinks
 * away and destroys itself. Start schedules removal after beamRemoveTime in case nothing is hit.
 * The beamHit flag links the trigger handler to the shrink in Update.
 */
using UnityEngine;

public class BeamGreen : MonoBehaviour {

	public AudioClip[] hitClips;

	public int damage = 1;
	public float beamRemoveTime = 5f;

	private bool beamHit = false;
	private float scaleY;
	private GameTools gameTools;

	void Awake()
	{
		gameTools = GetComponent<GameTools>();
		// This is the starting Y scale; the shrink ends once the beam is at or below 10% of it.
		scaleY = transform.localScale.y;
	}

	void Start()
	{
		Destroy(this.gameObject, beamRemoveTime);
	}

	void Update()
	{
		if (beamHit)
		{
			// Y scale falls by 10 units per second, so a scale of 2 reaches 0.2 and is destroyed
			// after about 0.18 s.
			if (transform.localScale.y > scaleY * 0.1f)
			{
				transform.localScale = new Vector3(transform.localScale.x, 
				                                   transform.localScale.y - 10f * Time.deltaTime, 
				                                   transform.localScale.z);
			}
			else
			{
				Destroy(this.gameObject);
			}
		}

		// Finishing the level makes every beam start shrinking without dealing damage.
		if (GameManager.instance.levelComplete == true)
		{
			beamHit = true;
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// The beam hits only once; beamHit is set after any trigger contact, whether or not the
		// collider is tagged.
		if (!beamHit)
		{
			if (col.tag == "Player") 
			{
				col.GetComponent<Animator>().SetTrigger("Hit");
				if (!col.gameObject.GetComponent<AudioSource>().isPlaying)
				{
					col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.5f);
				}
				// At 3 or more hit points the player loses exactly 1, whatever the damage, so 3
				// becomes 2. Below 3 the full damage applies, so 2 with damage 1 leaves 1.
				if (col.gameObject.GetComponent<Defender>().hitPoints >= 3)
				{
					col.gameObject.GetComponent<Defender>().hitPoints --;
					gameTools.Sparks(this.gameObject, "SparksForce", 0f, 0f, 1f);
				}
				else
				{
					col.gameObject.GetComponent<Defender>().hitPoints -= damage;
					gameTools.Sparks(this.gameObject, "SparksFire", 0f, 0f, 1f);
				}
				Camera.main.GetComponent<CameraTools>().shake = true;
			}
			if (col.tag == "WeaponBox")
			{
				if (!col.gameObject.GetComponent<AudioSource>().isPlaying)
				{
					col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.4f);		
				}
				col.gameObject.GetComponent<WeaponBox>().hitPoints -= damage;
				gameTools.Sparks(this.gameObject, "SparksFire", 0f, 0f, 1f);
			}
			if (col.tag == "AlienCore")
			{
				col.gameObject.GetComponent<AlienCore>().hitPoints -= damage;
			}
			if (col.tag == "ForceBrick")
			{
				col.gameObject.GetComponent<ForceBrick>().hitPoints--;
				// The brick's Hit reaction and sparks play only if the decrement left it alive.
				if (col.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
				{
					col.gameObject.GetComponent<ForceBrick>().Hit();
					gameTools.Sparks(this.gameObject, "SparksForce", 0f, 0.2f, 1f);
				}
			}
			if (col.tag == "ForceShield")
			{
				col.gameObject.GetComponent<ForceShield>().Hit();
				gameTools.Sparks(this.gameObject, "SparksForce", 0f, 0f, 1f);
			}
			beamHit = true;
		}
	}
}
