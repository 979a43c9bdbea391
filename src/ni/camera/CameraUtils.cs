using CameraEffects;
using Tweening;
using UnityEngine;

namespace ni.camera
{
    /// <summary>
    ///     What the game camera sees: the world edges of the screen, the 16:9 area the game is laid
    ///     out for, the fit of odd screen shapes, and the main camera's saturation.
    /// </summary>
    public static class CameraUtils
    {
        private const float ASPECT_16x9 = 16f / 9f;
        private const float ASPECT_4x3 = 4f / 3f;
        private const float ASPECT_21x9 = 21f / 9f;

        public static Vector3 getLeftBottomPoint()
        {
            return GameContext.getCamera().ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        }

        public static Vector3 getLeftTopPoint()
        {
            return GameContext.getCamera().ViewportToWorldPoint(new Vector3(0f, 1f, 0f));
        }

        public static Vector3 getRightTopPoint()
        {
            return GameContext.getCamera().ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
        }

        public static float getMinX()
        {
            return getLeftBottomPoint().x;
        }

        public static float getMinY()
        {
            return getLeftBottomPoint().y;
        }

        public static float getMaxX()
        {
            return getRightTopPoint().x;
        }

        public static float getMaxY()
        {
            return getRightTopPoint().y;
        }

        /// <summary>The left edge of the 16:9 area around the camera (the screen's when it is narrower).</summary>
        public static float getMinX16x9()
        {
            Camera camera = GameContext.getCamera();
            return Mathf.Max(getMinX(), camera.transform.position.x - camera.orthographicSize * ASPECT_16x9);
        }

        public static float getMaxX16x9()
        {
            Camera camera = GameContext.getCamera();
            return Mathf.Min(getMaxX(), camera.transform.position.x + camera.orthographicSize * ASPECT_16x9);
        }

        public static bool isCurrentAspect_4x3_OrLess()
        {
            return GameContext.getCamera().aspect <= ASPECT_4x3 + 0.01f;
        }

        /// <summary>
        ///     Sets the camera's half height: as given for screens from 4:3 to 21:9; taller for narrower
        ///     screens (the 4:3 width stays seen), lower for wider ones (the 21:9 width fills the screen).
        /// </summary>
        public static void adjustBetween_21x9_And_4x3(Camera camera, float halfScreenHeight)
        {
            float aspect = camera.aspect;
            camera.orthographicSize = halfScreenHeight * Mathf.Clamp(aspect, ASPECT_4x3, ASPECT_21x9) / aspect;
        }

        public static void excludeLayer(Camera camera, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            if (layer >= 0)
            {
                camera.cullingMask &= ~(1 << layer);
            }
        }

        /// <summary>The x of a box's right edge, kept so that the box of that width lies within minX..maxX.</summary>
        public static float getClampedX(float x, float width, float minX, float maxX)
        {
            return Mathf.Clamp(x, minX + width, maxX);
        }

        /// <summary>The y of a box's bottom edge, kept so that the box of that height lies on the screen.</summary>
        public static float getClampedY(float y, float height)
        {
            return Mathf.Clamp(y, getMinY(), getMaxY() - height);
        }

        public static void setMainCameraSaturation(float saturation)
        {
            HsbaEffect effect = ComponentUtils.getOrCreateComponent<HsbaEffect>(GameContext.getCamera());
            effect._HSLAAdjust.y = saturation;
        }

        public static float getMainCameraSaturation()
        {
            HsbaEffect effect = GameContext.getCamera().GetComponent<HsbaEffect>();
            return effect != null ? effect._HSLAAdjust.y : 0f;
        }
    }
}
