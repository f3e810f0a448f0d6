/*
 * A vertical beam that grows to a fixed multiple of its starting height, then thins out and
 * destroys itself. Its lifetime comes from scaling alone, with no timer. On each trigger entry it
 * subtracts damage from the tagged object it touches. Aliens and destroyer segments also get a
 * Shake, and bricks show Hit and sparks while they still have points.
 */
using UnityEngine;

public class IBeam : MonoBehaviour
{
    public int damage = 100;
    public float durationSpeed = 150.0f;

    float scaleY;
    GameTools gameTools;

    void Awake()
    {
        gameTools = GetComponent<GameTools>();

        // The starting height sets both thresholds in Update: 1000 times for growth and 100 times
        // for the thinning check.
        scaleY = transform.localScale.y;
    }

    void Update()
    {
        //grow vertically

        if (transform.localScale.y < scaleY * 1000.0f)
        {
            // Height grows by 300 units per second. From a height of 1, it takes about 3.3 seconds
            // to pass 1000.
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y + 300.0f * Time.deltaTime, transform.localScale.z);
        }
        else
        {
            // Once growth stops the height is never lowered, so the 100-times check stays true.
            // Width then falls at durationSpeed per second until it reaches 0.1. At the default
            // 150, a width of 30 is gone in about 0.2 seconds.
            if(transform.localScale.y >= scaleY * 100.0f && transform.localScale.x > 0.1)
            {
                transform.localScale = new Vector3(transform.localScale.x - durationSpeed * Time.deltaTime, transform.localScale.y, transform.localScale.z);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // There is no hit flag, so every new trigger entry applies the full damage again.
        if (col.tag == "AlienDrone" || col.tag == "AlienFighter" || col.tag == "AlienReaver" || col.tag == "AlienBomber")
        {
            col.gameObject.GetComponent<Alien>().hitPoints -= damage;

            col.gameObject.GetComponent<Alien>().Shake();
        }

        if (col.tag == "AlienDestroyer")
        {
            col.gameObject.GetComponent<AlienDestroyerSegment>().hitPoints -= damage;

            col.gameObject.GetComponent<AlienDestroyerSegment>().Shake();
        }

        if (col.tag == "AlienCore")
        {
            col.gameObject.GetComponent<AlienCore>().hitPoints -= damage;
        }

        if (col.tag == "ForceBrick")
        {
            col.gameObject.GetComponent<ForceBrick>().hitPoints -= damage;

            if (col.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
            {
                col.gameObject.GetComponent<ForceBrick>().Hit();

                gameTools.Sparks(col.gameObject, "SparksForce", 0, 0.2f, 1.0f, false);
            }
        }

        // Bombs and mines only lose hit points here; their own Update ends them once the value
        // reaches zero.
        if (col.tag == "BombLarge")
        {
            col.gameObject.GetComponent<BombLarge>().hitPoints -= damage;
        }

        if (col.tag == "MineProximity")
        {
            col.gameObject.GetComponent<MineProximity>().hitPoints -= damage;
        }

        if (col.tag == "MineContact")
        {
            col.gameObject.GetComponent<MineContact>().hitPoints -= damage;
        }
    }
}
