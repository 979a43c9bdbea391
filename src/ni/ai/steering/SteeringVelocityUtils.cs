using UnityEngine;

namespace ni.ai.steering
{
    public static class SteeringVelocityUtils
    {
        /// <summary>The direction of a velocity: radians from the x axis, counterclockwise, in -PI..PI.</summary>
        public static float vectorToOrientation(Vector3 velocity)
        {
            return Mathf.Atan2(velocity.y, velocity.x);
        }
    }
}
