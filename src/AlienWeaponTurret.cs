using UnityEngine;

/// <summary>
/// Fires one round from each turret point when AlienAI raises turretShoot, then clears the flag.
/// </summary>
public class AlienWeaponTurret : MonoBehaviour
{
    public Rigidbody2D roundPrefab; //serialized variables
    public GameObject[] turretNumbers;
    public float roundSpeed;
    AudioSource sfx;
    AlienAI alienAI;

    void Awake()
    {
        sfx = GetComponent<AudioSource>();
        alienAI = GetComponentInParent<AlienAI>();
    }

    void Update()
    {
        
    }

    void FixedUpdate()
    {
        if (alienAI.turretShoot == true) //if shoot ...
        {
            foreach (GameObject child in turretNumbers) //for each possible turretNumber
            {
                if (!sfx.isPlaying) //if sound isn't still playing ...
                {
                    sfx.Play(); //... play sound
                }
                Rigidbody2D instance = Instantiate(roundPrefab, child.transform.position, child.transform.rotation); //make an instance and store it
                instance.transform.eulerAngles = Vector3.zero; //set to zero degree
                // Uses the 3D forward axis, so only its x and y parts affect the 2D round.
                instance.velocity = transform.forward * roundSpeed; //set round speed
                alienAI.turretShoot = false; //stop shooting
            }
        }
    }
}
