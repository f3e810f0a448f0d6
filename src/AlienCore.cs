/*
 * Runs a collectible core that the player can pick up, and that otherwise counts down to its own
 * destruction. Update acts as a small state machine. Once picked, the core only shrinks away.
 * Otherwise it terminates when it drops below y -100, when the GameManager's kill-all flag is set,
 * or when hitPoints reach zero. Termination marks it dead, untags it, spins it and destroys it
 * five seconds later. A collision with an alien or a force shield destroys it at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AlienCore : MonoBehaviour
{
    public int hitPoints = 1;

    public float deathSpinMin;
    public float deathSpinMax;
    public float selfDestructTime;
    public int points;

    private Rigidbody2D rig;
    private Animator anim;

    private bool picked;
    private bool dead;

    private GameTools gameTools;

    void Awake ()
    {
        rig = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();

        gameTools = GetComponent<GameTools> ();
    }

    void Update ()
    {
        // The picked branch is tested first, so a core that has just called KillAllEnemies keeps
        // shrinking and does not terminate through the kill-all check.
        if (picked == true)
        {
            ScaleAndRemoveObject (0.1f, 10f);
        }
        else
        {
            if (dead == false)
            {
                if (transform.position.y < -100 || GameManager.instance.killAllEnemies == true || hitPoints <= 0)
                {
                    Terminated ();
                }
                else
                {
                    if (selfDestructTime <= 0)
                    {
                        // Expiry only zeroes hitPoints; the termination itself happens on the next
                        // frame, through the hitPoints check above.
                        hitPoints = 0;
                    }
                    else
                    {
                        selfDestructTime -= Time.deltaTime;
                    }
                }
            }
        }
    }

    void OnTriggerStay2D (Collider2D col)
    {
        // Collection needs the player's pick flag and a slow horizontal speed: with maxSpeed 12
        // the player must move at under 3.96 units per second in either direction.
        if (dead == false && picked == false && col.tag == "Player" && col.GetComponent<DefenderControls>().pick == true && 
            Mathf.Abs(col.GetComponent<Rigidbody2D>().velocity.x) < col.GetComponent<DefenderControls>().maxSpeed * 0.33f)
        {
            GameManager.instance.newPoints += points;
            GameManager.instance.KillAllEnemies ();

            picked = true;
        }
    }

    void OnCollisionEnter2D (Collision2D col)
    {
        // Every collision of any kind moves the core to layer 8, before the tag test runs.
        this.gameObject.layer = 8;

        if (col.gameObject.tag == "AlienDrone" || col.gameObject.tag == "AlienFighter" || col.gameObject.tag == "AlienReaver" || 
            col.gameObject.tag == "AlienBomber" || col.gameObject.tag == "AlienDestroyer" || col.gameObject.tag == "ForceShield")
        {
            gameTools.OnExplode(this.gameObject, "Small", 0f, 0f, 1f, false);

            Destroy (this.gameObject);
        }
    }

    private void ScaleAndRemoveObject (float newScale, float speed)
    {
        // Shrinks x and y by speed per second until both are below newScale; from scale 1 with
        // speed 10 and 0.02 s frames, it shrinks for five frames and is destroyed on the sixth.
        if (transform.localScale.x >= newScale || transform.localScale.y >= newScale)
        {
            transform.localScale = new Vector3 (transform.localScale.x - speed * Time.deltaTime, transform.localScale.y - speed * Time.deltaTime, transform.localScale.z);
        }
        else
        {
            Destroy (this.gameObject);
        }
    }

    private void Terminated ()
    {
        this.gameObject.layer = 12;
        this.gameObject.tag = "Untagged";

        gameTools.OnExplode(this.gameObject, "Small", 0f, 0f, 1f, false);

        rig.AddTorque (Random.Range (deathSpinMin, deathSpinMax));
        // The dead flag keeps Update from calling Terminated again, and it also blocks pickup
        // during the five seconds before removal.
        dead = true;
        anim.SetBool ("Dead", dead);

        Destroy (this.gameObject, 5);
    }
}
