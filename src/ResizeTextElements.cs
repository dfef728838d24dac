/*
 * Scales text to the screen's aspect ratio once on wake. The width-to-height ratio is divided by
 * resizeWithRatio and clamped between the minimum and maximum. The result multiplies both the font
 * size and the optional child's scale. The TextMesh is used when present; otherwise the
 * TextMeshPro text component is used.
 */
using UnityEngine;

public class ResizeTextElements: MonoBehaviour
{
    public Transform child;
    public float resizeWithRatio= 1.7f;
    public float minimumResizeWithRatio= 0.5f;
    public float maximumResizeWithRatio= 1f;

    protected void Awake()
    {
        TextMesh text= GetComponent<TextMesh>();
        if (text == null)
        {
            alternativeAwake();
            return;
        }
        // At 1920x1080 the ratio is 1.78/1.7, about 1.05, which clamps to 1 and changes nothing;
        // at 1080x1920 it is about 0.33, which clamps to 0.5 and halves the size.
        float ratio= Mathf.Clamp(Screen.width / (float)Screen.height / resizeWithRatio, minimumResizeWithRatio, maximumResizeWithRatio);
        // The int cast truncates, so size 25 at ratio 0.5 becomes 12.
        text.fontSize= (int)(text.fontSize * Mathf.Clamp(Screen.width / (float)Screen.height / resizeWithRatio, minimumResizeWithRatio, maximumResizeWithRatio));
        if (child != null)
        {
            child.localScale*= ratio;
        }
    }
    
    protected void Start()
    {
    }

    protected void alternativeAwake()
    {
        TMPro.TMP_Text text= GetComponent<TMPro.TMP_Text>();
        float ratio= Mathf.Clamp(Screen.width / (float)Screen.height / resizeWithRatio, minimumResizeWithRatio, maximumResizeWithRatio);
        text.fontSize= (int)(text.fontSize * Mathf.Clamp(Screen.width / (float)Screen.height / resizeWithRatio, minimumResizeWithRatio, maximumResizeWithRatio));
        if (child != null)
        {
            child.localScale*= ratio;
        }
    }
}
