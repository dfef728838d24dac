// Stand-in for the TextMesh Pro plug-in: TextMeshPro (3-D text, 0.1 local units per font point) and
// TextMeshProUGUI (UI text, 1 pixel per point); everything else is in TMP_Text.
using UnityEngine;

namespace TMPro {
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text {
        internal override float unitsPerPoint { get { return 0.1f; } }
    }

    public class TextMeshProUGUI : TMP_Text {
    }
}
