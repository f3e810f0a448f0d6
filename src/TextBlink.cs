using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On each enable, hides the text, toggles it numberOfBlinks * 2 times, then leaves it shown.
/// </summary>
public class TextBlink : MonoBehaviour
{
    // Number of times the text blinks.
    public int numberOfBlinks = 5;
    // Time between blinks.
    public float pauseBetweenBlinks = 0.05f;

    Text textComp; // Text component of the object.

    string message; // Text to be displayed.

    Coroutine blinkTextCoroutine;

    IEnumerator blinkTimerCoroutine;

    void OnEnable() {
        // Replace text with empty, as we want to display it blinking.
        textComp = GetComponent<Text>();
        message = textComp.text;
        textComp.text = "";

        blinkTextCoroutine = StartCoroutine(BlinkText()); // Initiate text blink.
    }

    void OnDisable() {
        // Stop coroutines if script is disabled.
        if(blinkTextCoroutine != null) StopCoroutine(blinkTextCoroutine);

        if(blinkTimerCoroutine != null) StopCoroutine(blinkTimerCoroutine);

        // Put the message back if blanked mid-blink, so the next enable takes it again.
        if(textComp.text == "") textComp.text = message;
    }

    IEnumerator BlinkText() {
        // *2 so each blink both shows and hides the text.
        int blinks = numberOfBlinks * 2;

        // A numberOfBlinks of zero or less skips the loop.
        while(blinks > 0) {
            // Switch between empty and populated string.
            if(textComp.text == message) {
                textComp.text = "";
            } else {
                textComp.text = message;
            }

            blinks--;

            // Blink timer before next blink.
            blinkTimerCoroutine = BlinkTimer(pauseBetweenBlinks);
            // Yielding the started timer waits until it ends. The field lets OnDisable stop it.
            yield return StartCoroutine(blinkTimerCoroutine);
        }

        // Show complete message when blinking is done. This is good if numberOfBlinks = 0.
        textComp.text = message;
    }

    /// <summary>
    /// After WaitForFixedUpdate, deltaTime is the fixed timestep. With the default 0.02 s, a 0.05
    /// pause takes 3 steps. A pause of zero or less returns at once.
    /// </summary>
    IEnumerator BlinkTimer(float bpause) {
        float t = bpause;
        while(t > 0) {
            t -= Time.deltaTime;
            yield return new WaitForFixedUpdate(); 
        }
    }
}
