/*
 * Holds one locale's cached resource handles and a list of loaded assets that must be unloaded
 * explicitly. ReleaseResources unloads the listed assets, then empties both collections.
 */
using System.Collections.Generic;
using ni.utils.str;
using UnityEngine;

namespace App
{
    /// <summary>
    ///     This class handles localization resources for a given locale.
    /// </summary>
    public class ResourceCache
    {
        public readonly Dictionary<ResourceKey, ResourceKey> myPreloadedResources = new Dictionary<ResourceKey, ResourceKey>(1000);
        /// <summary>
        /// Only assets added to this list are unloaded by ReleaseResources; dictionary entries are
        /// simply forgotten.
        /// </summary>
        public readonly List<Object> myResources = new List<Object>();
        private readonly Str myLocale;

        public ResourceCache(Str locale)
        {
            myLocale = locale;
        }

        public Str GetLocale()
        {
            return myLocale;
        }

        public void ReleaseResources()
        {
            for (int i = 0; i < myResources.Count; i++)
            {
                Resources.UnloadAsset(myResources[i]);
            }

            myResources.Clear();
            myPreloadedResources.Clear();
        }
    }
}
