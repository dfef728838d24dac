// Stand-in for the Unity engine: UnityEngine.RectTransform, Canvas, RectTransformUtility and Sprite
// (rectangles of the UI placed by the object's transform).
using System;

namespace UnityEngine {
    /// <summary>In the stand-in a GameObject's transform is always a plain Transform; a RectTransform
    /// is an extra component (AddComponent&lt;RectTransform&gt;(), or added by [RequireComponent] of a
    /// UI Graphic) that holds the rectangle. Its geometry uses the object's transform; its own
    /// Transform members (position, parent...) are not that transform and should not be used.</summary>
    public sealed class RectTransform : Transform {
        [SerializeField] Rect m_Rect = new Rect(-50f, -50f, 100f, 100f);

        /// <summary>The rectangle in the object's local space (settable in the stand-in; Unity
        /// computes it from anchors, size and pivot). 100 x 100 centred on the origin by default.</summary>
        public Rect rect {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        Transform Placement { get { return owner.transform; } }

        /// <summary>The object's local x and y (the stand-in puts the anchors at the parent's pivot).</summary>
        public Vector2 anchoredPosition {
            get { return Placement.localPosition; }
            set {
                var p = Placement.localPosition;
                Placement.localPosition = new Vector3(value.x, value.y, p.z);
            }
        }

        /// <summary>The world corners: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray) {
            if(fourCornersArray == null || fourCornersArray.Length < 4) {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            var t = Placement;
            var r = m_Rect;
            fourCornersArray[0] = t.TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = t.TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = t.TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = t.TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        /// <summary>Where a ray meets the rectangle's plane, in its local space.</summary>
        internal bool LocalPointOnPlane(Ray ray, out Vector3 local) {
            var t = Placement;
            var normal = t.rotation * Vector3.back;
            local = Vector3.zero;
            float denominator = Vector3.Dot(ray.direction, normal);
            if(Math.Abs(denominator) < 1e-12f)
                return false;
            float distance = Vector3.Dot(t.position - ray.origin, normal) / denominator;
            local = t.InverseTransformPoint(ray.GetPoint(distance));
            return true;
        }
    }

    public static class RectTransformUtility {
        /// <summary>Whether the screen point falls inside the rectangle, seen through cam (for a
        /// null camera, an overlay canvas: screen pixels are world units).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) {
            var ray = cam != null ? cam.ScreenPointToRay(screenPoint)
                                  : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            Vector3 local;
            if(!rect.LocalPointOnPlane(ray, out local))
                return false;
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }

    public sealed class Canvas : Behaviour {
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_PlaneDistance = 100f;
        [SerializeField] float m_ScaleFactor = 1f;

        public Camera worldCamera {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public float planeDistance {
            get { return m_PlaneDistance; }
            set { m_PlaneDistance = value; }
        }

        public float scaleFactor {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }
    }

    /// <summary>Only a reference (and a name).</summary>
    public sealed class Sprite : Object { }
}
