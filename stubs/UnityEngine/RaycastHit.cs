// Stands in for Unity's UnityEngine.RaycastHit: where a ray met a collider.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        /// <summary>The UV where a MeshCollider was hit (zero for other colliders).</summary>
        public Vector2 textureCoord { get; internal set; }
    }
}
