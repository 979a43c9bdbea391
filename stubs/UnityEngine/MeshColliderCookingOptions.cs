// Stands in for Unity's UnityEngine.MeshColliderCookingOptions (nothing is cooked here).
using System;

namespace UnityEngine
{
    [Flags]
    public enum MeshColliderCookingOptions
    {
        None = 0,
        Default = 30,
    }
}
