// Stands in for Unity's UnityEngine.MeshFilter: the mesh an object shows (mesh and sharedMesh are the same one here).
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }
}
