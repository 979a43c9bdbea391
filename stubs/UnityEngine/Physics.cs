// Stands in for Unity's UnityEngine.Physics: rays cast against the enabled colliders of the active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>
        /// As in Unity, -5 sets every bit except the 4 bit, so only layer 2, Ignore Raycast, is
        /// left out.
        /// </summary>
        public const int DefaultRaycastLayers = -5;

        /// <summary>The nearest hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = all(ray, maxDistance, layerMask);
            hitInfo = default;
            // When two hits share a distance, the one found first is kept.
            foreach (RaycastHit h in hits)
                if (hitInfo.collider == null || h.distance < hitInfo.distance)
                    hitInfo = h;
            return hitInfo.collider != null;
        }

        /// <summary>Every hit, in no particular order, as many as fit the buffer.</summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = all(ray, maxDistance, layerMask);
            int n = System.Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        private static List<RaycastHit> all(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject go in GameObject.myAll)
            {
                if (go.myDestroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.myComponents)
                    if (c is Collider collider && collider.Raycast(ray, out RaycastHit hit, maxDistance))
                        hits.Add(hit);
            }
            return hits;
        }
    }
}
