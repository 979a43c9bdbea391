// Stands in for Unity's UnityEngine.ParticleSystemStopAction: what happens to the object when its particle system stops.
namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        Disable = 1,
        Destroy = 2,
    }
}
