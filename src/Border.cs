/*
 * Builds an outline mesh for each listed renderer by cloning borderPrefab and pushing every
 * triangle's corners outward by pixels screen pixels as seen through borderCamera. Start wraps
 * each renderer as a Child. Plain meshes are copied and expanded once; skinned meshes are baked
 * and expanded again every LateUpdate. Start then disables the component, so LateUpdate runs only
 * after something enables it, and OnEnable and OnDisable show or hide the outline objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class Border : MonoBehaviour {
    public float pixels = 5.0f;
    public Renderer[] meshes;
    public GameObject borderPrefab;
    public Camera borderCamera;

    /// <summary>
    /// Pairs an outline MeshFilter with its source; the base update does nothing.
    /// </summary>
    protected class Child {
        public MeshFilter mesh;
        public virtual void update(Border b) {
        }
        /// <summary>
        /// Copies world position and rotation, but copies local scale as is.
        /// </summary>
        public void updatePosition(Component c) {
            mesh.transform.position = c.transform.position;
            mesh.transform.localScale = c.transform.localScale;
            mesh.transform.rotation = c.transform.rotation;
        }
    }
    protected class ChildFilter : Child {
        public MeshFilter filter;
        public ChildFilter(MeshFilter m, MeshFilter f) {
            mesh = m;
            filter = f;
        }
        /// <summary>
        /// Only follows the source transform; the geometry keeps the expansion done in Start.
        /// </summary>
        public override void update(Border b) {
            updatePosition(filter);
        }
    }
    protected class ChildSkinned : Child {
        public SkinnedMeshRenderer renderer;
        public ChildSkinned(MeshFilter m, SkinnedMeshRenderer r) {
            mesh = m;
            renderer = r;
        }
        /// <summary>
        /// Baking overwrites the outline mesh with the current pose before it is expanded, so the
        /// offsets do not build up from frame to frame.
        /// </summary>
        public override void update(Border b) {
            renderer.BakeMesh(mesh.mesh);
            updatePosition(renderer);
            b.updateMesh(mesh);
        }
    }

    protected Child[] children;
    protected bool started = false;

    protected MeshFilter createMesh(Component r) {
        GameObject go = Instantiate(borderPrefab, r.transform.position, r.transform.rotation) as GameObject;
        go.transform.parent = transform;
        MeshFilter filter = go.GetComponent<MeshFilter>();
        filter.mesh = new Mesh();
        return filter;
    }
    /// <summary>
    /// For each triangle, projects the corners to screen space, moves each corner away from the
    /// triangle's centroid by pixels, and maps the result back to local space. With pixels 5, a
    /// corner 10 px right of the centroid ends up 15 px right. Screen z is kept, so depth does not
    /// change. A vertex shared by several triangles ends up with the position from the last
    /// triangle that lists it.
    /// </summary>
    public void updateMesh(MeshFilter filter) {
        Mesh mesh = filter.mesh;
        Matrix4x4 toWorld = filter.transform.localToWorldMatrix;
        Matrix4x4 fromWorld = filter.transform.worldToLocalMatrix;
        Vector3[] vertices = mesh.vertices;
        // Corners are read as they were, so a vertex shared by triangles is not moved twice.
        Vector3[] source = mesh.vertices;
        int[] triangles = mesh.triangles;
        for (int i = 0; i < mesh.triangles.Length; i += 3) {
            Vector3[] points = new Vector3[3];
            points[0] = borderCamera.WorldToScreenPoint(toWorld.MultiplyPoint(source[mesh.triangles[i]]));
            points[1] = borderCamera.WorldToScreenPoint(toWorld.MultiplyPoint(source[mesh.triangles[i + 1]]));
            points[2] = borderCamera.WorldToScreenPoint(toWorld.MultiplyPoint(source[mesh.triangles[i + 2]]));
            Vector3 center = (points[0] + points[1] + points[2]) / 3.0f;
            for (int j = 0; j < 3; j++) {
                // The direction is normalized in screen space, including z, before it is scaled.
                Vector3 dir = (points[j] - center).normalized * pixels;
                Vector3 pw = fromWorld.MultiplyPoint(borderCamera.ScreenToWorldPoint(points[j] + dir));
                Debug.Log(vertices[triangles[i + j]]);
                vertices[triangles[i + j]] = pw;
                Debug.Log(vertices[triangles[i + j]]);
                Debug.Log(points[j]);
                Debug.Log(points[j] + dir);
                Debug.Log(vertices[triangles[i + j]]);
                Debug.Log(vertices[triangles[i + j]]);
            }
        }
        // All moved positions are written back in one assignment.
        mesh.vertices = vertices;
    }
    private void Start() {
        List<Child> list = new List<Child>();
        foreach (Renderer r in meshes) {
            Child c;
            SkinnedMeshRenderer sr = r.GetComponent<SkinnedMeshRenderer>();
            if (sr == null) {
                MeshFilter meshFilter = r.GetComponent<MeshFilter>();
                c = new ChildFilter(createMesh(meshFilter), meshFilter);
                // The source geometry is copied into the fresh mesh so the expansion never touches
                // the original.
                c.mesh.mesh.vertices = meshFilter.mesh.vertices;
                c.mesh.mesh.triangles = meshFilter.mesh.triangles;
                c.mesh.mesh.uv = meshFilter.mesh.uv;
                c.mesh.mesh.normals = meshFilter.mesh.normals;
                updateMesh(c.mesh);
            } else {
                c = new ChildSkinned(createMesh(sr), sr);
            }
            list.Add(c);
        }
        children = list.ToArray();
        // Disabling here runs OnDisable, which hides the outline objects just created.
        enabled = false;
    }
    private void OnEnable() {
        // children is null until Start, and OnEnable of an enabled component runs before Start.
        if (children == null) {
            return;
        }
        foreach (Child c in children) {
            c.mesh.gameObject.SetActive(true);
        }
    }
    private void OnDisable() {
        if (children == null) {
            return;
        }
        foreach (Child c in children) {
            c.mesh.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Runs after animation, so the skinned bake sees the current frame's pose.
    /// </summary>
    private void LateUpdate() {
        foreach (Child c in children) {
            c.update(this);
        }
    }
}
