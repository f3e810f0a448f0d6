using UnityEngine;

/// <summary>
/// Fires one beam from each point, moving down the weapon's local up axis, when AlienAI raises
/// beamShoot.
/// </summary>
public class AlienWeaponBeam : MonoBehaviour
{
    public Rigidbody2D roundPrefab; //serialized variables
    public GameObject[] roundNumbers;
    public float roundSpeed;
    AudioSource sfx;
    AlienAI alienAI;

    void Awake()
    {
        sfx = GetComponent<AudioSource>();
        // Takes AlienAI from the nearest parent that has one, not the root as the destroyer
        // weapons do.
        alienAI = GetComponentInParent<AlienAI>();
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        if (alienAI.beamShoot == true) //if shoot ...
        {
            foreach (GameObject child in roundNumbers) //for each possible roundNumber
            {
                if (!sfx.isPlaying) //if sound isn't still playing ...
                {
                    sfx.Play(); //... play sound
                }
                Rigidbody2D instance = Instantiate(roundPrefab, child.transform.position, child.transform.rotation); //make an instance and store it
                // Negative up sends the beam along the weapon's local down direction.
                instance.velocity = -transform.up * roundSpeed; //set round speed
                alienAI.beamShoot = false; //stop shooting
            }
        }
    }
}
