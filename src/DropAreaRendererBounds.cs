/*
 * Turns a renderer's world-space bounding box into a screen rectangle and accepts a drop only when
 * the point lies inside it. Start fills in the renderer and camera if they were left unset.
 * getRect projects the eight box corners through the camera and takes the minimum and maximum of
 * their screen coordinates. drop answers with this area or null, and the priority is the inspector
 * value as given.
 */
using System.Linq;
using UnityEngine;

public class DropAreaRendererBounds : DropArea
{
    public Renderer bounds;
    public Camera refCamera;
    public float priorityValue;

    public override float priority
    {
        get
        {
            return priorityValue;
        }
    }

    // Use this for initialization
    protected void Start()
    {
        // The renderer on this object and the main camera are only fallbacks, so values set in the
        // inspector take precedence.
        if (bounds==null)
        {
            bounds = GetComponent<Renderer>();
        }

        if (refCamera == null)
        {
            refCamera = Camera.main;
        }
    }

    protected Rect getRect()
    {
        Bounds bound = bounds.bounds;
        Vector3 center = bound.center;
        // Extents are half sizes, so each corner is the center plus or minus the extent on every
        // axis.
        Vector3 ex = bound.extents;
        float xa, ya, za, xb, yb, zb;
        xa = -ex.x;
        xb = ex.x;
        ya = -ex.y;
        yb = ex.y;
        za = -ex.z;
        zb = ex.z;

        // All eight corners are projected because, under perspective, the screen extremes can come
        // from any corner of the box.
        var screenPoints = new[]
			{
				refCamera.WorldToScreenPoint(center + new Vector3(xa, ya, za)),
				refCamera.WorldToScreenPoint(center + new Vector3(xa, ya, zb)),
				refCamera.WorldToScreenPoint(center + new Vector3(xa, yb, za)),
				refCamera.WorldToScreenPoint(center + new Vector3(xa, yb, zb)),
				refCamera.WorldToScreenPoint(center + new Vector3(xb, ya, za)), 
				refCamera.WorldToScreenPoint(center + new Vector3(xb, ya, zb)),  
				refCamera.WorldToScreenPoint(center + new Vector3(xb, yb, za)),
				refCamera.WorldToScreenPoint(center + new Vector3(xb, yb, zb)),
		    };
        float x, y, xMax, yMax;
        // The rectangle is the axis-aligned hull of the projected corners; the depth of each
        // screen point is ignored.
        x = screenPoints.Select(p => p.x).Min();
        y = screenPoints.Select(p => p.y).Min();

        xMax = screenPoints.Select(p => p.x).Max();
        yMax = screenPoints.Select(p => p.y).Max();
        
        return Rect.MinMaxRect(x, y, xMax, yMax);
        
    }
    public override DropArea drop(Vector2 point)
    {
        // The point must be in screen pixels, as WorldToScreenPoint gives them; the rectangle is
        // rebuilt on every call, so camera or object movement is taken into account.
        return getRect().Contains(point) ? this : null;
    }
}
