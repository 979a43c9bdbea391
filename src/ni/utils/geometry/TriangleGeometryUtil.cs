using UnityEngine;

namespace ni.utils.geometry
{
    public static class TriangleGeometryUtil
    {
        /// <summary>The height of an equilateral triangle with sides so long.</summary>
        public static float calculateEquilateralTriangleHeight(float sideSize)
        {
            return sideSize * Mathf.Sqrt(3f) / 2f;
        }
    }
}
