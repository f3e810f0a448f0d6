/*
 * Makes a sprite's alpha rise and fall between minAlpha and maxAlpha at flickerSpeed per second,
 * starting upward from the alpha it has at Awake.
 */
using UnityEngine;

public class SpriteAlphaFlicker : MonoBehaviour
{
    [Range (0f, 1f)]
    public float minAlpha;

    [Range (0f, 1f)]
    public float maxAlpha;

    public float flickerSpeed;

    private SpriteRenderer spriteRenderer;
    private Color color;
    private bool dir;

    /*************************************************************************/

    void Awake ()
    {
        spriteRenderer = GetComponent<SpriteRenderer> ();
        color = spriteRenderer.color;
    }

    /*************************************************************************/

    void Update ()
    {
        if (dir == false)
        {
            // The bound is tested before the step, so alpha can overshoot: with maxAlpha 0.8,
            // speed 2 and 0.05 s frames it reaches 0.9 before turning.
            if (spriteRenderer.color.a <= maxAlpha)
            {
                color.a += flickerSpeed * Time.deltaTime;
            }
            else
            {
                dir = true;
            }
        }
        else
        {
            if (spriteRenderer.color.a >= minAlpha)
            {
                color.a -= flickerSpeed * Time.deltaTime;
            }
            else
            {
                dir = false;
            }
        }

        // The color copied in Awake is written back each frame, which overwrites color changes
        // made by other code.
        spriteRenderer.color = color;
    }
}
