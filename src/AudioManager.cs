using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

/// <summary>
/// Scene-surviving music player; the first instance is kept as the static instance.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance; //create instance of AudioManager

    public AudioMixer audioMixer; //serialized variables
    public AudioClip[] gameMusic;
    AudioSource audioSource;

    void Awake()
    {
        if (instance == null) //if instance no exist ...
        {
            instance = this; //... make him !
        }
        else if (instance != this) //if instance another exist...
        {
            // Destroy takes effect at the end of the frame, so the rest of Awake still runs on the
            // duplicate.
            Destroy(gameObject); //... destroy it
        }
        DontDestroyOnLoad(gameObject); //prevent destruction
        audioSource = GetComponent<AudioSource>(); //set audio source
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    void FixedUpdate()
    {
        
    }

    void LateUpdate()
    {
        
    }

    /// <summary>
    /// Restarts the source with a new clip and never plays below volume 0.2, so a faded-out source
    /// can be heard again.
    /// </summary>
    public void AudioPlay(AudioClip playClip, bool inLoop) //for select and play a clip
    {
        StopAllCoroutines(); //stop a fade still running, so it can't fade out the new clip
        if (audioSource.isPlaying) //if source still playing ...
        {
            audioSource.Stop(); //... stop source
        }
        // Needed because AudioStop leaves volume at or below zero after a fade.
        if (audioSource.volume < 0.2f) //if sound volume is too low ...
        {
            audioSource.volume = 0.2f; //... set to minimal acceptable sound volume
        }
        audioSource.clip = playClip; //chose clip
        audioSource.Play(); //play clip
        if (inLoop == true) //if option to in loop it's true ...
        {
            audioSource.loop = true; //music clip will be repeat in loop
        }
        else
        {
            audioSource.loop = false; //stop loop
        }
    }

    public void AudioStop(float fadeSpeed) //for stop a clip
    {
        StartCoroutine(AudioStopCoroutine(fadeSpeed)); //fade clip
    }

    /// <summary>
    /// Lowers volume by fadeSpeed per second until it reaches zero, then stops; at fadeSpeed 0.5 a
    /// full-volume clip lasts about two seconds.
    /// </summary>
    IEnumerator AudioStopCoroutine(float fadeSpeed) //coroutine fade clip
    {
        while (audioSource.isPlaying == true) //fade while clip is playing
        {
            if (audioSource.volume > 0 && fadeSpeed > 0) //if sound volume is not muted yet ...
            {
                audioSource.volume -= fadeSpeed * Time.deltaTime; //... make clip softer
            }
            else if (audioSource.volume <= 0 || fadeSpeed <= 0) //if sound volume is muted or fade speed was zero ...
            {
                audioSource.Stop(); //stop clip
            }
            yield return null;
        }
    }
}
