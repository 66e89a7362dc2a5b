/*
 * Draws a smoothed frame rate at the bottom of the screen while isActive is set, which the
 * Feedback "show fps" command does.
 */
using UnityEngine;

public class FPSOverlay : MonoBehaviour
{
    public static bool isActive = false;

    private float deltaTime;


    void Start()
    {

    }


    void Update()
    {
        // A moving average: each frame moves the stored frame time 10% toward the latest one.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        if (isActive)
        {
            int w = Screen.width, h = Screen.height;
            GUIStyle style = new GUIStyle();

            Rect rect = new Rect(0, h - 32, w, h);
            style.alignment = TextAnchor.UpperCenter;
            style.fontSize = 32;
            style.normal.textColor = new Color(1.0f, 1.0f, 1.0f);
            float fps = 1.0f / deltaTime;
            string text = Mathf.Round(fps * 10.0f) / 10.0f + " fps";
            GUI.Label(rect, text, style);
        }
    }
}
