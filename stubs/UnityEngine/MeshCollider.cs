// Stands in for Unity's UnityEngine.MeshCollider: the triangles of a mesh; a hit gives the UV at the point.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public MeshColliderCookingOptions cookingOptions { get; set; } = MeshColliderCookingOptions.Default;

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null)
                    return base.bounds;
                Bounds local = sharedMesh.bounds;
                return worldBounds(local.center, local.size);
            }
        }

        internal override bool hitLocal(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv)
        {
            t = float.PositiveInfinity;
            normal = Vector3.zero;
            uv = Vector2.zero;
            if (sharedMesh == null)
                return false;
            Vector3[] v = sharedMesh.vertices;
            Vector2[] uvs = sharedMesh.uv;
            int[] tri = sharedMesh.triangles;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                // Möller–Trumbore, both faces
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                Vector3 p = Vector3.Cross(d, e2);
                // Unlike Unity, whose raycasts miss a mesh collider's back faces by default, the
                // absolute determinant lets a ray hit triangles from either side.
                float det = Vector3.Dot(e1, p);
                if (System.Math.Abs(det) < 1e-12f)
                    continue;
                Vector3 s = o - a;
                float bu = Vector3.Dot(s, p) / det;
                if (bu < 0f || bu > 1f)
                    continue;
                Vector3 q = Vector3.Cross(s, e1);
                float bv = Vector3.Dot(d, q) / det;
                if (bv < 0f || bu + bv > 1f)
                    continue;
                float ti = Vector3.Dot(e2, q) / det;
                if (ti < 0f || ti >= t)
                    continue;
                t = ti;
                normal = Vector3.Cross(e1, e2).normalized;
                if (uvs.Length == v.Length)
                    uv = uvs[tri[i]] * (1f - bu - bv) + uvs[tri[i + 1]] * bu + uvs[tri[i + 2]] * bv;
            }
            return t != float.PositiveInfinity;
        }
    }
}
