/*
 * A grenade that explodes on its first collision, or when the level completes, and affects
 * defenders and alien cores within a radius of 3 units. OnCollisionEnter2D only sets grenadeHit.
 * The next Update turns that flag into the explosion prefab, ExplosionDamage and removal. Start
 * schedules removal after grenadeRemoveTime in case it never hits anything.
 */
using UnityEngine;

public class GrenadeNova : MonoBehaviour
{
    public GameObject mainSprite;
    public GameObject explosionPrefab;
    public AudioClip[] hitClips;
    public float grenadeRemoveTime = 10.0f;

    bool grenadeHit;
    GameTools gameTools;

    void Awake()
    {
        gameTools = GetComponent<GameTools>();
    }

    void Start()
    {
        Destroy(gameObject, grenadeRemoveTime);
    }

    void Update()
    {
        // The explosion runs in Update, one frame after the physics callback that set the flag.
        if (grenadeHit == true)
        {
            Instantiate(explosionPrefab, transform.position, Quaternion.identity);

            ExplosionDamage();

            Destroy(gameObject);
        }

        if(GameManager.instance.levelComplete == true)
        {
            grenadeHit = true;
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (grenadeHit == false)
        {
            if (col.gameObject.tag == "ForceShield")
            {
                gameTools.Sparks(gameObject, "SparksForce", 0.0f, 0.0f, 1.0f, false);

                // A shield hit destroys the grenade and stops its Update, so the explosion never
                // runs and it deals no damage.
                Destroy(gameObject);
                enabled = false;
            }

            // Set for every non-shield collision, including walls and the ground.
            grenadeHit = true;
        }
    }

    void ExplosionDamage()
    {
        // Every collider within 3 units of the grenade centre is checked, whatever its layer.
        Collider2D[] collisions = Physics2D.OverlapCircleAll(transform.position, 3.0f);

        foreach (Collider2D nearbyObject in collisions)
        {
            if (nearbyObject.tag == "Player")
            {
                if (nearbyObject.gameObject.GetComponent<AudioSource>().isPlaying == false)
                {
                    nearbyObject.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.5f);
                }

                // A defender at 3 or more hit points loses one point. Below 3 it loses nothing
                // directly and instead gets StatusEffectNova with 3.0.
                if (nearbyObject.gameObject.GetComponent<Defender>().hitPoints >= 3)
                {
                    nearbyObject.gameObject.GetComponent<Defender>().hitPoints--;

                    gameTools.Sparks(gameObject, "SparksForce", 0.0f, 0.0f, 1.0f, false);
                }
                else
                {
                    nearbyObject.gameObject.GetComponent<Defender>().StatusEffectNova(3.0f);
                }
            }

            if (nearbyObject.tag == "AlienCore")
            {
                // Alien cores lose a fixed 10 here; there is no damage field on this class.
                nearbyObject.gameObject.GetComponent<AlienCore>().hitPoints -= 10;
            }
        }
    }
}
