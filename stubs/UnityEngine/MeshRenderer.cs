// Stands in for Unity's UnityEngine.MeshRenderer: draws the MeshFilter's mesh (here, nothing).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
