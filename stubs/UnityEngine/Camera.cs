// Stand-in for the Unity engine: UnityEngine.Camera (projection maths between world, screen and
// rays, perspective and orthographic; rendering itself is inert).
using System.Linq;

namespace UnityEngine {
    public class Camera : Behaviour {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_NormalizedViewPortRect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] float m_Depth;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] bool m_HasAspect;
        [SerializeField] float m_Aspect = 1f;
        [SerializeField] bool m_HasWorldToCamera;
        [SerializeField] Matrix4x4 m_WorldToCamera;
        [SerializeField] bool m_HasProjection;
        [SerializeField] Matrix4x4 m_Projection;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main {
            get {
                foreach(var g in EngineLoop.LiveObjects())
                    if(g.tag == "MainCamera" && g.activeInHierarchy) {
                        var cam = g.components.OfType<Camera>().FirstOrDefault(c => c.enabled && !c.destroyed);
                        if(cam != null)
                            return cam;
                    }
                return null;
            }
        }

        public float fieldOfView {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public float nearClipPlane {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public float farClipPlane {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        public bool orthographic {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float depth {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public RenderTexture targetTexture {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        /// <summary>The viewport rectangle, normalized to the target (screen or targetTexture).</summary>
        public Rect rect {
            get { return m_NormalizedViewPortRect; }
            set { m_NormalizedViewPortRect = value; }
        }

        float TargetWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        float TargetHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        /// <summary>The viewport in pixels: rect (clipped to 0..1) times the target size.</summary>
        public Rect pixelRect {
            get {
                var r = m_NormalizedViewPortRect;
                float xMin = Mathf.Clamp01(r.xMin), yMin = Mathf.Clamp01(r.yMin);
                float xMax = Mathf.Clamp01(r.xMax), yMax = Mathf.Clamp01(r.yMax);
                float w = TargetWidth, h = TargetHeight;
                return Rect.MinMaxRect(xMin * w, yMin * h, Mathf.Max(xMin, xMax) * w, Mathf.Max(yMin, yMax) * h);
            }
            set {
                float w = TargetWidth, h = TargetHeight;
                if(w <= 0f || h <= 0f)
                    return;
                m_NormalizedViewPortRect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }

        /// <summary>Width over height of pixelRect, unless set.</summary>
        public float aspect {
            get {
                if(m_HasAspect)
                    return m_Aspect;
                var r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set {
                m_Aspect = value;
                m_HasAspect = true;
            }
        }

        /// <summary>From the transform (position and rotation; the camera's scale is ignored, as in
        /// Unity), looking down -z as OpenGL does, unless set.</summary>
        public Matrix4x4 worldToCameraMatrix {
            get {
                if(m_HasWorldToCamera)
                    return m_WorldToCamera;
                var t = transform;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse;
            }
            set {
                m_WorldToCamera = value;
                m_HasWorldToCamera = true;
            }
        }

        /// <summary>From fieldOfView/orthographicSize, aspect and the clip planes, unless set.</summary>
        public Matrix4x4 projectionMatrix {
            get {
                if(m_HasProjection)
                    return m_Projection;
                if(m_Orthographic) {
                    float h = m_OrthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, m_NearClipPlane, m_FarClipPlane);
                }
                return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
            }
            set {
                m_Projection = value;
                m_HasProjection = true;
            }
        }

        static Point4 Multiply(Matrix4x4 m, float x, float y, float z, float w) {
            return new Point4(
                m.m00 * x + m.m01 * y + m.m02 * z + m.m03 * w,
                m.m10 * x + m.m11 * y + m.m12 * z + m.m13 * w,
                m.m20 * x + m.m21 * y + m.m22 * z + m.m23 * w,
                m.m30 * x + m.m31 * y + m.m32 * z + m.m33 * w);
        }

        struct Point4 {
            public float x, y, z, w;
            public Point4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
            public Vector3 Divided { get { return w == 0f ? new Vector3(x, y, z) : new Vector3(x / w, y / w, z / w); } }
        }

        /// <summary>Screen pixels (origin bottom left); z is the distance in front of the camera in
        /// world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) {
            var view = Multiply(worldToCameraMatrix, position.x, position.y, position.z, 1f).Divided;
            var ndc = Multiply(projectionMatrix, view.x, view.y, view.z, 1f).Divided;
            var r = pixelRect;
            return new Vector3(r.x + (ndc.x + 1f) * 0.5f * r.width, r.y + (ndc.y + 1f) * 0.5f * r.height, -view.z);
        }

        // The two view-space points under a screen point, on the near and on the far plane.
        void ViewLine(Vector3 screen, out Vector3 near, out Vector3 far) {
            var r = pixelRect;
            float nx = r.width != 0f ? (screen.x - r.x) / r.width * 2f - 1f : 0f;
            float ny = r.height != 0f ? (screen.y - r.y) / r.height * 2f - 1f : 0f;
            var inverse = projectionMatrix.inverse;
            near = Multiply(inverse, nx, ny, -1f, 1f).Divided;
            far = Multiply(inverse, nx, ny, 1f, 1f).Divided;
        }

        Vector3 ViewToWorld(Vector3 view) {
            return Multiply(worldToCameraMatrix.inverse, view.x, view.y, view.z, 1f).Divided;
        }

        /// <summary>The world point under the screen pixel (x, y), z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 near, far;
            ViewLine(position, out near, out far);
            float dz = far.z - near.z;
            float t = dz != 0f ? (-position.z - near.z) / dz : 0f;
            return ViewToWorld(near + (far - near) * t);
        }

        /// <summary>A ray from the near plane through the screen point (z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 near, far;
            ViewLine(position, out near, out far);
            var origin = ViewToWorld(near);
            return new Ray(origin, ViewToWorld(far) - origin);
        }

        /// <summary>Inert: nothing is drawn.</summary>
        public void Render() { }

        /// <summary>Inert: nothing is drawn.</summary>
        public void RenderWithShader(Shader shader, string replacementTag) { }
    }
}
