/*
 * Keeps a smoothed frame time while Config.fpsCounter is on and draws it, with the matching frame
 * rate, in the top-right corner.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float dt;

    private void Update()
    {
        if (Config.fpsCounter)
        {
            // Moves the average a tenth of the way toward the latest unscaled frame time; for
            // example 0.020 s with a 0.030 s frame becomes 0.021 s.
            dt += (Time.unscaledDeltaTime - dt) * 0.1f;
        }
    }

    private void OnGUI()
    {
        if (Config.fpsCounter)
        {
            int w = Screen.width, h = Screen.height;
            Font furore = Resources.Load<Font>("Furore");
            GUIStyle style = new GUIStyle();
            Rect rect = new Rect(0, 0, w, h * 2 / 100);
            style.alignment = TextAnchor.UpperRight;
            style.font = furore;
            style.fontSize = h * 2 / 120;
            style.normal.textColor = new Color32(255, 255, 255, 200);
            float msec = dt * 1000.0f;
            float fps = 1.0f / dt;
            // Index 1 comes first, so fps is shown rounded to a whole number and ms with one
            // decimal on the next line.
            string text = string.Format("{1:0.} fps\n({0:0.0} ms)", msec, fps);
            GUI.Label(rect, text, style);
        }
    }
}
