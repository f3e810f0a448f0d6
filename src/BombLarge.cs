/*
 * A bomb that falls with at least normal Earth gravity, arms on its first collision and explodes
 * when its countdown runs out. Update runs the countdown while the bomb is armed, refreshing a
 * sound and a charge colour effect. At zero it spawns the explosion, shakes the camera and applies
 * ExplosionDamage before destroying itself. Separately, hitPoints reaching zero (lowered by shield
 * contact or by other weapons) or a completed level calls Terminated. Terminated plays a small
 * explosion effect and removes the bomb without area damage.
 */
using UnityEngine;

public class BombLarge : MonoBehaviour
{
    public GameObject mainSprite;
    public GameObject explosionPrefab;
    public int damageCore = 10;
    public int hitPoints = 1;
    public float detonationDelay = 3.0f;
    public float detonationForce = 1000.0f;
    public float bombRemoveTime = 10.0f;

    bool bombHit;
    bool bombActivated;
    float detonationTime;
    Rigidbody2D rig;
    AudioSource sfx;
    GameTools gameTools;

    void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
        sfx = GetComponent<AudioSource>();
        gameTools = GetComponent<GameTools>();

        // The countdown is set only here, so it starts from the full delay and is never reset once
        // armed.
        detonationTime = detonationDelay;
    }

    void Start()
    {
        //increase bomb gravity
        if (Mathf.Abs(Physics2D.gravity.y) < 9.81f)
        {
            // This scales gravity so the bomb falls at 9.81 units per second squared. For example,
            // with gravity.y at -4.905 the scale becomes 2. If the world gravity magnitude is
            // already 9.81 or more, the prefab's own scale is kept.
            rig.gravityScale = 9.81f / Mathf.Abs(Physics2D.gravity.y);
        }

        Destroy(gameObject, bombRemoveTime);
    }

    void Update()
    {
        if (bombHit)
        {
            Instantiate(explosionPrefab, transform.position, Quaternion.identity);

            Camera.main.GetComponent<CameraTools>().shake = true;

            ExplosionDamage();

            Destroy(gameObject);
        }
        else if (bombActivated)
        {
            if (detonationTime <= 0.0f)
            {
                Instantiate(explosionPrefab, transform.position, Quaternion.identity);

                Camera.main.GetComponent<CameraTools>().shake = true;

                ExplosionDamage();

                Destroy(gameObject);
            }
            else
            {
                if (sfx.isPlaying == false)
                {
                    sfx.Play();
                }

                // Runs every frame of the countdown and always passes the full detonationDelay,
                // not the time left.
                gameTools.ChargeHue(transform.position, 10.0f, 10.0f, new Color32(255, 128, 0, 255), 0.0f, detonationDelay, false);
                // With the default 3-second delay at 60 frames per second, the bomb explodes after
                // about 180 frames.
                detonationTime -= Time.deltaTime;
            }
        }

        // This check runs after the detonation branch. Unity defers Destroy to the end of the
        // frame, so Terminated can still run in the same frame the bomb explodes.
        if (hitPoints <= 0 || GameManager.instance.levelComplete)
        {
            Terminated();
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Any collision arms the bomb, including the ground, so the countdown starts as soon as it
        // lands.
        if (bombActivated == false)
        {
            bombActivated = true;
        }

        if (col.gameObject.tag == "ForceShield")
        {
            // With the default 1 hit point this forces Terminated on the next Update. That removes
            // the bomb with a small effect instead of the area explosion, because the countdown
            // has not elapsed.
            hitPoints -= 100;
        }
    }

    void ExplosionDamage()
    {
        // The box is 36 units wide and 8 tall, centred on the bomb and not rotated, so the blast
        // reaches far sideways but little vertically.
        Collider2D[] collisions = Physics2D.OverlapBoxAll(transform.position, new Vector2(36.0f, 8.0f), 0.0f);

        foreach(Collider2D nearbyObject in collisions)
        {
            // Only colliders with a Rigidbody2D on the same GameObject are affected; a tag match
            // alone is not enough.
            Rigidbody2D rigidSelf = nearbyObject.GetComponent<Rigidbody2D>();

            if(rigidSelf != null && rigidSelf.tag == "Player")
            {
                rigidSelf.gameObject.GetComponent<Defender>().hitPoints -= damageCore;

                // The push points from the bomb centre to the target and is scaled to
                // detonationForce (1000 by default) as an impulse. A target exactly at the centre
                // gets a zero vector and no push.
                Vector3 forceVector = rigidSelf.transform.position - (transform.position);
                Vector3 explodeVector = forceVector.normalized * detonationForce;

                rigidSelf.AddForce(explodeVector, ForceMode2D.Impulse);
            }

            if (rigidSelf != null && rigidSelf.tag == "WeaponBox")
            {
                rigidSelf.gameObject.GetComponent<WeaponBox>().hitPoints -= damageCore;

                Vector3 forceVector = rigidSelf.transform.position - (transform.position);
                Vector3 explodeVector = forceVector.normalized * detonationForce;

                rigidSelf.AddForce(explodeVector, ForceMode2D.Impulse);
            }

            if (rigidSelf != null && rigidSelf.tag == "AlienCore")
            {
                rigidSelf.gameObject.GetComponent<AlienCore>().hitPoints -= damageCore;

                Vector3 forceVector = rigidSelf.transform.position - (transform.position);
                Vector3 explodeVector = forceVector.normalized * detonationForce;

                rigidSelf.AddForce(explodeVector, ForceMode2D.Impulse);
            }

            if (rigidSelf != null && rigidSelf.tag == "ForceBrick")
            {
                // Bricks and shields take their effects but get no push.
                rigidSelf.gameObject.GetComponent<ForceBrick>().hitPoints -= damageCore;

                if (rigidSelf.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
                {
                    rigidSelf.gameObject.GetComponent<ForceBrick>().Hit();

                    gameTools.Sparks(rigidSelf.gameObject, "SparksForce", 0, 0.2f, 1.0f, false);
                }
            }

            if (rigidSelf != null && rigidSelf.tag == "ForceShield")
            {
                rigidSelf.gameObject.GetComponent<ForceShield>().Hit();

                gameTools.Sparks(rigidSelf.gameObject, "SparksForce", 0.0f, 0.2f, 1.0f, false);
            }
        }
    }

    void Terminated()
    {
        // Unlike detonation, this path spawns no explosionPrefab and calls no ExplosionDamage.
        gameTools.OnExplode(gameObject, "Small", 0.0f, 0.0f, 1.0f, false);

        Destroy(gameObject);
    }
}
