/*
 * Pairs a loaded Unity object with its resource path and serves as a cache key whose type is the
 * object's runtime type, captured once at construction.
 */
using System;
using App;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EditorEvents2
{
    /// <summary>
    ///     Represents a shared resource
    /// </summary>
    public class ResourceHandle<TResource> : ResourceKey where TResource : Object
    {
        private TResource myObject;
        private Type myType;

        public ResourceHandle(TResource resource, Str path)
        {
            myObject = resource;

            myResPath = path;
            // This is the runtime type, not TResource: a Texture2D held as Object is keyed as
            // Texture2D, so only a lookup for that exact type matches.
            myType = myObject.GetType();
        }

        /// <summary>
        ///     Loads all variants of this resource
        /// </summary>
        public void ReloadAll()
        {
            // Reloads and re-caches path_0, path_1 and so on under this handle's path; the
            // returned handles are discarded.
            GameContext.resourceManager.LoadAllAssets<TResource>(myResPath);
        }

        public TResource GetObject()
        {
            return myObject;
        }

        public Str GetPath()
        {
            return myResPath;
        }

        public override Type GetResourceType()
        {
            return myType;
        }
    }
}
