/*
 * Each time the object is enabled, its panel's bottom and top edges are pushed 50 units outward
 * and a coroutine slides them back in to -9 and 9. Disabling stops the slide partway.
 */
using System.Collections;
using UnityEngine;

public class HudGlideIn : MonoBehaviour
{
    private RectTransform panelComp;

    private float upperBorder = 9f;
    private float lowerBorder = -9f;
    private Coroutine hudOnCoroutine;

    private void OnEnable()
    {
        panelComp = GetComponent<RectTransform>();

        panelComp.offsetMin = new Vector2(0, -50);
        panelComp.offsetMax = new Vector2(0, 50);

        hudOnCoroutine = StartCoroutine(HudOn());
    }

    private void OnDisable()
    {
        if (hudOnCoroutine != null)
        {
            StopCoroutine(hudOnCoroutine);
        }
    }

    private IEnumerator HudOn()
    {
        // Both edges move inward 65 units per second of scaled time, about 0.63 s for the 41
        // units, and do not move while time scale is 0.
        while (panelComp.offsetMin.y <= lowerBorder || panelComp.offsetMax.y >= upperBorder)
        {
            panelComp.offsetMin = new Vector2(panelComp.offsetMin.x, panelComp.offsetMin.y + 65f * Time.deltaTime);
            panelComp.offsetMax = new Vector2(panelComp.offsetMax.x, panelComp.offsetMax.y - 65f * Time.deltaTime);
            yield return null;
        }

        // Frame steps overshoot the borders, so the offsets are snapped exactly to them.
        panelComp.offsetMin = new Vector2(0, lowerBorder);
        panelComp.offsetMax = new Vector2(0, upperBorder);
    }
}
