/*
 * A falling mine that waits to be triggered and explodes after a short delay. Its first collision
 * on something other than a shield or brick enables the child "Mine" box collider. A Player or
 * WeaponBox entering a trigger then arms it. Once armed, Update counts down detonationDelay, then
 * spawns the explosion, shakes the camera, applies ExplosionDamage within 3 units and destroys the
 * mine. While unarmed it counts down selfDestructTime instead. Zero hit points, from landing on a
 * shield or brick, from the timer or from other weapons, or a completed level, call Terminated,
 * which removes the mine without area damage.
 */
using UnityEngine;

public class MineContact : MonoBehaviour
{
    public GameObject mainSprite;
    public GameObject explosionPrefab;
    public int damageCore = 5;
    public int hitPoints = 1;
    public float detonationDelay = 0.2f;
    public float detonationForce = 5.0f;
    /// <summary>
    /// Counted down only while the mine is unarmed; arming stops this timer.
    /// </summary>
    public float selfDestructTime = 60.0f;
    public float mineRemoveTime = 120.0f;

    bool mineActivated;
    float detonationTime;
    Rigidbody2D rig;
    AudioSource sfx;
    GameTools gameTools;

    void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
        sfx = GetComponent<AudioSource>();
        gameTools = GetComponent<GameTools>();

        detonationTime = detonationDelay;
    }

    void Start()
    {
        //increase mine gravity
        if (Mathf.Abs(Physics2D.gravity.y) < 9.81f)
        {
            // Same gravity boost as the large bomb. For example, world gravity of -4.905 gives a
            // scale of 2.
            rig.gravityScale = 9.81f / Mathf.Abs(Physics2D.gravity.y);
        }

        // The 120-second removal is a backstop; unarmed mines normally end at 60 seconds through
        // selfDestructTime.
        Destroy(gameObject, mineRemoveTime);
    }

    void Update()
    {
        if (mineActivated)
        {
            if (detonationTime <= 0.0f)
            {
                // The position is converted to a Vector2, so the explosion is spawned at z = 0.
                Instantiate(explosionPrefab, new Vector2(transform.position.x, transform.position.y), Quaternion.identity);

                Camera.main.GetComponent<CameraTools>().shake = true;

                ExplosionDamage();

                Destroy(gameObject);
            }
            else
            {
                if(sfx.isPlaying == false)
                {
                    sfx.Play();
                }

                // Refreshed every frame of the short countdown, with the full detonationDelay
                // passed each time.
                gameTools.ChargeHue(new Vector3(transform.position.x, transform.position.y, 0.0f), 10.0f, 5.0f, new Color32(255, 128, 0, 255), 0.5f, detonationDelay, false);
                detonationTime -= Time.deltaTime;
            }
        }
        else
        {
            if(selfDestructTime <= 0.0f)
            {
                // Zeroing hit points makes the check below call Terminated in this same frame.
                hitPoints = 0;
            }
            else
            {
                selfDestructTime -= Time.deltaTime;
            }
        }

        if (hitPoints <= 0 || GameManager.instance.levelComplete)
        {
            Terminated();
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (mineActivated == false)
        {
            // Only these two tags arm the mine; aliens and other objects entering the trigger do
            // nothing.
            if (col.gameObject.tag == "Player" || col.gameObject.tag == "WeaponBox")
            {
                mineActivated = true;
            }
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Runs on every collision, before the tag check.
        gameObject.layer = 12;

        if (col.gameObject.tag == "ForceShield" || col.gameObject.tag == "ForceBrick")
        {
            hitPoints = 0;
        }
        else
        {
            // This runs on every non-shield, non-brick collision, so repeated bounces re-enable
            // the child collider and spawn sparks each time.
            transform.Find("Mine").GetComponent<BoxCollider2D>().enabled = true;

            gameTools.Sparks(gameObject, "SparksFire", 0.0f, 0.0f, 1.0f, false);
        }
    }
    
    void ExplosionDamage()
    {
        Collider2D[] detonationObjects = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), 3.0f);

        foreach (Collider2D nearbyObject in detonationObjects)
        {
            if (nearbyObject.tag == "Player")
            {
                // The same threshold rule as the grenades: 4 hit points drop to 3, while 2 drop to
                // -3 with the default damageCore of 5.
                if (nearbyObject.gameObject.GetComponent<Defender>().hitPoints >= 3)
                {
                    nearbyObject.gameObject.GetComponent<Defender>().hitPoints--;
                }
                else
                {
                    nearbyObject.gameObject.GetComponent<Defender>().hitPoints -= damageCore;
                }

                // The impulse is straight up and multiplied by the body's own mass. Velocity
                // change equals impulse divided by mass, so every target gains detonationForce (5)
                // upward speed, whatever it weighs.
                nearbyObject.GetComponent<Rigidbody2D>().AddForce(Vector2.up * nearbyObject.GetComponent<Rigidbody2D>().mass * detonationForce, ForceMode2D.Impulse);
            }

            if (nearbyObject.tag == "WeaponBox")
            {
                nearbyObject.gameObject.GetComponent<WeaponBox>().hitPoints -= damageCore;

                nearbyObject.GetComponent<Rigidbody2D>().AddForce(Vector2.up * nearbyObject.GetComponent<Rigidbody2D>().mass * detonationForce, ForceMode2D.Impulse);
            }

            if (nearbyObject.tag == "AlienCore")
            {
                nearbyObject.gameObject.GetComponent<AlienCore>().hitPoints -= damageCore;

                nearbyObject.GetComponent<Rigidbody2D>().AddForce(Vector2.up * nearbyObject.GetComponent<Rigidbody2D>().mass * detonationForce, ForceMode2D.Impulse);
            }

            if (nearbyObject.tag == "ForceBrick")
            {
                // Bricks lose a fixed 3 and get no push.
                nearbyObject.gameObject.GetComponent<ForceBrick>().hitPoints -= 3;

                if (nearbyObject.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
                {
                    nearbyObject.gameObject.GetComponent<ForceBrick>().Hit();

                    gameTools.Sparks(gameObject, "SparksForce", 0, 0.2f, 1.0f, false);
                }
            }
        }
    }

    void Terminated()
    {
        // This path plays only the small explosion effect; ExplosionDamage is not called.
        gameTools.OnExplode(gameObject, "Small", 0.0f, 0.0f, 1.0f, false);

        Destroy(gameObject);
    }
}
