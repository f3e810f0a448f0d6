/*
 * Damages the first trigger it touches and then removes the rocket, or removes it after
 * rocketSelfDestructTime seconds without contact. Shields, large bombs and mines destroy it at
 * once. Any other contact sets rocketHit, so the next Update plays a small explosion and destroys
 * it.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
    public AudioClip[] hitClips;
    public int damage = 10;
    public float rocketSelfDestructTime = 1.5f;
    /// <summary>
    /// Set by the first trigger contact of any tag, after which all later contacts are ignored.
    /// </summary>
    private bool rocketHit;
    private GameTools gameTools;
    private void Awake()
    {
        gameTools = GetComponent<GameTools>();
    }

    private void Start()
    {

    }

    private void Update()
    {
        // Both ways out play the same small explosion before destroying.
        if(rocketHit)
        {
            gameTools.OnExplode(gameObject, "Small", 0f, 0f, 1f, false);
            Destroy(gameObject);
        } else
        {
            if (rocketSelfDestructTime <= 0f)
            {
                gameTools.OnExplode(gameObject, "Small", 0f, 0f, 1f, false);
                Destroy(gameObject);
            }
            else
            {
                rocketSelfDestructTime = rocketSelfDestructTime - Time.deltaTime;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!rocketHit)
        {
            if (col.tag == "AlienDrone" || col.tag == "AlienFighter" || col.tag == "AlienReaver" || col.tag == "AlienBomber")
            {
                // The hit clip plays on the struck object's AudioSource at volume 0.2 only while
                // it is silent, so rapid hits do not layer sounds.
                if (!col.gameObject.GetComponent<AudioSource>().isPlaying) col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.2f);
                col.gameObject.GetComponent<Alien>().hitPoints = col.gameObject.GetComponent<Alien>().hitPoints - damage;
                col.gameObject.GetComponent<Alien>().Shake();
            }
            if (col.tag == "AlienDestroyer")
            {
                if (!col.gameObject.GetComponent<AudioSource>().isPlaying) col.gameObject.GetComponent<AudioSource>().PlayOneShot(hitClips[0], 0.2f);
                col.gameObject.GetComponent<AlienDestroyerSegment>().hitPoints = col.gameObject.GetComponent<AlienDestroyerSegment>().hitPoints - damage;
                col.gameObject.GetComponent<AlienDestroyerSegment>().Shake();
            }
            if (col.tag == "AlienCore")
            {
                col.gameObject.GetComponent<AlienCore>().hitPoints = col.gameObject.GetComponent<AlienCore>().hitPoints - damage;
            }
            if (col.tag == "ForceBrick")
            {
                // Bricks lose a fixed 2 points rather than damage. Hit and sparks at the rocket's
                // position follow only if the brick still has points left.
                col.gameObject.GetComponent<ForceBrick>().hitPoints = col.gameObject.GetComponent<ForceBrick>().hitPoints - 2;
                if (col.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
                {
                    col.gameObject.GetComponent<ForceBrick>().Hit();
                    gameTools.Sparks(gameObject, "SparksForce", 0f, 0.2f, 1f, false);
                }
            }
            if (col.tag == "ForceShield")
            {
                col.gameObject.GetComponent<ForceShield>().Hit();
                gameTools.Sparks(gameObject, "SparksForce", 0f, 0f, 1f, false);
                // Destroy takes effect at the end of the frame, so Update never runs again and
                // these cases skip the OnExplode effect.
                Destroy(gameObject);
            }
            if (col.tag == "BombLarge")
            {
                col.gameObject.GetComponent<BombLarge>().hitPoints = col.gameObject.GetComponent<BombLarge>().hitPoints - damage;
                Destroy(gameObject);
            }
            if (col.tag == "MineProximity")
            {
                col.gameObject.GetComponent<MineProximity>().hitPoints = col.gameObject.GetComponent<MineProximity>().hitPoints - damage;
                Destroy(gameObject);
            }
            if (col.tag == "MineContact")
            {
                col.gameObject.GetComponent<MineContact>().hitPoints = col.gameObject.GetComponent<MineContact>().hitPoints - damage;
                Destroy(gameObject);
            }
            // Set even when no tag matched, so touching any trigger ends the rocket.
            rocketHit = true;
        }
    }
}
