using UnityEngine;

namespace ni.animation.mesh
{
    /// <summary>One picture of a sequence: its place in the atlas and its quad around the pivot.</summary>
    public class Frame
    {
        public Vector2 myPivot;
        public Vector2 mySize;
        public Vector2 myUV;
        public Vector2 myUVSize;
        public bool myRotated;

        /// <summary>The quad, corners in the order bottom-left, top-left, top-right, bottom-right.</summary>
        public readonly Vector3[] vertices = new Vector3[4];
        public readonly Vector2[] uv = new Vector2[4];

        /// <summary>Fills the quad from pivot, size and atlas place; a rotated picture lies turned clockwise in the atlas.</summary>
        public void prepare()
        {
            float x = -myPivot.x;
            float y = -myPivot.y;

            vertices[0] = new Vector3(x, y, 0f);
            vertices[1] = new Vector3(x, y + mySize.y, 0f);
            vertices[2] = new Vector3(x + mySize.x, y + mySize.y, 0f);
            vertices[3] = new Vector3(x + mySize.x, y, 0f);

            Vector2 bottomLeft = myUV;
            Vector2 topLeft = new Vector2(myUV.x, myUV.y + myUVSize.y);
            Vector2 topRight = myUV + myUVSize;
            Vector2 bottomRight = new Vector2(myUV.x + myUVSize.x, myUV.y);

            if (myRotated)
            {
                uv[0] = topLeft;
                uv[1] = topRight;
                uv[2] = bottomRight;
                uv[3] = bottomLeft;
            }
            else
            {
                uv[0] = bottomLeft;
                uv[1] = topLeft;
                uv[2] = topRight;
                uv[3] = bottomRight;
            }
        }
    }
}
