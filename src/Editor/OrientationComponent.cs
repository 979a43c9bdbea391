/*
 * Stores an entity's facing as an angle in radians and turns it into and out of a sector index for
 * a given number of sectors. The setters take an index, a vector, a raw angle or two points. Only
 * SetOrientationFromVector can mark the angle as isometric; every other setter clears that flag.
 */
using App;
using EditorEvents;
using UnityEngine;

namespace Editor
{
    public class OrientationComponent : ComponentKey
    {
        #region Variables

        /// <summary>
        /// -1 is the value after Reset, before any setter has run.
        /// </summary>
        private float myRealOrientation = -1;
        public float myIsometricOrientation = -1;

        public bool myIsIsometricOrientation;

        public static readonly int index = ComponentMetaRegistry.Register(typeof(OrientationComponent)).GetIndex();
        #endregion

        public override void Reset()
        {
            myRealOrientation = -1;
            myIsometricOrientation = -1;
            myIsIsometricOrientation = false;
        }

        public void SetOrientationFromIndex(int index, int quantization)
        {
            myRealOrientation = ToAngle(index, quantization);
            myIsIsometricOrientation = false;
        }

        public void SetOrientationFromVector(Vector3 velocity, bool isIsometric = false)
        {
            myRealOrientation = ni.ai.steering.SteeringVelocityUtils.vectorToOrientation(velocity);
            myIsIsometricOrientation = isIsometric;
        }

        public void SetOrientation(float angle)
        {
            myRealOrientation = angle;
            myIsIsometricOrientation = false;
        }

        public float GetOrientation()
        {
            return myRealOrientation;
        }

        public void SetOrientationFromDirection(Vector3 from, Vector3 to)
        {
            // The vector points from `to` toward `from`.
            Vector3 dir = from - to;
            myRealOrientation = ni.ai.steering.SteeringVelocityUtils.vectorToOrientation(dir);
            myIsIsometricOrientation = false;
        }

        public int GetIndex(int quantization)
        {
            return ToIndex(myRealOrientation, quantization);
        }

        public static int ToIndex(float angle, int quantization)
        {
            // Each sector spans 2π/quantization, and the angle is shifted back by half a sector so
            // that sector k is centred on ToAngle(k). For example, with 8 sectors, π/2 becomes
            // 1.178, and 1.178 / 0.785 = 1.5, which truncates to 1, plus 1 gives index 2.
            float quantizationOrientationRange = 2f * Mathf.PI / quantization;
            float range = quantizationOrientationRange / 2f;
            angle -= range;
            if (angle < 0f)
            {
                angle += 6.2831855f;
            }

            var index = (int) (angle / quantizationOrientationRange) + 1;
            // Angles just under a full turn, and angles within half a sector of 0, come out as
            // quantization, which wraps to 0. With 8 sectors, angle 0 becomes 5.89, which gives 7
            // + 1 = 8, which becomes 0.
            if (index == quantization)
            {
                index = 0;
            }

            return index;
        }

        public static float ToAngle(int index, int maxIndex)
        {
            return 2f * Mathf.PI / maxIndex * index;
        }
    }
}
