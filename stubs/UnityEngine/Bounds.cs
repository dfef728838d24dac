// Stand-in for the Unity engine: UnityEngine.Bounds (value maths only).
using System;
using System.Globalization;

namespace UnityEngine {
    // Axis-aligned box stored as centre and extents (half the size).
    public struct Bounds : IEquatable<Bounds> {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) {
            m_Center = center;
            m_Extents = size * 0.5F;
        }

        public Vector3 center {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size {
            get { return m_Extents * 2.0F; }
            set { m_Extents = value * 0.5F; }
        }

        public Vector3 extents {
            get { return m_Extents; }
            set { m_Extents = value; }
        }

        public Vector3 min {
            get { return center - extents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max {
            get { return center + extents; }
            set { SetMinMax(min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max) {
            extents = (max - min) * 0.5F;
            center = min + extents;
        }

        public void Encapsulate(Vector3 point) {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds) {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        // Grows the size by amount along each axis.
        public void Expand(float amount) {
            amount *= .5F;
            extents += new Vector3(amount, amount, amount);
        }

        // Touching boxes intersect.
        public bool Intersects(Bounds bounds) {
            return min.x <= bounds.max.x && max.x >= bounds.min.x
                && min.y <= bounds.max.y && max.y >= bounds.min.y
                && min.z <= bounds.max.z && max.z >= bounds.min.z;
        }

        // Points on the surface are inside.
        public bool Contains(Vector3 point) {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x
                && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        // The point itself if inside, otherwise the nearest point on the box.
        public Vector3 ClosestPoint(Vector3 point) {
            Vector3 lo = min;
            Vector3 hi = max;
            return new Vector3(
                Mathf.Clamp(point.x, lo.x, hi.x),
                Mathf.Clamp(point.y, lo.y, hi.y),
                Mathf.Clamp(point.z, lo.z, hi.z));
        }

        public bool IntersectRay(Ray ray) {
            float distance;
            return IntersectRay(ray, out distance);
        }

        // Slab method. distance is where the ray enters the box; as in Unity it is negative when
        // the ray starts inside. Boxes entirely behind the origin are missed (distance 0).
        public bool IntersectRay(Ray ray, out float distance) {
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            Vector3 p = m_Center - ray.origin;
            Vector3 dir = ray.direction;
            distance = 0F;

            for (int i = 0; i < 3; i++) {
                float e = m_Extents[i];
                float d = dir[i];
                if (d == 0F) {
                    // Parallel to this slab: miss unless the origin lies between its planes.
                    if (p[i] + e < 0F || p[i] - e > 0F) return false;
                    continue;
                }

                float f = 1.0F / d;
                float t0 = (p[i] + e) * f;
                float t1 = (p[i] - e) * f;
                if (t0 > t1) {
                    float tmp = t0;
                    t0 = t1;
                    t1 = tmp;
                }
                if (t0 > tmin) tmin = t0;
                if (t1 < tmax) tmax = t1;
                if (tmin > tmax) return false;
                if (tmax < 0.0F) return false;
            }

            distance = tmin;
            return true;
        }

        // Approximate, as in Unity (Vector3 == on centre and extents).
        public static bool operator ==(Bounds lhs, Bounds rhs) {
            return lhs.center == rhs.center && lhs.extents == rhs.extents;
        }

        public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

        // Exact, as in Unity.
        public bool Equals(Bounds other) { return center.Equals(other.center) && extents.Equals(other.extents); }
        public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
        public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }
}
