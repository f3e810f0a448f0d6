/*
 * Counts timeLeft down each frame on a Text component and shows it as hours, minutes, seconds and
 * tenths, stopping once every part reaches zero. Each enable restarts from timeLeft, and disabling
 * stops the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextTimer : MonoBehaviour
{
    public float timeLeft;
    Text timerText;
    float hours, minutes, seconds, milliseconds;
    float timeAmount;

    Coroutine countdownInitiatedCoroutine;

    void Awake() {
        timerText = GetComponent<Text>();
    }

    void OnEnable() {
        // Working copy, so timeLeft stays the starting value for the next enable.
        timeAmount = timeLeft;
        countdownInitiatedCoroutine = StartCoroutine(CountdownInitiated());
    }

    void OnDisable() {
        if(countdownInitiatedCoroutine != null) StopCoroutine(countdownInitiatedCoroutine);
    }

    IEnumerator CountdownInitiated() {
        while(true) {
            timeAmount -= Time.deltaTime;

            hours = (int)(timeAmount / 3600.0f);
            minutes = (int)(timeAmount / 60.0f) % 60;
            seconds = (int)(timeAmount % 60.0f);
            // Truncation gives the tenths digit; for example, 3725.47 shows as 01:02:05:04.
            milliseconds = (int)(timeAmount * 10.0f) % 10;

            // Pad each part with leading zeros.
            timerText.text = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00") + ":" + milliseconds.ToString("00");

            // Break at 00:00:0:0 - 0 hours, minutes, seconds and miliseconds.
            if(hours <= 0 && minutes <= 0 && seconds <= 0 && milliseconds <= 0) {
                // Reached once timeAmount drops below 0.1, since the casts truncate toward zero.
                hours = 0; minutes = 0; seconds = 0; milliseconds = 0;
                break;
            }
            yield return null;
        }

        yield return null;
    }
}
