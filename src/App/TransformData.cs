/*
 * Holds a default scale and rotation for one object name; ObjectTransform keeps these in a shared
 * registry and saves object transforms relative to them.
 */
namespace App
{
	public class TransformData
	{
		public float ScaleX = 1;
		public float ScaleY = 1;
		public float XYAngle;
		public float XZAngle;

		public bool IsDefault()
		{
			// SaveTransformRegistry skips entries for which this is true.
			return ScaleX == 1 && ScaleY == 1 && XYAngle == 0 && XZAngle == 0;
		}

		public void Reset()
		{
			ScaleX = 1;
			ScaleY = 1;
			XYAngle = 0;
			XZAngle = 0;
		}
	}
}
