// Stands in for Unity's UnityEngine.BoxCollider: a box (center, size) in the object's local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => worldBounds(center, size);

        internal override bool hitLocal(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv)
        {
            uv = Vector2.zero;
            normal = Vector3.zero;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tNear = 0f, tFar = float.PositiveInfinity;
            t = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                if (d[axis] == 0f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis])
                        return false;
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
                float sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    normal = Vector3.zero;
                    normal[axis] = sign;
                }
                tFar = System.Math.Min(tFar, t2);
                if (tNear > tFar)
                    return false;
            }
            // A ray that starts inside the box gets a hit here at t = 0 with a zero normal, while
            // Unity's Physics.Raycast reports no hit on a collider the ray starts inside.
            t = tNear;
            return true;
        }
    }
}
