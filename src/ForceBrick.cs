/*
 * Runs a breakable brick that other code damages by lowering hitPoints. Once they reach zero or
 * below, the brick plays its hit sound, spawns force sparks and destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ForceBrick : MonoBehaviour
{
    public int hitPoints = 1;

    public AudioClip[] hitClips;

    private AudioSource sfxRoot;

    private bool dead;

    private GameTools gameTools;

    /*************************************************************************/

    void Awake ()
    {
        sfxRoot = transform.root.GetComponent<AudioSource>();

        gameTools = GetComponent<GameTools> ();
    }

    /*************************************************************************/

    void Update ()
    {
        if (hitPoints <= 0 && dead == false)
        {
            Terminated ();
        }
    }

    /*************************************************************************/

    public void Hit ()
    {
        // The sound is skipped while the root's shared AudioSource is already playing, so rapid
        // hits do not stack one-shots on it.
        if (sfxRoot.isPlaying == false)
        {
            sfxRoot.PlayOneShot(hitClips[0], 0.8f);
        }
    }

    /*************************************************************************/

    private void Terminated ()
    {
        if (sfxRoot.isPlaying == false)
        {
            sfxRoot.PlayOneShot(hitClips[0], 0.8f);
        }

        gameTools.Sparks (this.gameObject, "SparksForce", 0f, 0.2f, 1f, false);

        // Setting dead stops Update from running Terminated again before the Destroy takes effect
        // at the end of the frame.
        dead = true;
        Destroy (this.gameObject);
    }
}
