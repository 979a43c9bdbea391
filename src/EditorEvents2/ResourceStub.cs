using System;
using App;
using ni.utils.str;
using UnityEngine;

namespace EditorEvents2
{
    /// <summary>
    ///     Resource stub. Used in resource manager to put resources in Dictionary.
    /// </summary>
    public class ResourceStub : ResourceKey
    {
        /// <summary>
        /// Mutable on purpose. Callers set type and path before each lookup so no new key is
        /// allocated.
        /// </summary>
        private Type myType;

        public void SetPath(Str get)
        {
            myResPath = get;
        }

        public void SetType(Type get)
        {
            myType = get;
        }

        public override Type GetResourceType()
        {
            return myType;
        }
    }
}
