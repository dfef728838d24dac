/*
 * Fits this camera to a page of a book. On enable it bakes the skinned page mesh and takes its UV
 * and vertex bounds. It then scales the parent camera's view horizontally by the inverse UV width
 * and limits the pixel rectangle to the page's screen bounds as seen by bookCamera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class BookCameraSyncronizer : MonoBehaviour {
    public SkinnedMeshRenderer pageReference;
    public Camera bookCamera;

    protected Camera camera;
    protected Camera parentCamera;

    /// <summary>
    /// Runs its lookups once; the null check on camera lets both OnEnable and OnDisable call it
    /// first.
    /// </summary>
    protected void setup() {
        if (camera != null) {
            return;
        }
        camera = GetComponent<Camera>();
        parentCamera = transform.parent.GetComponentInParent<Camera>();
        camera.aspect = GetComponentInParent<BookText>().ratio;
    }
    protected void OnEnable() {
        setup();
        camera.enabled = true;
        Mesh mesh = new Mesh();
        pageReference.BakeMesh(mesh);
        Vector2 uvMin, uvMax;
        uvMin = uvMax= mesh.uv[0];
        Vector3 vMin, vMax;
        vMin = vMax = mesh.vertices[0];
        // Scans only as many entries as both arrays share; entry 0 seeds the bounds.
        for (int i = 1; i < Mathf.Min(mesh.vertices.Length, mesh.uv.Length); i++) {
            uvMin = Vector2.Min(uvMin, mesh.uv[i]);
            uvMax = Vector2.Max(uvMax, mesh.uv[i]);
            vMin = Vector3.Min(vMin, mesh.vertices[i]);
            vMax = Vector3.Max(vMax, mesh.vertices[i]);
        }
        // For example, UVs spanning 0 to 0.5 give a factor of 2, which doubles view x.
        float factor = 1.0f / (uvMax.x - uvMin.x);
        camera.worldToCameraMatrix = parentCamera.worldToCameraMatrix * Matrix4x4.Scale(new Vector3(factor, 1.0f, 1.0f));
        Vector3 vpMin = bookCamera.WorldToScreenPoint(vMin);
        Vector3 vpMax = bookCamera.WorldToScreenPoint(vMax);
        // Min and max are taken again because projection can flip axes, which keeps the rectangle
        // positive.
        Vector3 pMin = Vector3.Min(vpMin, vpMax);
        Vector3 pMax = Vector3.Max(vpMin, vpMax);
        camera.pixelRect = Rect.MinMaxRect(pMin.x, pMin.y, pMax.x, pMax.y);
    }
    protected void OnDisable() {
        setup();
        camera.enabled = false;
    }
}
