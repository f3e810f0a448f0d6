using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On each enable, retypes the text one character per letterPause, with an optional sound per
/// letter.
/// </summary>
public class TextUnfold : MonoBehaviour
{
    // Time between each letter appearing.
    public float letterPause = 0.2f;

    // Playing sound each frame a new letter appear
    // Sound to be played while typing
    public AudioClip typingSound;

    string message;
    Text textComp;

    Coroutine typeTextCoroutine;

    IEnumerator letterTimerCoroutine;

    void OnEnable() {
        // Replace text with empty, as we want to display it letter by letter.
        textComp = GetComponent<Text>();
        message = textComp.text;
        textComp.text = "";

        typeTextCoroutine = StartCoroutine(TypeText()); // Initiate text typing.
    }

    void OnDisable() {
        // Stop coroutines if script is disabled.
        if(typeTextCoroutine != null) StopCoroutine(typeTextCoroutine);

        if(letterTimerCoroutine != null) StopCoroutine(letterTimerCoroutine);

        // Put the whole message back if typing is cut short, so the next enable takes it again.
        textComp.text = message;
    }

    IEnumerator TypeText() {
        foreach(char letter in message.ToCharArray()) {
            textComp.text += letter; // Append letters to empty text string.

            // Play typing sound if put on.
            if(typingSound) {
                // A typingSound needs an AudioSource on this object. The extra frame adds to each
                // letter's delay.
                GetComponent<AudioSource>().PlayOneShot(typingSound);
                yield return null;
            }

            // Timer between each letter.
            letterTimerCoroutine = LetterTimer(letterPause);
            // Waits for the letter timer to end. The field lets OnDisable stop it.
            yield return StartCoroutine(letterTimerCoroutine);
        }
    }

    /// <summary>
    /// After WaitForFixedUpdate, each step subtracts one fixed timestep. With 0.02 s, the default
    /// 0.2 pause takes 10 steps.
    /// </summary>
    IEnumerator LetterTimer(float lpause) {
        float t = lpause;
        while(t > 0) {
            t -= Time.deltaTime;
            yield return new WaitForFixedUpdate(); 
        }
    }
}
