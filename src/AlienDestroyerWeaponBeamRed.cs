/*
 * Launches red beam rounds when AlienDestroyerAI, found on the root object, raises its beamRed
 * flags. Each raised flag fires one round from every spawn point on that side in the next
 * FixedUpdate.
 */
using UnityEngine;

public class AlienDestroyerWeaponBeamRed : MonoBehaviour
{
    //external objects
    public Rigidbody2D roundPrefab;
    public GameObject[] roundNumbersRight, roundNumbersLeft;
    public float roundSpeed;
    //components
    private AudioSource sfx;
    //variables
    private AlienDestroyerAI alienDestroyerAI;

    private void Awake()
    {
        sfx = GetComponent<AudioSource>();
        alienDestroyerAI = transform.root.GetComponent<AlienDestroyerAI>();
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        if (alienDestroyerAI.beamRedRightShoot)
        {
            foreach (GameObject gO in roundNumbersRight)
            {
                LaunchBeam(gO, roundSpeed);
                // Lowering the flag inside the loop doesn't stop it, so every spawn point still
                // fires; with an empty array the flag is not lowered.
                alienDestroyerAI.beamRedRightShoot = false;
            }
        }
        if (alienDestroyerAI.beamRedLeftShoot)
        {
            foreach (GameObject gO in roundNumbersLeft)
            {
                LaunchBeam(gO, roundSpeed);
                alienDestroyerAI.beamRedLeftShoot = false;
            }
        }
    }

    private void LaunchBeam(GameObject obj, float speed)
    {
        // Starts the sound only when it isn't already playing, so one volley makes one sound.
        if (!sfx.isPlaying)
        {
            sfx.Play();
        }
        Rigidbody2D roundClone = Instantiate(roundPrefab, obj.transform.position, obj.transform.rotation);
        // The round flies along this weapon object's down axis; the spawn point sets only its
        // position and rotation.
        roundClone.velocity = -transform.up * speed;
    }
}
