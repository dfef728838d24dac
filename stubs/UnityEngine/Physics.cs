// Stand-in for the Unity engine: UnityEngine.Collider, BoxCollider, SphereCollider, RaycastHit and
// Physics.Raycast (ray queries against boxes and spheres; no simulation).
using System;

namespace UnityEngine {
    public struct RaycastHit {
        internal Collider hitCollider;
        internal Vector3 hitPoint;
        internal float hitDistance;

        public Collider collider { get { return hitCollider; } }
        public Vector3 point { get { return hitPoint; } }
        public float distance { get { return hitDistance; } }
        public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
    }

    /// <summary>A disabled collider, or one on an inactive object, is out of the physics world: its
    /// bounds are empty and rays miss it, as in Unity.</summary>
    public abstract class Collider : Component {
        [SerializeField] bool m_Enabled = true;

        public bool enabled {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        internal bool InWorld { get { return m_Enabled && !destroyed && owner != null && gameObject.live; } }

        /// <summary>The world axis-aligned box around the collider.</summary>
        public Bounds bounds { get { return InWorld ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); } }

        internal abstract Bounds WorldBounds();

        /// <summary>Distance along the ray to the entry point; false when the ray starts inside or misses.</summary>
        internal abstract bool Intersect(Ray ray, out float distance);

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = new RaycastHit();
            float distance;
            if(!InWorld || !Intersect(ray, out distance) || distance > maxDistance)
                return false;
            hitInfo.hitCollider = this;
            hitInfo.hitDistance = distance;
            hitInfo.hitPoint = ray.GetPoint(distance);
            return true;
        }
    }

    /// <summary>A box of size around center, in the transform's local space (so it turns and
    /// scales with it).</summary>
    public class BoxCollider : Collider {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Bounds WorldBounds() {
            var local = new Bounds(m_Center, new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)));
            return Renderer.TransformBounds(local, transform.localToWorldMatrix);
        }

        internal override bool Intersect(Ray ray, out float distance) {
            distance = 0f;
            var toLocal = transform.worldToLocalMatrix;
            // An affine map keeps the ray's parameter, so distances found in local space are world
            // distances along the (unit) world direction.
            var origin = toLocal.MultiplyPoint3x4(ray.origin);
            var direction = toLocal.MultiplyVector(ray.direction);
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            for(int i = 0; i < 3; ++i) {
                float half = Math.Abs(m_Size[i]) * 0.5f;
                float lo = m_Center[i] - half, hi = m_Center[i] + half;
                float o = origin[i], d = direction[i];
                if(Math.Abs(d) < 1e-12f) {
                    if(o < lo || o > hi)
                        return false;
                    continue;
                }
                float t0 = (lo - o) / d, t1 = (hi - o) / d;
                if(t0 > t1) {
                    float swap = t0;
                    t0 = t1;
                    t1 = swap;
                }
                tEnter = Math.Max(tEnter, t0);
                tExit = Math.Min(tExit, t1);
                if(tEnter > tExit)
                    return false;
            }
            if(tEnter < 0f || float.IsNaN(tEnter) || float.IsInfinity(tEnter))
                return false;
            distance = tEnter;
            return true;
        }
    }

    /// <summary>A sphere around center (local space); its world radius is radius times the largest
    /// absolute lossy scale, as in Unity.</summary>
    public class SphereCollider : Collider {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }

        float WorldRadius {
            get {
                var s = transform.lossyScale;
                return Math.Abs(m_Radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Bounds WorldBounds() {
            float r = WorldRadius;
            return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
        }

        internal override bool Intersect(Ray ray, out float distance) {
            distance = 0f;
            float r = WorldRadius;
            var m = ray.origin - WorldCenter;
            float b = Vector3.Dot(m, ray.direction);
            float c = Vector3.Dot(m, m) - r * r;
            if(c <= 0f)
                return false;
            if(b > 0f)
                return false;
            float disc = b * b - c;
            if(disc < 0f)
                return false;
            distance = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    public static class Physics {
        const int IgnoreRaycastLayer = 1 << 2;
        const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>The nearest hit among the enabled colliders of active objects (objects on the
        /// "Ignore Raycast" layer 2 are skipped, as by Unity's default layer mask).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach(var g in EngineLoop.LiveObjects()) {
                if(!g.activeInHierarchy || ((1 << (g.layer & 31)) & DefaultRaycastLayers) == 0)
                    continue;
                foreach(var c in g.components) {
                    var collider = c as Collider;
                    RaycastHit hit;
                    if(collider != null && collider.Raycast(ray, out hit, float.PositiveInfinity)
                        && (!found || hit.distance < hitInfo.distance)) {
                        hitInfo = hit;
                        found = true;
                    }
                }
            }
            return found;
        }
    }
}
