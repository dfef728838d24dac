/*
 * Draws texture over the lower fill fraction of the parent GUITexture's screen rectangle on every
 * OnGUI pass.
 */
using UnityEngine;

public class ButtonOverlay : MonoBehaviour {
    public Texture2D texture;
    public float fill = 0.5f;

    protected GUITexture parentGUI;

    protected void Awake() {
        parentGUI = GetComponentInParent<GUITexture>();
    }
    protected void OnGUI() {
        Rect rect = parentGUI.GetScreenRect();
        // The screen rect counts y from the bottom, while GUI drawing counts from the top.
        rect.y = Screen.height - rect.y - rect.height;
        float f = Mathf.Clamp(fill, 0.0f, 1.0f);
        // For height 100 and fill 0.3, h is 70, so the drawn rect starts 70 down, is 30 tall and
        // uses the texture's bottom 30 percent.
        float h = rect.height * (1.0f - f);
        Rect c = rect;
        c.y += h;
        c.height -= h;
        Rect t = new Rect(0.0f, 0.0f, 1.0f, f);
        GUI.DrawTextureWithTexCoords(c, texture, t);
    }
}
