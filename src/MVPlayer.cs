/*
 * Plays random clips from videoClip on this object's VideoPlayer, one after another without end,
 * each at a random speed between 1.5 and 3 times. Update advances one step per frame: pick a clip,
 * start preparing, play once prepared. When playback stops, it clears all three flags so the next
 * frame picks again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class MVPlayer : MonoBehaviour
{
    public VideoClip[] videoClip;
    private bool isVideoChosen;
    private bool isVideoPrepare;
    private bool isVideoPlay;
    private VideoPlayer imageTitleVideoPlayer;

    /*************************************************************************/

    void Awake ()
    {
        imageTitleVideoPlayer = GetComponent<VideoPlayer>();
    }

    void Start ()
    {

    }

    void Update ()
    {
        if (isVideoChosen == false)
        {
            // The int overload excludes the upper bound, so any index from 0 to Length - 1 can
            // come up, and a clip may repeat.
            int randomVideo = Random.Range(0, videoClip.Length);

            imageTitleVideoPlayer.clip = videoClip[randomVideo];

            imageTitleVideoPlayer.playbackSpeed = Random.Range(1.5f, 3f);

            isVideoChosen = true;
        }
        else 
        {
            if (isVideoPrepare == false)
            {
                imageTitleVideoPlayer.Prepare();
                isVideoPrepare = true;
            }
            else
            {
                if (isVideoPlay == false && imageTitleVideoPlayer.isPrepared)
                {
                    imageTitleVideoPlayer.Play();
                    isVideoPlay = true;
                }
                else
                {
                    // The isVideoPlay check keeps a clip that is still preparing from being
                    // treated as finished.
                    if (isVideoPlay && !imageTitleVideoPlayer.isPlaying)
                    {
                        isVideoChosen = false;
                        isVideoPrepare = false;
                        isVideoPlay = false;
                    }
                }
            }
        }      
    }
}
