using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the text from -scrollPosition up to +scrollPosition at scrollSpeed units per second.
/// </summary>
public class TextScroll : MonoBehaviour
{
    // Scroll position up in units
    public float scrollPosition;
    public float scrollSpeed;

    Coroutine scrollTextCoroutine;

    void OnEnable() {
        scrollTextCoroutine = StartCoroutine(ScrollText()); // Initiate text scroll.
    }

    void OnDisable() {
        // Stop coroutines if script is disabled.
        if(scrollTextCoroutine != null) StopCoroutine(scrollTextCoroutine);
    }

    IEnumerator ScrollText() {
        RectTransform textRectTransform = GetComponent<RectTransform>();
        
        // Position the text offset from the bottom edge so it can be seen completely.
        textRectTransform.anchoredPosition = new Vector2(0, -scrollPosition);

        // Text scrolls up, being finished when the text reaches designated position.
        while(textRectTransform.anchoredPosition.y <= scrollPosition) {
            // With a scrollSpeed of zero or less, this loop runs until the object is disabled.
            textRectTransform.anchoredPosition = new Vector2(textRectTransform.anchoredPosition.x, textRectTransform.anchoredPosition.y + scrollSpeed * Time.deltaTime);
            yield return null;
        }

        // Text is placed at its designated position when the animation concludes.
        textRectTransform.anchoredPosition = new Vector2(0, scrollPosition);
        yield return null;
    }
}
