/*
 * Drives a mine that moves along its local down axis and may steer toward the first object found
 * with targetTag for targetFollowTime seconds. A collision arms it. Arming starts a
 * detonationDelay countdown with sound and a charge hue. A proximity scan every quarter second
 * that finds the target tag or a ForceBrick skips the countdown. Detonation spawns explosionPrefab
 * and subtracts damageCore from tagged objects within radius 5. Running out of selfDestructTime or
 * hit points, or a completed level, removes the mine with a small explosion and no area damage,
 * and mineRemoveTime limits its lifetime in every case.
 */
using UnityEngine;

// script that handles behavior associated with proximity mines.
// the mine launches in its facing direction and may follow a target for a time period.
public class MineProximity : MonoBehaviour
{
    public GameObject mainSprite;
    public GameObject explosionPrefab;
    public int damageCore;
    public int hitPoints;             // -100 if hit by force shield
    public float detonationDelay;
    public float speed;
    public float selfDestructTime;
    public float mineRemoveTime;
    public string targetTag;
    public bool targetFollow;
    public float targetFollowTime;
    /// <summary>
    /// Looked up once in Awake; if no object has targetTag it stays null and FixedUpdate flies the
    /// mine straight.
    /// </summary>
    private GameObject target;
    private bool mineActivated;
    /// <summary>
    /// Seconds left on the armed countdown; it starts at detonationDelay and a successful scan
    /// forces it to 0.
    /// </summary>
    private float detonationTime;
    /// <summary>
    /// Seconds collected since the last proximity scan.
    /// </summary>
    private float scanPeriodTime;
    private Rigidbody2D rig;
    private AudioSource sfx;
    private GameTools gameTools;

    private void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
        sfx = GetComponent<AudioSource>();
        gameTools = GetComponent<GameTools>();
        target = GameObject.FindWithTag(targetTag);
        detonationTime = detonationDelay;
        scanPeriodTime = 0f;
    }

    private void Start()
    {
        // Scheduled unconditionally, so the mine disappears after mineRemoveTime even if it is
        // never armed or killed.
        Destroy(gameObject, mineRemoveTime);
    }

    private void Update()
    {
        // The frame that runs a scan adds no deltaTime, so the next scan waits a full 0.25 seconds
        // again.
        if (scanPeriodTime >= 0.25f)
        {
            TargetScan();
            scanPeriodTime = 0f;
        } 
        else
        {
            scanPeriodTime += Time.deltaTime;
        }
        
        if (mineActivated)
        {           
            // Because TargetScan runs earlier in this same Update, a scan that zeroes
            // detonationTime makes the mine explode in that frame.
            if (detonationTime <= 0f)
            {
                Instantiate(explosionPrefab, new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
                ExplosionDamage();
                Destroy(gameObject);
            }
            else
            {

                if (!sfx.isPlaying)
                {
                    sfx.Play();
                }
                gameTools.ChargeHue(new Vector3(transform.position.x, transform.position.y, 0f), 5f, 5f, new Color32(255, 128, 0, 255), 0.5f, detonationDelay, false);
                detonationTime = detonationTime - Time.deltaTime;
            }
            
        }
        else
        {
            // An unarmed mine counts down selfDestructTime; reaching 0 sets hitPoints to 0, so the
            // check below terminates it without area damage.
            if(selfDestructTime <= 0f)
            {
                hitPoints = 0;
            }
            else
            {
                selfDestructTime = selfDestructTime - Time.deltaTime;
            }
        }
        
        if (hitPoints <= 0 || GameManager.instance.levelComplete)
        {
            Terminated();
        }
    }

    private void FixedUpdate()
    {
        if(targetFollow && target != null)
        {
            // Once targetFollowTime runs out, neither branch sets velocity or rotation, so the
            // body keeps what it last had.
            if(targetFollowTime > 0f)
            {
                Vector2 direction = (Vector2)target.transform.position - (Vector2)transform.position;
                direction.Normalize();
                // The z of this cross product is direction.x*up.y - direction.y*up.x, the sine of
                // the angle between them. With up (0,1) and a target to the right (1,0) it is 1,
                // so angularVelocity 1000 turns counterclockwise and swings the -up travel
                // direction toward the target. A target straight along -up gives 0.
                float heading = Vector3.Cross(direction, transform.up).z;
                rig.angularVelocity = heading * 1000f;
                // Velocity is reset along the newly rotated -up axis on every physics step.
                rig.velocity = -transform.up * speed;
                targetFollowTime = targetFollowTime - Time.deltaTime;
            }
        } 
        else
        {
            rig.velocity = -transform.up * speed;
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // Any collision arms the mine, and later collisions leave the running countdown as it is.
        if (!mineActivated)
            mineActivated = true;

        if (col.gameObject.tag == "ForceShield")
        {
            hitPoints = hitPoints - 100;
        }
    }

    private void TargetScan()
    {
        // The scan radius of 4 is smaller than the radius 5 used by ExplosionDamage.
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), 4f);
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.tag == targetTag || hitCollider.tag == "ForceBrick")
            {
                detonationTime = 0f;
                mineActivated = true;
            }
        }
    }

    private void ExplosionDamage()
    {
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), 5f);
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.tag == "Player")
            {
                // Each collider in range with one of these tags loses damageCore once; other tags
                // are ignored.
                hitCollider.gameObject.GetComponent<Defender>().hitPoints = hitCollider.gameObject.GetComponent<Defender>().hitPoints - damageCore;
            }
            if (hitCollider.tag == "WeaponBox")
            {
                hitCollider.gameObject.GetComponent<WeaponBox>().hitPoints = hitCollider.gameObject.GetComponent<WeaponBox>().hitPoints - damageCore;
            }
            if (hitCollider.tag == "AlienCore")
            {
                hitCollider.gameObject.GetComponent<AlienCore>().hitPoints = hitCollider.gameObject.GetComponent<AlienCore>().hitPoints - damageCore;
            }
            if (hitCollider.tag == "ForceBrick")
            {
                hitCollider.gameObject.GetComponent<ForceBrick>().hitPoints = hitCollider.gameObject.GetComponent<ForceBrick>().hitPoints - damageCore;
                gameTools.Sparks(hitCollider.gameObject, "SparksForce", 0f, 0f, 1f, false);
            }
        }
    }

    private void Terminated()
    {
        // Only a visual small explosion; unlike detonation, no neighbours are damaged.
        gameTools.OnExplode(gameObject, "Small", 0f, 0f, 1f, false);
        Destroy(gameObject);
    }
}
