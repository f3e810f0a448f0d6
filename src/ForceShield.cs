using UnityEngine;

/// <summary>
/// Root of the force shield prefab: it holds the ForceBrick children and the AudioSource they share,
/// plays the hit sound for hits on the shield itself and removes itself once every brick is gone.
/// </summary>
public class ForceShield : MonoBehaviour
{
    public AudioClip[] hitClips;

    private AudioSource sfxRoot;

    /*************************************************************************/

    void Awake ()
    {
        // Same source the bricks use, so shield and brick hits do not stack either.
        sfxRoot = transform.root.GetComponent<AudioSource>();
    }

    /*************************************************************************/

    void Update ()
    {
        // Bricks destroy themselves when hit out; SceneLevelTools only spawns a new shield once
        // this one is gone.
        if (GetComponentInChildren<ForceBrick>(true) == null)
        {
            Destroy (this.gameObject);
        }
    }

    /*************************************************************************/

    public void Hit ()
    {
        if (sfxRoot.isPlaying == false)
        {
            // hitClips needs at least one entry; only the first is used.
            sfxRoot.PlayOneShot(hitClips[0], 0.8f);
        }
    }
}
