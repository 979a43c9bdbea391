// Stands in for Unity's UnityEngine.Collider: a shape that rays hit (Physics.Raycast).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>The world-space box around the shape.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>The nearest hit of the ray on this shape within maxDistance.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || !gameObject.activeInHierarchy)
                return false;
            // into local space, where the shape is described
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            if (!hitLocal(o, d, out float t, out Vector3 normal, out Vector2 uv))
                return false;
            Vector3 point = transform.TransformPoint(o + d * t);
            float distance = Vector3.Distance(ray.origin, point);
            if (distance > maxDistance)
                return false;
            hitInfo = new RaycastHit { point = point, distance = distance, collider = this, textureCoord = uv,
                normal = (transform.rotation * normal).normalized };
            return true;
        }

        /// <summary>The ray o + d*t (t ≥ 0) against the shape in local space.</summary>
        internal virtual bool hitLocal(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv)
        {
            t = 0f;
            normal = Vector3.zero;
            uv = Vector2.zero;
            return false;
        }

        /// <summary>The box of a set of local points, in world space.</summary>
        internal Bounds worldBounds(Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            var b = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
    }
}
