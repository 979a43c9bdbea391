// Stands in for Unity's UnityEngine.ExecuteInEditMode (there is no edit mode here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
