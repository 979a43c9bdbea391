using System;

namespace App
{
    /// <summary>
    ///     The registration of one component type: the type and its index in entities' component tables.
    /// </summary>
    public class ComponentRegistry
    {
        private readonly Type myType;
        private readonly int myIndex;

        public ComponentRegistry(Type type, int index)
        {
            myType = type;
            myIndex = index;
        }

        public Type GetComponentType()
        {
            return myType;
        }

        public int GetIndex()
        {
            return myIndex;
        }
    }
}
