// Stand-in for UnityEngine's Mesh, CombineInstance and MeshFilter (Unity engine): mesh data kept and combined, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])(m_Vertices ?? new Vector3[0]).Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])(m_Normals ?? new Vector3[0]).Clone(); }
            set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])(m_Uv ?? new Vector2[0]).Clone(); }
            set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public Color[] colors
        {
            get { return (Color[])(m_Colors ?? new Color[0]).Clone(); }
            set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in SubMeshes)
                {
                    all.AddRange(sub);
                }
                return all.ToArray();
            }
            set
            {
                m_SubMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
            }
        }

        private List<int[]> SubMeshes
        {
            get { return m_SubMeshes ?? (m_SubMeshes = new List<int[]> { new int[0] }); }
        }

        public int subMeshCount
        {
            get { return SubMeshes.Count; }
            set
            {
                while (SubMeshes.Count < value)
                {
                    SubMeshes.Add(new int[0]);
                }
                if (SubMeshes.Count > value)
                {
                    SubMeshes.RemoveRange(value, SubMeshes.Count - value);
                }
            }
        }

        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            Vector3[] verts = vertices;
            if (verts.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            for (int i = 1; i < verts.Length; i++)
            {
                b.Encapsulate(verts[i]);
            }
            bounds = b;
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.m_Vertices = vertices;
            copy.m_Normals = normals;
            copy.m_Uv = uv;
            copy.m_Colors = colors;
            copy.m_SubMeshes = new List<int[]>();
            foreach (int[] sub in SubMeshes)
            {
                copy.m_SubMeshes.Add((int[])sub.Clone());
            }
            copy.bounds = bounds;
            return copy;
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            CombineMeshes(combine, true, true);
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            CombineMeshes(combine, mergeSubMeshes, true);
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh source = ci.mesh;
                if (source == null)
                {
                    continue;
                }
                int offset = verts.Count;
                Vector3[] sourceVertices = source.vertices;
                Vector3[] sourceNormals = source.normals;
                Vector2[] sourceUv = source.uv;
                foreach (Vector3 v in sourceVertices)
                {
                    verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                }
                for (int i = 0; i < sourceVertices.Length; i++)
                {
                    Vector3 n = i < sourceNormals.Length ? sourceNormals[i] : Vector3.zero;
                    norms.Add(useMatrices ? ci.transform.MultiplyVector(n).normalized : n);
                    uvs.Add(i < sourceUv.Length ? sourceUv[i] : Vector2.zero);
                }
                int index = Mathf.Clamp(ci.subMeshIndex, 0, source.subMeshCount - 1);
                int[] tris = source.SubMeshes[index];
                int[] shifted = new int[tris.Length];
                for (int i = 0; i < tris.Length; i++)
                {
                    shifted[i] = tris[i] + offset;
                }
                if (mergeSubMeshes)
                {
                    merged.AddRange(shifted);
                }
                else
                {
                    subs.Add(shifted);
                }
            }
            m_Vertices = verts.ToArray();
            m_Normals = norms.ToArray();
            m_Uv = uvs.ToArray();
            m_Colors = new Color[0];
            m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_SharedMesh;
        [NonSerialized] private bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set
            {
                m_SharedMesh = value;
                m_Instanced = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (!m_Instanced && m_SharedMesh != null)
                {
                    Mesh copy = m_SharedMesh.Copy();
                    copy.name = m_SharedMesh.name + " Instance";
                    m_SharedMesh = copy;
                    m_Instanced = true;
                }
                return m_SharedMesh;
            }
            set
            {
                m_SharedMesh = value;
                m_Instanced = true;
            }
        }
    }
}
