// Stands in for Unity's UnityEngine.ParticleSystemStopAction: what happens to the object when its particle system stops.
namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None = 0,
        Disable = 1,
        Destroy = 2,
        Callback = 3,
    }
}
