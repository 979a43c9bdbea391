using System;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    ///     Gives each component type its index, in the order the types are first registered.
    /// </summary>
    public static class ComponentMetaRegistry
    {
        private static readonly Dictionary<Type, ComponentRegistry> myRegistries = new Dictionary<Type, ComponentRegistry>();

        /// <summary>The registration of the type, made on first call.</summary>
        public static ComponentRegistry Register(Type type)
        {
            lock (myRegistries)
            {
                ComponentRegistry registry;
                if (!myRegistries.TryGetValue(type, out registry))
                {
                    registry = new ComponentRegistry(myRegistries.Count);
                    myRegistries.Add(type, registry);
                }
                return registry;
            }
        }
    }
}
