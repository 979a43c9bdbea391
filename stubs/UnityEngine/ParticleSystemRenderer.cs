// Stands in for Unity's UnityEngine.ParticleSystemRenderer: how particles would be drawn (here, nothing).
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
