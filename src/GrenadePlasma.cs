/*
 * Runs a plasma grenade that detonates on the first physics step its vertical velocity is
 * negative, which is the top of an upward throw, and damages enemy-layer colliders by tag in two
 * radii. Both radius scans start from the same position, so any target in the inner circle is hit
 * by both loops. If it never detonates, a timed destroy removes it.
 */
using UnityEngine;

public class GrenadePlasma : MonoBehaviour {

    public int damageCore = 60;
    public int damageShockwave = 5;

    public float grenadeRemoveTime = 10;

    public GameObject mainSprite;

    public GameObject explosionPrefab;
    public GameObject explosionBurnPrefab;
    public GameObject sparksBurnPrefab;

    private Rigidbody2D rig;

    void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
    }

    void Start ()
    {
        // When world gravity is weaker than 9.81, the gravity scale makes its effective fall at
        // 9.81; for example, gravity -4.905 gives a scale of 2.
        if (Mathf.Abs(Physics2D.gravity.y) < 9.81f)
        {
            rig.gravityScale = 9.81f / Mathf.Abs(Physics2D.gravity.y);
        }
        rig.AddTorque(Random.Range(0, 360));

        // This removal only takes effect if the velocity check in FixedUpdate has not destroyed
        // the grenade first.
        Destroy(this.gameObject, grenadeRemoveTime);
    }

    void FixedUpdate()
    {
        // The explosion prefab is spawned and damage is applied before Destroy, while the
        // transform position is still valid.
        if (rig.velocity.y < 0)
        {
            Instantiate(explosionPrefab, transform.position, Quaternion.identity);
            ExplosionDamage();
            Destroy(this.gameObject);
        }
    }

    void ExplosionDamage()
    {
        // The core radius of 4 lies inside the shockwave radius of 16, so with the defaults a core
        // target takes 60 plus 5, which is 65.
        Collider2D[] myCoreColliders = Physics2D.OverlapCircleAll(transform.position, 4, 1 << LayerMask.NameToLayer("Enemies"));
        Collider2D[] myShockColliders = Physics2D.OverlapCircleAll(transform.position, 16, 1 << LayerMask.NameToLayer("Enemies"));

        foreach (Collider2D myCollider in myCoreColliders)
        {
            if (myCollider.tag == "AlienDrone" || myCollider.tag == "AlienFighter" || myCollider.tag == "AlienReaver" || myCollider.tag == "AlienBomber")
            {
                Instantiate(explosionBurnPrefab, myCollider.transform.position, Quaternion.identity);
                myCollider.gameObject.GetComponent<Alien>().hitPoints -= damageCore;
                myCollider.gameObject.GetComponent<Alien>().Shake();
            }
            if (myCollider.tag == "AlienDestroyer")
            {
                Instantiate(explosionBurnPrefab, myCollider.transform.position, Quaternion.identity);
                // Destroyer segments take half of the core damage through integer division, so 60
                // gives 30 and 61 would also give 30.
                myCollider.gameObject.GetComponent<AlienDestroyerSegment>().hitPoints -= damageCore/2;
                myCollider.gameObject.GetComponent<AlienDestroyerSegment>().Shake();
            }
            if (myCollider.tag == "AlienCore")
            {
                // Cores lose hit points here without a burn effect or a shake.
                myCollider.gameObject.GetComponent<AlienCore>().hitPoints -= damageCore;
            }

        }

        foreach (Collider2D myCollider in myShockColliders)
        {
            if (myCollider.tag == "AlienDrone" || myCollider.tag == "AlienFighter" || myCollider.tag == "AlienReaver" || myCollider.tag == "AlienBomber")
            {
                Instantiate(sparksBurnPrefab, myCollider.transform.position, Quaternion.identity);
                myCollider.gameObject.GetComponent<Alien>().hitPoints -= damageShockwave;
            }
            if (myCollider.tag == "AlienDestroyer")
            {
                Instantiate(sparksBurnPrefab, myCollider.transform.position, Quaternion.identity);
                myCollider.gameObject.GetComponent<AlienDestroyerSegment>().hitPoints -= damageShockwave;
            }
            if (myCollider.tag == "AlienCore")
            {
                myCollider.gameObject.GetComponent<AlienCore>().hitPoints -= damageShockwave;
            }

        }
    }
}
