using UnityEngine;

/// <summary>
/// Fires one round from each point when the destroyer AI raises cannonShoot, then clears the flag.
/// </summary>
public class AlienDestroyerWeaponCannon : MonoBehaviour
{
    public Rigidbody2D roundPrefab; //serialized variables
    public GameObject[] roundNumbers;
    public float roundSpeed;
    AudioSource sfx;
    AlienDestroyerAI alienDestroyerAI;

    void Awake()
    {
        sfx = GetComponent<AudioSource>();
        alienDestroyerAI = transform.root.GetComponent<AlienDestroyerAI>();
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        if (alienDestroyerAI.cannonShoot == true) //if shoot ...
        {
            foreach (GameObject child in roundNumbers) //for each possible roundNumber
            {
                if (!sfx.isPlaying) //if sound isn't still playing ...
                {
                    sfx.Play(); //... play sound
                }
                Rigidbody2D instance = Instantiate(roundPrefab, child.transform.position, child.transform.rotation); //make an instance and store it
                // Resets rotation so the round sprite is upright whatever the spawn point's
                // rotation.
                instance.transform.eulerAngles = Vector3.zero; //set to zero degree
                // Velocity uses the 3D forward axis, so only its x and y parts reach the 2D body.
                instance.velocity = transform.forward * roundSpeed; //set round speed
                alienDestroyerAI.cannonShoot = false; //stop shooting
            }
        }
    }
}
