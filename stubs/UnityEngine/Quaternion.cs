// Stand-in for the Unity engine: UnityEngine.Quaternion (value maths only).
using System;
using System.Globalization;

namespace UnityEngine {
    /// <summary>
    /// Unity's Quaternion also has Lerp, LerpUnclamped, RotateTowards, an index operator, Set,
    /// SetLookRotation, SetFromToRotation and ToString(string); this stub has none of them, so code
    /// calling them does not build against it.
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion> {
        public const float kEpsilon = 0.000001F;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0F, 0F, 0F, 1F); } }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point) {
            float x = rotation.x * 2F;
            float y = rotation.y * 2F;
            float z = rotation.z * 2F;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;

            Vector3 res;
            res.x = (1F - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1F - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1F - (xx + yy)) * point.z;
            return res;
        }

        private static bool IsEqualUsingDot(float dot) { return dot > 1.0F - kEpsilon; }

        // Approximate, as in Unity: true when the dot product exceeds 1 - 1e-6 (q and -q are not equal).
        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return IsEqualUsingDot(Dot(lhs, rhs)); }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        // Angle in degrees between two rotations, in [0, 180].
        public static float Angle(Quaternion a, Quaternion b) {
            float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1.0F);
            return IsEqualUsingDot(dot) ? 0.0F : Mathf.Acos(dot) * 2.0F * Mathf.Rad2Deg;
        }

        // Unity's Inverse is the conjugate (rotations are unit quaternions).
        public static Quaternion Inverse(Quaternion rotation) {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion Normalize(Quaternion q) {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public void Normalize() { this = Normalize(this); }

        public Quaternion normalized { get { return Normalize(this); } }

        public static Quaternion AngleAxis(float angle, Vector3 axis) {
            float mag = axis.magnitude;
            if (mag > 0.000001F) {
                float half = angle * Mathf.Deg2Rad * 0.5F;
                float s = (float)Math.Sin(half) / mag;
                return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
            }
            return identity;
        }

        // angle in degrees, in [0, 360]; axis is (1, 0, 0) when there is no rotation.
        public void ToAngleAxis(out float angle, out Vector3 axis) {
            float cw = Mathf.Clamp(w, -1F, 1F);
            float rad = 2.0F * (float)Math.Acos(cw);
            float s2 = 1.0F - cw * cw;
            if (Math.Abs(rad) <= 0.000001F || s2 <= 0F) {
                axis = Vector3.right;
            }
            else {
                float div = 1.0F / (float)Math.Sqrt(s2);
                axis = new Vector3(x * div, y * div, z * div);
            }
            angle = rad * Mathf.Rad2Deg;
        }

        // Unity order: rotate about Z, then X, then Y (q = qY * qX * qZ). Angles in degrees.
        public static Quaternion Euler(float x, float y, float z) {
            float hx = x * Mathf.Deg2Rad * 0.5F;
            float hy = y * Mathf.Deg2Rad * 0.5F;
            float hz = z * Mathf.Deg2Rad * 0.5F;
            Quaternion qX = new Quaternion((float)Math.Sin(hx), 0F, 0F, (float)Math.Cos(hx));
            Quaternion qY = new Quaternion(0F, (float)Math.Sin(hy), 0F, (float)Math.Cos(hy));
            Quaternion qZ = new Quaternion(0F, 0F, (float)Math.Sin(hz), (float)Math.Cos(hz));
            return (qY * qX) * qZ;
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        // Degrees, each in [0, 360) (as in Unity, values within 0.0057 degrees below 0 are kept as they are).
        public Vector3 eulerAngles {
            get { return MakePositive(ToEulerRad(this) * Mathf.Rad2Deg); }
            set { this = Euler(value); }
        }

        private static Vector3 ToEulerRad(Quaternion q) {
            // Rotation matrix of q (R = Ry * Rx * Rz), read back in Unity's ZXY order.
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
            double m01 = 2.0 * (qx * qy - qw * qz);
            double m02 = 2.0 * (qx * qz + qw * qy);
            double m10 = 2.0 * (qx * qy + qw * qz);
            double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
            double m12 = 2.0 * (qy * qz - qw * qx);
            double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);

            double ex, ey, ez;
            if (m12 < 0.999) {
                if (m12 > -0.999) {
                    ex = Math.Asin(-m12);
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else {
                    ex = Math.PI * 0.5;
                    ey = Math.Atan2(m01, m00);
                    ez = 0.0;
                }
            }
            else {
                ex = -Math.PI * 0.5;
                ey = Math.Atan2(-m01, m00);
                ez = 0.0;
            }
            return new Vector3((float)ex, (float)ey, (float)ez);
        }

        private static Vector3 MakePositive(Vector3 euler) {
            const float negativeFlip = -0.0001F * Mathf.Rad2Deg;
            const float positiveFlip = 360.0F + negativeFlip;

            if (euler.x < negativeFlip) euler.x += 360.0F;
            else if (euler.x > positiveFlip) euler.x -= 360.0F;

            if (euler.y < negativeFlip) euler.y += 360.0F;
            else if (euler.y > positiveFlip) euler.y -= 360.0F;

            if (euler.z < negativeFlip) euler.z += 360.0F;
            else if (euler.z > positiveFlip) euler.z -= 360.0F;

            return euler;
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
            float fromMag = fromDirection.magnitude;
            float toMag = toDirection.magnitude;
            if (fromMag < Vector3.kEpsilon || toMag < Vector3.kEpsilon) return identity;
            Vector3 from = fromDirection / fromMag;
            Vector3 to = toDirection / toMag;

            float d = Vector3.Dot(from, to);
            if (d < -1.0F + 0.000001F) {
                // Opposite directions: half turn about the axis perpendicular to "from" and to the
                // coordinate axis least aligned with it (the axis Unity's algorithm ends up with).
                float ax = Math.Abs(from.x), ay = Math.Abs(from.y), az = Math.Abs(from.z);
                Vector3 least;
                if (ax < ay) least = ax < az ? Vector3.right : Vector3.forward;
                else least = ay < az ? Vector3.up : Vector3.forward;
                Vector3 axis = Vector3.Cross(least, from).normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0F);
            }

            Vector3 c = Vector3.Cross(from, to);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1.0F + d));
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        // Rotation whose +Z points along forward and whose +Y is as close to upwards as possible.
        // If forward is zero the result is identity; if upwards is parallel to forward, the
        // shortest rotation from +Z to forward is returned (as Unity does).
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
            float mag = forward.magnitude;
            // A zero forward gives identity without any message here, whereas Unity returns
            // identity and also logs that the look rotation viewing vector is zero.
            if (mag < Vector3.kEpsilon) return identity;
            Vector3 zAxis = forward / mag;
            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            float xMag = xAxis.magnitude;
            if (xMag < Vector3.kEpsilon) return FromToRotation(Vector3.forward, zAxis);
            xAxis = xAxis / xMag;
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            return FromBasis(xAxis, yAxis, zAxis);
        }

        // Quaternion of the rotation matrix whose columns are the given orthonormal axes.
        private static Quaternion FromBasis(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis) {
            float[,] m = new float[3, 3] {
                { xAxis.x, yAxis.x, zAxis.x },
                { xAxis.y, yAxis.y, zAxis.y },
                { xAxis.z, yAxis.z, zAxis.z },
            };
            float[] q = new float[3];
            float qw;
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0.0F) {
                float root = (float)Math.Sqrt(trace + 1.0F);
                qw = 0.5F * root;
                root = 0.5F / root;
                q[0] = (m[2, 1] - m[1, 2]) * root;
                q[1] = (m[0, 2] - m[2, 0]) * root;
                q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else {
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = (i + 1) % 3;
                int k = (j + 1) % 3;
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0F);
                q[i] = 0.5F * root;
                root = 0.5F / root;
                qw = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return Normalize(new Quaternion(q[0], q[1], q[2], qw));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
            return SlerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
            float dot = Dot(a, b);
            Quaternion to = b;
            if (dot < 0.0F) {
                // More than 90 degrees apart: go the short way round.
                dot = -dot;
                to = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }

            if (dot < 0.95F) {
                float angle = (float)Math.Acos(dot);
                float sinadiv = 1.0F / (float)Math.Sin(angle);
                float sinat = (float)Math.Sin(angle * t);
                float sinaomt = (float)Math.Sin(angle * (1.0F - t));
                return new Quaternion(
                    (a.x * sinaomt + to.x * sinat) * sinadiv,
                    (a.y * sinaomt + to.y * sinat) * sinadiv,
                    (a.z * sinaomt + to.z * sinat) * sinadiv,
                    (a.w * sinaomt + to.w * sinat) * sinadiv);
            }

            // Small angle: normalised linear interpolation.
            return Normalize(new Quaternion(
                a.x + (to.x - a.x) * t,
                a.y + (to.y - a.y) * t,
                a.z + (to.z - a.z) * t,
                a.w + (to.w - a.w) * t));
        }

        // Exact, as in Unity.
        public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
        public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }

        public override int GetHashCode() {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
