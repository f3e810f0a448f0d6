/*
 * Applies damage, sound and sparks on a shell's first trigger contact, then shrinks its height
 * until it is destroyed. Start also removes it after shellRemoveTime in every case. Unlike a
 * rocket, a shell is never destroyed by the contact itself, and AlienCore hits get no sparks.
 */
using UnityEngine;

public class Shell : MonoBehaviour
{
    public AudioClip[] hitClips;
    public int damage = 1;
    public float shellRemoveTime = 2f;
    /// <summary>
    /// True after the first contact; later contacts are ignored and Update begins shrinking the
    /// shell.
    /// </summary>
    private bool shellHit;
    /// <summary>
    /// Height captured in Awake, the reference for the 10% cutoff in Update.
    /// </summary>
    private float scaleY;
    private GameTools gameTools;

    private void Awake()
    {
        gameTools = GetComponent<GameTools>();
        scaleY = transform.localScale.y;
    }

    private void Start()
    {
        Destroy(gameObject, shellRemoveTime);
    }

    private void Update()
    {
        if (shellHit)
        {
            // Height shrinks by 15 units per second until it is at most 10% of the original; a
            // height of 1 ends after about 0.06 seconds.
            if (transform.localScale.y > scaleY * 0.1f)
            {
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y - 15f * Time.deltaTime, transform.localScale.z);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!shellHit)
        {
            if (col.tag == "AlienDrone" || col.tag == "AlienFighter" || col.tag == "AlienReaver" || col.tag == "AlienBomber")
            {
                // Plays on the struck object's AudioSource at volume 0.2 only while it is silent,
                // so bursts of shells do not stack the clip.
                if (!col.gameObject.GetComponent<AudioSource>().isPlaying) col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.2f);
                col.gameObject.GetComponent<Alien>().hitPoints = col.gameObject.GetComponent<Alien>().hitPoints - damage;
                col.gameObject.GetComponent<Alien>().Shake();
                gameTools.Sparks(gameObject, "SparksShell", 0f, 0f, 1f, false);
            }
            if (col.tag == "AlienDestroyer")
            {
                if (!col.gameObject.GetComponent<AudioSource>().isPlaying) col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.2f);
                col.gameObject.GetComponent<AlienDestroyerSegment>().hitPoints = col.gameObject.GetComponent<AlienDestroyerSegment>().hitPoints - damage;
                col.gameObject.GetComponent<AlienDestroyerSegment>().Shake();
                gameTools.Sparks(gameObject, "SparksShell", 0f, 0f, 1f, false);
            }
            if (col.tag == "AlienCore")
            {
                col.gameObject.GetComponent<AlienCore>().hitPoints = col.gameObject.GetComponent<AlienCore>().hitPoints - damage;
            }
            // A shell leaves the brick's hit points unchanged; it only calls Hit and shows sparks
            // while the brick still has points.
            if (col.tag == "ForceBrick")
            {
                if (col.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
                {
                    col.gameObject.GetComponent<ForceBrick>().Hit();
                    gameTools.Sparks(gameObject, "SparksForce", 0f, 0.2f, 1f, false);
                }
            }
            // Shields get a Hit call and sparks but no damage from this code.
            if (col.tag == "ForceShield")
            {
                col.gameObject.GetComponent<ForceShield>().Hit();
                gameTools.Sparks(gameObject, "SparksForce", 0f, 0f, 1f, false);
            }
            if (col.tag == "BombLarge")
            {
                if (!col.gameObject.GetComponent<AudioSource>().isPlaying) col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.2f);
                col.gameObject.GetComponent<BombLarge>().hitPoints = col.gameObject.GetComponent<BombLarge>().hitPoints - damage;
                gameTools.Sparks(gameObject, "SparksShell", 0f, 0f, 1f, false);
            }
            if (col.tag == "MineProximity")
            {
                if (!col.gameObject.GetComponent<AudioSource>().isPlaying) col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.2f);
                col.gameObject.GetComponent<MineProximity>().hitPoints = col.gameObject.GetComponent<MineProximity>().hitPoints - damage;
                gameTools.Sparks(gameObject, "SparksShell", 0f, 0f, 1f, false);
            }
            if (col.tag == "MineContact")
            {
                if (!col.gameObject.GetComponent<AudioSource>().isPlaying) col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.2f);
                col.gameObject.GetComponent<MineContact>().hitPoints = col.gameObject.GetComponent<MineContact>().hitPoints - damage;
                gameTools.Sparks(gameObject, "SparksShell", 0f, 0f, 1f, false);
            }
            // Set for any trigger, matched or not, so one contact of any kind starts the shrink.
            shellHit = true;
        }
    }

}
