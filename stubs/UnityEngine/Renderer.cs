// Stand-in for the Unity engine: UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter
// and Mesh (materials per renderer, world bounds; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>bounds is the world box around the renderer: the value set with bounds = ..., or else
    /// localBounds carried through the transform. localBounds is the value set, or else the text
    /// box of a TextMesh on the same object, or the box around the vertices of the mesh (MeshFilter
    /// or SkinnedMeshRenderer.sharedMesh), or else a unit cube at the origin (so the world box is
    /// the position +- lossyScale / 2 when the object is not rotated).</summary>
    public abstract class Renderer : Component {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_HasWorldBounds;
        [SerializeField] Bounds m_WorldBounds;
        [SerializeField] bool m_HasLocalBounds;
        [SerializeField] Bounds m_LocalBounds;
        // The materials this renderer made for itself (material/materials getters); not copied by
        // Instantiate, so a copy makes its own on first access, as in Unity.
        readonly HashSet<Material> ownInstances = new HashSet<Material>();

        public bool enabled {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set {
                var list = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                list[0] = value;
                m_Materials = list;
            }
        }

        public Material[] sharedMaterials {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made on first access (a renderer
        /// without any material gets a new default one).</summary>
        public Material material {
            get {
                if(m_Materials.Length == 0 || m_Materials[0] == null) {
                    var made = new Material();
                    made.name = "Default-Material (Instance)";
                    sharedMaterial = made;
                    ownInstances.Add(made);
                    return made;
                }
                return Instance(0);
            }
            set { sharedMaterial = value; }
        }

        /// <summary>A new array of this renderer's own copies of its materials.</summary>
        public Material[] materials {
            get {
                for(int i = 0; i < m_Materials.Length; ++i)
                    if(m_Materials[i] != null)
                        Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int index) {
            var shared = m_Materials[index];
            if(ownInstances.Contains(shared))
                return shared;
            var copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            var list = (Material[])m_Materials.Clone();
            list[index] = copy;
            m_Materials = list;
            ownInstances.Add(copy);
            return copy;
        }

        public Bounds bounds {
            get { return m_HasWorldBounds ? m_WorldBounds : TransformBounds(localBounds, transform.localToWorldMatrix); }
            set {
                m_WorldBounds = value;
                m_HasWorldBounds = true;
            }
        }

        public Bounds localBounds {
            get { return m_HasLocalBounds ? m_LocalBounds : DerivedLocalBounds(); }
            set {
                m_LocalBounds = value;
                m_HasLocalBounds = true;
            }
        }

        /// <summary>Goes back to bounds derived from localBounds and the transform.</summary>
        public void ResetBounds() { m_HasWorldBounds = false; }

        /// <summary>Goes back to local bounds derived from the text or the mesh.</summary>
        public void ResetLocalBounds() { m_HasLocalBounds = false; }

        internal virtual Mesh BoundsMesh() { return null; }

        Bounds DerivedLocalBounds() {
            var text = owner.GetComponent<TextMesh>();
            if(text != null)
                return text.LocalBounds();
            var mesh = BoundsMesh();
            if(mesh != null && mesh.vertexCount > 0)
                return mesh.LocalBounds();
            return new Bounds(Vector3.zero, Vector3.one);
        }

        /// <summary>The axis-aligned box around a box carried through an affine matrix.</summary>
        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m) {
            var c = m.MultiplyPoint3x4(local.center);
            var e = local.extents;
            var extents = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            return new Bounds(c, extents * 2f);
        }
    }

    public class MeshRenderer : Renderer {
        internal override Mesh BoundsMesh() {
            var filter = owner.GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }
    }

    public class SkinnedMeshRenderer : Renderer {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        internal override Mesh BoundsMesh() { return m_Mesh; }

        /// <summary>No bones are simulated: the baked mesh is a copy of sharedMesh (its rest pose),
        /// or an empty mesh without one.</summary>
        public void BakeMesh(Mesh mesh) {
            if(mesh != null)
                mesh.CopyFrom(m_Mesh);
        }
    }

    public class MeshFilter : Component {
        [SerializeField] Mesh m_Mesh;
        Mesh ownMesh;

        public Mesh sharedMesh {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        /// <summary>This filter's own copy of sharedMesh, made on first access (a new empty mesh when
        /// there is none); a mesh assigned here is used as it is.</summary>
        public Mesh mesh {
            get {
                if(m_Mesh == null) {
                    m_Mesh = new Mesh();
                    ownMesh = m_Mesh;
                } else if(!ReferenceEquals(ownMesh, m_Mesh)) {
                    var copy = new Mesh();
                    copy.CopyFrom(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                    ownMesh = copy;
                }
                return m_Mesh;
            }
            set {
                m_Mesh = value;
                ownMesh = value;
            }
        }
    }

    /// <summary>Plain arrays; like Unity, the getters return copies and the setters copy.</summary>
    public sealed class Mesh : Object {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Vector3[] m_Normals = new Vector3[0];
        int[] m_Triangles = new int[0];

        public Mesh() { name = ""; }

        public Vector3[] vertices {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Vector3[] normals {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        internal int vertexCount { get { return m_Vertices.Length; } }

        internal void CopyFrom(Mesh other) {
            m_Vertices = other == null ? new Vector3[0] : (Vector3[])other.m_Vertices.Clone();
            m_UV = other == null ? new Vector2[0] : (Vector2[])other.m_UV.Clone();
            m_Normals = other == null ? new Vector3[0] : (Vector3[])other.m_Normals.Clone();
            m_Triangles = other == null ? new int[0] : (int[])other.m_Triangles.Clone();
        }

        internal Bounds LocalBounds() {
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach(var v in m_Vertices)
                b.Encapsulate(v);
            return b;
        }

        internal override Object CloneAsset() {
            var copy = (Mesh)base.CloneAsset();
            copy.CopyFrom(this);
            return copy;
        }
    }
}
