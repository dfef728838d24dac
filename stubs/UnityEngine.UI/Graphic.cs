// Stand-in for the Unity engine: UnityEngine.UI.Graphic, MaskableGraphic and Image (colour and
// sprite holders; nothing is drawn).
namespace UnityEngine.UI {
    /// <summary>Like Unity's, a Graphic requires a RectTransform (see UnityEngine.RectTransform).</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
