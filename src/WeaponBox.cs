/*
 * Runs a weapon crate that the player collects to switch the Defender's weapon, and that damages
 * aliens and force shields it collides with. Update follows the same states as the alien core.
 * Once picked, the crate shrinks away. Otherwise it terminates when it falls below y -100 or when
 * its hitPoints reach zero. Termination removes the Corona child, explodes, spins and untags the
 * crate, then destroys it five seconds later. Unlike the core, the crate has no self-destruct
 * timer and ignores the kill-all flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WeaponBox : MonoBehaviour
{
    public int hitPoints = 2;

    public string weaponSystem;

    public float deathSpinMin;
    public float deathSpinMax;
    public int points;

    private Rigidbody2D rig;
    private Animator anim;

    private GameObject corona;

    private int d2;

    private bool picked;
    private bool dead;

    private GameTools gameTools;

    /*************************************************************************/

    void Awake ()
    {
        rig = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
    
        gameTools = GetComponent<GameTools> ();

        corona = transform.Find ("Corona").gameObject;

        // Rolled once per crate. The int overload excludes 2, so d2 is 0 or 1, and it fixes what a
        // Random crate gives before it is picked.
        d2 = Random.Range (0, 2);
    }

    /*************************************************************************/

    void Update ()
    {
        if (picked == true)
        {
            ScaleAndRemoveObject(0.1f, 15f);
        }
        else
        {
            if (dead == false)
            {
                if (transform.position.y < -100 || hitPoints <= 0)
                {
                    Terminated ();
                }
            }
        }
    }

    /*************************************************************************/

    void OnTriggerStay2D (Collider2D col)
    {
        // Same pickup rule as the core: pick held and horizontal speed under 0.33 of maxSpeed.
        if (dead == false && picked == false && col.tag == "Player" && col.GetComponent<DefenderControls>().pick == true && 
            Mathf.Abs(col.GetComponent<Rigidbody2D>().velocity.x) < col.GetComponent<DefenderControls>().maxSpeed * 0.33f)
        {
            GameManager.instance.newPoints += points;

            // An unmatched weaponSystem string still awards points and marks the crate picked,
            // without activating any weapon.
            if (weaponSystem == "Cannon")
            {
                col.GetComponent<Defender>().ActivateWeaponCannon();
            }
            else if (weaponSystem == "PF")
            {
                col.GetComponent<Defender>().ActivateWeaponPF();
            }
            else if (weaponSystem == "IBeam")
            {
                col.GetComponent<Defender>().ActivateWeaponIBeam();
            }
            else if (weaponSystem == "Random")
            {
                // Random chooses only between Cannon and PF; IBeam comes only from a crate set to
                // IBeam.
                if (d2 == 0)
                {
                    col.GetComponent<Defender>().ActivateWeaponCannon();
                }
                else if (d2 == 1)
                {
                    col.GetComponent<Defender>().ActivateWeaponPF();
                }
            }
            
            picked = true;
        }
    }

    /*************************************************************************/

    void OnCollisionEnter2D (Collision2D col)
    {
        if (col.gameObject.tag == "AlienDrone" || col.gameObject.tag == "AlienFighter" || col.gameObject.tag == "AlienReaver" || 
            col.gameObject.tag == "AlienBomber" || col.gameObject.tag == "AlienDestroyer")
        {
            gameTools.Sparks (this.gameObject, "SparksFire", 0f, 0f, 1f, false);

            // Aliens hit by the crate get their hitPoints set to -10; this method never changes
            // the crate's own hitPoints.
            col.gameObject.GetComponent<Alien>().hitPoints = -10;
        }

        if (col.gameObject.tag == "ForceShield")
        {
            gameTools.Sparks (this.gameObject, "SparksForce", 0f, 0f, 1f, false);

            col.gameObject.GetComponent<ForceShield>().Hit ();
        }
    }

    /*************************************************************************/

    private void ScaleAndRemoveObject (float newScale, float speed)
    {
        // Same shrink as the core, but at 15 units per second, so a picked crate vanishes faster.
        if (transform.localScale.x >= newScale || transform.localScale.y >= newScale)
        {
            transform.localScale = new Vector3 (transform.localScale.x - speed * Time.deltaTime, transform.localScale.y - speed * Time.deltaTime, transform.localScale.z);
        }
        else
        {
            Destroy (this.gameObject);
        }
    }

    /*************************************************************************/

    private void Terminated ()
    {
        this.gameObject.layer = 12;
        // Clearing the tag and setting dead stop pickup and further termination during the five
        // seconds before the crate is destroyed.
        this.gameObject.tag = "Untagged";

        Destroy (corona);

        gameTools.OnExplode (this.gameObject, "Small", 0f, 0f, 1f, false);

        rig.AddTorque (Random.Range (deathSpinMin, deathSpinMax));
        dead = true;
        anim.SetBool ("Dead", dead);

        Destroy (this.gameObject, 5);
    }
}
