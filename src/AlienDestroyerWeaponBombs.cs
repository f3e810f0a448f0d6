using UnityEngine;
using System.Collections;

/// <summary>
/// Fires a bomb volley from every round point when the destroyer AI raises bombsShoot; each round
/// is launched shrunk and collisionless, then restored above the view.
/// </summary>
public class AlienDestroyerWeaponBombs : MonoBehaviour
{
    public Rigidbody2D roundPrefab; //serialized variables
    public GameObject[] roundNumbers;
    public float roundForce;
    float horizontalAdd = -49;
    AudioSource sfx;
    int num = 0;
    float horizontalSpace;
    AlienDestroyerAI alienDestroyerAI;

    void Awake()
    {
        sfx = GetComponent<AudioSource>();
        alienDestroyerAI = transform.root.GetComponent<AlienDestroyerAI>();
        horizontalSpace = horizontalAdd;
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        if (alienDestroyerAI.bombsShoot == true) //if shoot ...
        {
            foreach (GameObject child in roundNumbers) //for each possible roundNumber
            {
                if (!sfx.isPlaying) //if sound isn't still playing ...
                {
                    sfx.Play(); //... play sound
                }
                // Each coroutine captures horizontalSpace by value, so later increments do not
                // move rounds already launched.
                StartCoroutine(RoundInstance(child, roundForce, horizontalSpace)); //instance round
                num++; //count
                // With roundNumbers.Length 3 the offsets run -49, -35, -21, then reset to -49 for
                // the next volley.
                if (num < roundNumbers.Length)
                {
                    horizontalSpace += 14; //make a horizontal space
                }
                else
                {
                    horizontalSpace = horizontalAdd;
                    num = 0;
                }
                // Clearing the flag inside the loop does not stop it: the foreach still visits
                // every round point this step.
                alienDestroyerAI.bombsShoot = false; //stop shooting
            }
        }
    }

    IEnumerator RoundInstance(GameObject roundNumber, float rForce, float hSpace)
    {
        // Round starts at 20% scale with its collider off, so it can leave the ship without
        // hitting anything.
        Rigidbody2D instance = Instantiate(roundPrefab, roundNumber.transform.position, roundNumber.transform.rotation); //instance round
        Vector3 baseScale = instance.transform.localScale; //store instance scale
        instance.transform.localScale = new Vector3(instance.transform.localScale.x * 0.2f, instance.transform.localScale.y * 0.2f, instance.transform.localScale.z * 0.2f); //make the instance smaller

        instance.GetComponent<Collider2D>().enabled = false; //disable collider for now
        instance.AddForce(transform.up * rForce, ForceMode2D.Impulse); //set round force

        //wait for round to go beyond game camera
        while (instance.transform.position.y <= 40)
        {
            yield return null;
        }

        instance.transform.localScale = baseScale; //restore local scale
        // The sideways offset is applied only after the round is above y = 40.
        instance.transform.position = new Vector3(instance.transform.position.x + hSpace, instance.transform.position.y, instance.transform.position.z); //set position
        instance.GetComponent<Collider2D>().enabled = true; //enable collider again
    }
}
