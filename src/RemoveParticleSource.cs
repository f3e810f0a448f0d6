/*
 * Removes an effect object either after a fixed time or once everything it plays has stopped. A
 * positive timer schedules a single delayed Destroy on the first frame. A timer of zero or less
 * makes Update poll every frame: the object waits for its AudioSource, if present, and then for
 * its own particle system and the listed particle sources.
 */
using UnityEngine;

public class RemoveParticleSource : MonoBehaviour
{
	public GameObject[] particleSources;
    public float timer;

	private ParticleSystem mainSource = null;
	private AudioSource sfx = null;
    private bool timeSet = false;

    /*************************************************************************/

    void Awake ()
	{
        mainSource = GetComponent<ParticleSystem> ();
        sfx = GetComponent<AudioSource> ();
    }

    void Update ()
    {
        if (timer <= 0)
        {
            // With an AudioSource present, removal waits for the sound to end, so a long clip can
            // outlive the particles.
            if (sfx != null && sfx.isPlaying == false)
            {
                RemoveSources();
            }
            else if (sfx == null)
            {
                RemoveSources();
            }
        }
        else
        {
            if (timeSet == false)
            {
                Destroy (this.gameObject, timer);
                // timeSet keeps the delayed Destroy from being scheduled again on later frames.
                timeSet = true;
            }
        }
    }

    /*************************************************************************/

    private void RemoveSources ()
	{
        if (mainSource.isPlaying == false)
        {
            // Only arrays of one to three entries are checked; an empty array, or one with more
            // than three entries, removes the object as soon as the main system stops.
            if (particleSources.Length == 1)
			{
                if (particleSources[0].GetComponent<ParticleSystem>().isPlaying == false)
                {
                    Destroy (this.gameObject);
                }
            }
            else if (particleSources.Length == 2)
			{
                if (particleSources[0].GetComponent<ParticleSystem>().isPlaying == false &&
                    particleSources[1].GetComponent<ParticleSystem>().isPlaying == false)
                {
                    Destroy (this.gameObject);
                }
            }
            else if (particleSources.Length == 3)
			{
                if (particleSources[0].GetComponent<ParticleSystem>().isPlaying == false &&
                    particleSources[1].GetComponent<ParticleSystem>().isPlaying == false &&
                    particleSources[2].GetComponent<ParticleSystem>().isPlaying == false)
                {
                    Destroy (this.gameObject);
                }
            }
            else
            {
                Destroy (this.gameObject);
            }
        }
    }
}
