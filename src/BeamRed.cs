/*
 * A beam projectile that acts on the first object its trigger touches and then shrinks away. Awake
 * caches the GameTools component and the starting height. OnTriggerEnter2D applies damage, sounds
 * or shield and brick hits by tag, then sets beamHit. Update reads beamHit each frame to shrink
 * the beam until it is destroyed. Level completion also sets beamHit, so leftover beams shrink
 * out. Start separately schedules removal after beamRemoveTime, whichever comes first.
 */
using UnityEngine;

public class BeamRed : MonoBehaviour
{
    public AudioClip[] hitClips;
    public int damage = 2;
    public float beamRemoveTime = 5.0f;

    bool beamHit;
    float scaleY;
    GameTools gameTools;

    void Awake()
    {
        gameTools = GetComponent<GameTools>();

        // The starting height is the reference for the shrink cutoff in Update, which ends at a
        // tenth of this value.
        scaleY = transform.localScale.y;
    }

    void Start()
    {
        Destroy(gameObject, beamRemoveTime);
    }

    void Update()
    {
        if (beamHit)
        {
            //shrink effect upon hit on object

            if (transform.localScale.y > scaleY * 0.1f)
            {
                // Height drops by a fixed 10 units per second, not by a fraction of the height.
                // For example, a starting height of 1 reaches the 0.1 cutoff after about 0.09
                // seconds.
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y - 10.0f * Time.deltaTime, transform.localScale.z);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        if (GameManager.instance.levelComplete == true)
        {
            beamHit = true;
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Only the first trigger contact counts, because beamHit is set at the end of this block.
        if (beamHit == false)
        {
            if (col.tag == "Player")
            {
                col.GetComponent<Animator>().SetTrigger("Hit");

                if (col.gameObject.GetComponent<AudioSource>().isPlaying == false)
                {
                    col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.6f);
                }

                // A Defender with 3 or more hit points always loses exactly 1, whatever damage is
                // set to. Below 3 it loses damage, so with the default of 2, a Defender at 2 drops
                // to 0.
                if (col.gameObject.GetComponent<Defender>().hitPoints >= 3)
                {
                    col.gameObject.GetComponent<Defender>().hitPoints--;

                    gameTools.Sparks(gameObject, "SparksForce", 0.0f, 0.0f, 1.0f, false);
                }
                else
                {
                    col.gameObject.GetComponent<Defender>().hitPoints -= damage;

                    gameTools.Sparks(gameObject, "SparksFire", 0.0f, 0.0f, 1.0f, false);
                }

                Camera.main.GetComponent<CameraTools>().shake = true;
            }

            if (col.tag == "WeaponBox")
            {
                if (col.gameObject.GetComponent<AudioSource>().isPlaying == false)
                {
                    col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.2f);
                }

                col.gameObject.GetComponent<WeaponBox>().hitPoints -= damage;

                gameTools.Sparks(gameObject, "SparksFire", 0.0f, 0.0f, 1.0f, false);
            }

            if (col.tag == "AlienCore")
            {
                col.gameObject.GetComponent<AlienCore>().hitPoints -= damage;
            }

            if (col.tag == "ForceBrick")
            {
                // The brick always loses one point. Hit and sparks only run if the brick still has
                // points left.
                col.gameObject.GetComponent<ForceBrick>().hitPoints--;

                if (col.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
                {
                    col.gameObject.GetComponent<ForceBrick>().Hit();

                    gameTools.Sparks(gameObject, "SparksForce", 0, 0.2f, 1.0f, false);
                }
            }

            if (col.tag == "ForceShield")
            {
                col.gameObject.GetComponent<ForceShield>().Hit();

                gameTools.Sparks(gameObject, "SparksForce", 0.0f, 0.0f, 1.0f, false);
            }

            // This is set after the tag checks even when no tag matched, so any trigger contact
            // ends the beam.
            beamHit = true;
        }
    }
}
