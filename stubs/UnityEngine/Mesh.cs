// Stands in for Unity's UnityEngine.Mesh: vertices, triangles and their attributes, held (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] myVertices = Array.Empty<Vector3>();
        private Vector3[] myNormals = Array.Empty<Vector3>();
        private Vector2[] myUV = Array.Empty<Vector2>();
        private Color32[] myColors = Array.Empty<Color32>();
        private int[] myTriangles = Array.Empty<int>();

        /// <summary>Setting them recalculates the bounds, as Unity does.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])myVertices.Clone();
            set { myVertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Vector3[] normals { get => (Vector3[])myNormals.Clone(); set => myNormals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])myUV.Clone(); set => myUV = (Vector2[])value.Clone(); }
        public Color32[] colors32 { get => (Color32[])myColors.Clone(); set => myColors = (Color32[])value.Clone(); }

        public int[] triangles
        {
            get => (int[])myTriangles.Clone();
            // Unlike Unity, which logs an error when the index count is not a multiple of 3 and
            // recalculates the bounds when triangles are assigned, this setter checks only the
            // index range and leaves bounds as they were.
            set
            {
                foreach (int i in value)
                    if (i < 0 || i >= myVertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                myTriangles = (int[])value.Clone();
            }
        }

        public int vertexCount => myVertices.Length;
        public Bounds bounds { get; set; }

        public void Clear()
        {
            myVertices = Array.Empty<Vector3>();
            myNormals = Array.Empty<Vector3>();
            myUV = Array.Empty<Vector2>();
            myColors = Array.Empty<Color32>();
            myTriangles = Array.Empty<int>();
            bounds = default;
        }

        public void RecalculateBounds()
        {
            var b = new Bounds(myVertices.Length > 0 ? myVertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in myVertices)
                b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex's normal: the sum of its triangles' face normals, normalized.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[myVertices.Length];
            for (int i = 0; i + 2 < myTriangles.Length; i += 3)
            {
                Vector3 a = myVertices[myTriangles[i]];
                Vector3 face = Vector3.Cross(myVertices[myTriangles[i + 1]] - a, myVertices[myTriangles[i + 2]] - a);
                for (int k = 0; k < 3; k++)
                    n[myTriangles[i + k]] += face;
            }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            myNormals = n;
        }

        /// <summary>Puts the meshes into this one (one sub-mesh), their vertices moved by their matrices if useMatrices.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>();
            var n = new List<Vector3>();
            var uv = new List<Vector2>();
            var c = new List<Color32>();
            var t = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null)
                    continue;
                int offset = v.Count;
                foreach (Vector3 p in m.myVertices)
                    v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                foreach (Vector3 p in m.myNormals)
                    n.Add(useMatrices ? ci.transform.MultiplyVector(p).normalized : p);
                uv.AddRange(m.myUV);
                c.AddRange(m.myColors);
                // Every triangle of each mesh is taken, while Unity takes only the sub-mesh named
                // by the instance's subMeshIndex.
                foreach (int i in m.myTriangles)
                    t.Add(i + offset);
            }
            myVertices = v.ToArray();
            myNormals = n.Count == v.Count ? n.ToArray() : Array.Empty<Vector3>();
            myUV = uv.Count == v.Count ? uv.ToArray() : Array.Empty<Vector2>();
            myColors = c.Count == v.Count ? c.ToArray() : Array.Empty<Color32>();
            myTriangles = t.ToArray();
            RecalculateBounds();
        }
    }
}
