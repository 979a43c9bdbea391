/*
 * Base cache key: two keys are equal when they report the same resource type and hold the very
 * same path instance.
 */
using System;
using ni.utils.str;

namespace App
{
    public abstract class ResourceKey
    {
        protected Str myResPath;

        public abstract Type GetResourceType();

        public override bool Equals(object obj)
        {
            ResourceKey stub = (ResourceKey) obj;

            if (GetResourceType() != stub.GetResourceType())
            {
                return false;
            }

            // fast compare
            if (!ReferenceEquals(myResPath, stub.myResPath))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = GetResourceType().GetHashCode();

            if (myResPath != null)
            {
                // The hash uses the path text while Equals uses reference identity, so distinct
                // Str instances with equal text share a hash yet compare unequal.
                hash = hash * 397 ^ myResPath.String.GetHashCode();
            }

            return hash;
        }
    }
}
