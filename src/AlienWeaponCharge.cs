using UnityEngine;

/// <summary>
/// Fires a randomly chosen prefab from each charge point when AlienAI raises chargeShoot.
/// </summary>
public class AlienWeaponCharge : MonoBehaviour
{
    public Rigidbody2D[] roundPrefabs; //serialized variables
    public GameObject[] chargeNumbers;
    public float roundSpeed;
    public bool roundSpeedAxisX;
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
        if (alienAI.chargeShoot == true) //if shoot ...
        {
            foreach (GameObject child in chargeNumbers) //for each possible chargeNumber
            {
                if (!sfx.isPlaying) //if sound isn't still playing ...
                {
                    sfx.Play(); //... play sound
                }
                // The int overload of Random.Range excludes the upper bound, so every prefab index
                // can be picked; roundPrefabs must not be empty.
                int randomRound = Random.Range(0, roundPrefabs.Length); //random round
                Rigidbody2D instance = Instantiate(roundPrefabs[randomRound], child.transform.position, child.transform.rotation); //make an instance and store it
                // Rounds tagged MineProximity are given no velocity and stay where they spawn.
                if (instance.tag != "MineProximity") //if NOT mine proximity ...
                {
                    if (roundSpeedAxisX == false) //if round speed is setted on axis y ...
                    {
                        instance.velocity = -transform.up * roundSpeed; //set round speed
                    }
                    else //if round speed is setted on axis x ...
                    {
                        // With roundSpeedAxisX the round flies along local right instead of local
                        // down.
                        instance.velocity = transform.right * roundSpeed; //set round speed
                    }
                }
                alienAI.chargeShoot = false; //stop shooting
            }
        }
    }
}
