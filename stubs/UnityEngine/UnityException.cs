// Stands in for Unity's UnityEngine.UnityException: an error the engine raises.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
    }
}
