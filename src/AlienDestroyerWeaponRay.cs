using UnityEngine;

/// <summary>
/// Charges for roundChargeTime seconds with a looping clip, then fires a ray from each point and
/// resets the charge.
/// </summary>
public class AlienDestroyerWeaponRay : MonoBehaviour
{
    public Rigidbody2D roundPrefab; //serialized variables
    public GameObject[] roundNumbers;
    public float roundChargeTime;
    public AudioClip[] shootClips;
    AudioSource sfx;
    float roundCharge;
    GameTools gameTools;

    AlienDestroyerAI alienDestroyerAI;

    void Awake()
    {
        sfx = GetComponent<AudioSource>();
        gameTools = transform.root.GetComponent<GameTools>();
        alienDestroyerAI = transform.root.GetComponent<AlienDestroyerAI>();
    }

    void Update()
    {
        if (alienDestroyerAI.rayShoot == true) //if shoot ...
        {
            foreach (GameObject child in roundNumbers) //for each possible roundNumber
            {
                // The charge counter is shared by every round point: it grows once a frame and,
                // once charged, every point fires before it is reset.
                if (roundCharge >= roundChargeTime) //if already charged ...
                {
                    // Stopping first means the isPlaying check below always passes and the shoot
                    // clip replaces the charge loop.
                    sfx.Stop(); //stop loop sound
                    if (!sfx.isPlaying) //if shoot sound isn't still playing ...
                    {
                        sfx.loop = false; 
                        // shootClips needs at least two entries: index 0 is the charge loop, index
                        // 1 is the shot.
                        sfx.clip = shootClips[1]; //set ray clip
                        sfx.Play(); //... play shoot sound
                    }
                    Rigidbody2D instance = Instantiate(roundPrefab, child.transform.position, child.transform.rotation); //make an instance and store it
                    instance.GetComponent<RayCapital>().durationSpeedFact = alienDestroyerAI.rayDurationSpeedFact; //set durationSpeedFact
                    if (alienDestroyerAI.rayDummy == true) //if dummy ...
                    {
                        // A dummy ray is only visual: no collider, drawn in front at sorting order
                        // 5.
                        instance.GetComponent<Collider2D>().enabled = false; //avoid enemy and player collisions
                        instance.GetComponentInChildren<SpriteRenderer>().sortingOrder = 5; //make ray above all objects
                    }
                }
                else
                {
                    gameTools.ChargeHue(child.transform.position, 12f, 6f, new Color32(255, 50, 0, 255), 0f, roundChargeTime, true); //black hole circular charge
                    if (!sfx.isPlaying) //if sound isn't still playing ...
                    {
                        sfx.loop = true;
                        sfx.clip = shootClips[0]; //set charge clip
                        sfx.Play(); //... play sound
                    }
                }
            }
            if (roundCharge >= roundChargeTime) //if fired ...
            {
                roundCharge = 0; //set roundCharge to zero
                alienDestroyerAI.rayShoot = false; //stop shooting
            }
            else
            {
                // Charge grows with Update's frame time, so charging takes roundChargeTime
                // seconds whatever the frame rate.
                roundCharge += Time.deltaTime; //add charge
            }
        }
    }
}
