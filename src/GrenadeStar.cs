/*
 * A grenade that explodes on its first non-shield collision, or when the level completes, and
 * applies damage in two passes. OnCollisionEnter2D sets grenadeHit, and the next Update spawns the
 * explosion, runs ExplosionDamage and destroys the grenade. The core pass covers a 0.8-unit radius
 * and the shockwave pass covers 4 units. Anything in the core is also in the shockwave, so it is
 * affected twice. Start schedules removal after grenadeRemoveTime if no explosion happens.
 */
using UnityEngine;

public class GrenadeStar : MonoBehaviour
{
    public GameObject mainSprite;
    public GameObject explosionPrefab;
    public AudioClip[] hitClips;
    public int damageCore = 4;
    public int damageShockwave = 1;
    public float grenadeRemoveTime = 10.0f;

    /// <summary>
    /// Set by OnCollisionEnter2D or by level completion, and read by Update to trigger the
    /// explosion.
    /// </summary>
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
        if (grenadeHit == true)
        {
            Instantiate(explosionPrefab, transform.position, Quaternion.identity);

            ExplosionDamage();

            Destroy(gameObject);
        }

        if (GameManager.instance.levelComplete)
        {
            grenadeHit = true;
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if(grenadeHit == false)
        {
            if (col.gameObject.tag == "ForceShield")
            {
                gameTools.Sparks(gameObject, "SparksForce", 0.0f, 0.0f, 1.0f, false);

                // Shield contact removes the grenade and stops its Update before it can explode.
                Destroy(gameObject);
                enabled = false;
            }

            // Any collision other than a shield marks the grenade to explode on the next Update.
            grenadeHit = true;
        }
    }

    void ExplosionDamage()
    {
        Collider2D[] collisions = Physics2D.OverlapCircleAll(transform.position, 0.8f);
        // Both lists are built before any damage. A defender inside the core takes both passes. At
        // 3 hit points it drops to 2 in the core pass, then to 1 in the shockwave. At 5 it drops
        // to 4 and the shockwave only makes sparks. At 2 it drops to -2, then -3.
        Collider2D[] collisions2 = Physics2D.OverlapCircleAll(transform.position, 4.0f);

        foreach (Collider2D nearbyObject in collisions)
        {
            if (nearbyObject.tag == "Player")
            {
                if (nearbyObject.gameObject.GetComponent<AudioSource>().isPlaying == false)
                {
                    nearbyObject.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.5f);
                }

                // At 3 or more hit points a defender loses just one point, regardless of
                // damageCore.
                if (nearbyObject.gameObject.GetComponent<Defender>().hitPoints >= 3)
                {
                    nearbyObject.gameObject.GetComponent<Defender>().hitPoints--;

                    gameTools.Sparks(gameObject, "SparksForce", 0.0f, 0.0f, 1.0f, false);
                }
                else
                {
                    nearbyObject.gameObject.GetComponent<Defender>().hitPoints -= damageCore;

                    gameTools.Sparks(gameObject, "SparksFire", 0.0f, 0.0f, 1.0f, false);
                }

                Camera.main.GetComponent<CameraTools>().shake = true;
            }

            if (nearbyObject.tag == "WeaponBox")
            {
                if (nearbyObject.gameObject.GetComponent<AudioSource>().isPlaying == false)
                {
                    nearbyObject.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.5f);
                }

                nearbyObject.gameObject.GetComponent<WeaponBox>().hitPoints -= damageCore;

                gameTools.Sparks(gameObject, "SparksFire", 0.0f, 0.0f, 1.0f, false);
            }

            if (nearbyObject.tag == "AlienCore")
            {
                nearbyObject.gameObject.GetComponent<AlienCore>().hitPoints -= damageCore;
            }

            if (nearbyObject.tag == "ForceBrick")
            {
                // Bricks lose a fixed 3 and only in the core pass; the shockwave pass has no brick
                // case.
                nearbyObject.gameObject.GetComponent<ForceBrick>().hitPoints -= 3;

                if (nearbyObject.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
                {
                    nearbyObject.gameObject.GetComponent<ForceBrick>().Hit();

                    gameTools.Sparks(gameObject, "SparksForce", 0.0f, 0.2f, 1.0f, false);
                }
            }
        }

        foreach (Collider2D nearbyObject in collisions2)
        {
            if (nearbyObject.tag == "Player")
            {
                // The Hit animation trigger only fires in the shockwave pass, which also covers
                // defenders in the core.
                nearbyObject.GetComponent<Animator>().SetTrigger("Hit");

                if (nearbyObject.gameObject.GetComponent<AudioSource>().isPlaying == false)
                {
                    nearbyObject.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.5f);
                }

                // In the shockwave a defender at 3 or more hit points loses nothing, only showing
                // sparks.
                if (nearbyObject.gameObject.GetComponent<Defender>().hitPoints >= 3)
                {
                    gameTools.Sparks(gameObject, "SparksForce", 0.0f, 0.0f, 1.0f, false);
                }
                else
                {
                    nearbyObject.gameObject.GetComponent<Defender>().hitPoints -= damageShockwave;

                    gameTools.Sparks(gameObject, "SparksFire", 0.0f, 0.0f, 1.0f, false);
                }

                Camera.main.GetComponent<CameraTools>().shake = true;
            }

            if (nearbyObject.tag == "WeaponBox")
            {
                if (nearbyObject.gameObject.GetComponent<AudioSource>().isPlaying == false)
                {
                    nearbyObject.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.5f);
                }

                nearbyObject.gameObject.GetComponent<WeaponBox>().hitPoints -= damageShockwave;

                // This is the only Sparks call here placed on the target instead of the grenade.
                gameTools.Sparks(nearbyObject.gameObject, "SparksFire", 0.0f, 0.0f, 1.0f, false);
            }

            if (nearbyObject.tag == "AlienCore")
            {
                nearbyObject.gameObject.GetComponent<AlienCore>().hitPoints -= damageShockwave;
            }
        }
    }
}
