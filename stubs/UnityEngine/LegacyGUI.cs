// Stand-in for the Unity engine: the legacy GUI (GUIElement, GUITexture, GUIText with their screen
// rectangles; GUI, GUISkin, GUIStyle and Gizmos, which draw nothing).
namespace UnityEngine {
    /// <summary>A legacy GUI element lives in viewport space: the transform's world x and y are a
    /// fraction of the screen (or of the camera's pixelRect), z is the drawing order.</summary>
    public class GUIElement : Behaviour {
        /// <summary>The element's rectangle in screen pixels (origin bottom left).</summary>
        public Rect GetScreenRect() { return GetScreenRect(null); }

        public Rect GetScreenRect(Camera camera) {
            var area = camera != null ? camera.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
            return ScreenRect(area);
        }

        internal virtual Rect ScreenRect(Rect area) {
            var p = transform.position;
            return new Rect(area.x + p.x * area.width, area.y + p.y * area.height, 0f, 0f);
        }
    }

    /// <summary>Screen rectangle as in Unity: a box centred on the viewport position of the
    /// transform, localScale x/y screens wide/high, then moved and grown by pixelInset (x, y add to
    /// the corner, width, height to the size).</summary>
    public sealed class GUITexture : GUIElement {
        [SerializeField] Texture m_Texture;
        [SerializeField] Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        [SerializeField] Rect m_PixelInset;

        public Texture texture {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        /// <summary>(0.5, 0.5, 0.5, 0.5) is the texture as it is, as in Unity.</summary>
        public Color color {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Rect pixelInset {
            get { return m_PixelInset; }
            set { m_PixelInset = value; }
        }

        internal override Rect ScreenRect(Rect area) {
            var p = transform.position;
            var s = transform.lossyScale;
            float w = s.x * area.width, h = s.y * area.height;
            return new Rect(area.x + p.x * area.width - w * 0.5f + m_PixelInset.x,
                            area.y + p.y * area.height - h * 0.5f + m_PixelInset.y,
                            w + m_PixelInset.width,
                            h + m_PixelInset.height);
        }
    }

    public sealed class GUIText : GUIElement {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize;

        public string text {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public int fontSize {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }

    public class GUIStyle {
        public GUIStyle() { }
    }

    public sealed class GUISkin : Object {
        GUIStyle textFieldStyle = new GUIStyle();

        public GUIStyle textField {
            get { return textFieldStyle; }
            set { textFieldStyle = value; }
        }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn and nothing is typed (TextField gives its text
    /// back).</summary>
    public static class GUI {
        public static void DrawTexture(Rect position, Texture image) { }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }

        public static string TextField(Rect position, string text, GUIStyle style) { return text; }

        public static void SetNextControlName(string name) { }

        public static void FocusControl(string name) { }
    }

    /// <summary>Nothing is drawn.</summary>
    public static class Gizmos {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawCube(Vector3 center, Vector3 size) { }

        internal static void Reset() { color = Color.white; }
    }
}
