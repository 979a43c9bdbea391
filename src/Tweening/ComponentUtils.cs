using ni.camera;
using ni.game.based;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     Small helpers on components and positions: a vector with one coordinate changed, a
    ///     transform moved along one axis, a component got or added.
    /// </summary>
    public static class ComponentUtils
    {
        public static Vector3 WithX(Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }

        public static Vector3 WithY(Vector3 vector, float y)
        {
            return new Vector3(vector.x, y, vector.z);
        }

        /// <summary>
        /// With z left out this puts the vector on depth 0.
        /// </summary>
        public static Vector3 WithZ(Vector3 vector, float z = 0f)
        {
            return new Vector3(vector.x, vector.y, z);
        }

        public static Vector3 shiftX(Vector3 vector, float deltaX)
        {
            return new Vector3(vector.x + deltaX, vector.y, vector.z);
        }

        public static Vector3 changeY(Vector3 vector, float deltaY)
        {
            return new Vector3(vector.x, vector.y + deltaY, vector.z);
        }

        public static Vector3 ScaleX(Vector3 vector, float factor)
        {
            return new Vector3(vector.x * factor, vector.y, vector.z);
        }

        public static void setWorldX(Transform transform, float x)
        {
            transform.position = WithX(transform.position, x);
        }

        /// <summary>Sets the world depth.</summary>
        public static void setZPosition(Transform transform, float z)
        {
            transform.position = WithZ(transform.position, z);
        }

        public static void setLocalZ(Transform transform, float z)
        {
            transform.localPosition = WithZ(transform.localPosition, z);
        }

        /// <summary>
        /// Works on the local position, as does addPositionY, while setWorldX and setZPosition move
        /// in world space.
        /// </summary>
        public static void setPositionY(Transform transform, float y)
        {
            transform.localPosition = WithY(transform.localPosition, y);
        }

        public static void addPositionY(Transform transform, float deltaY)
        {
            transform.localPosition = changeY(transform.localPosition, deltaY);
        }

        public static void setScale(Transform transform, float scale)
        {
            // Uniform local scale; 0 makes the object vanish without disabling it.
            transform.localScale = new Vector3(scale, scale, scale);
        }

        /// <summary>Keeps the transform within the screen, the given percent of its size away from the edges.</summary>
        public static void adjustPositionToEdges(Transform transform, float marginPercent)
        {
            // The margin is a percent of the visible extent. For x from -5 to 5 (width 10) and 10
            // percent, the margin is 1 and x is held in -4..4. Only the pivot is clamped, not the
            // object's own size, and z is kept.
            float marginX = (CameraUtils.getMaxX() - CameraUtils.getMinX()) * marginPercent / 100f;
            float marginY = (CameraUtils.getMaxY() - CameraUtils.getMinY()) * marginPercent / 100f;
            Vector3 position = transform.position;
            transform.position = new Vector3(Mathf.Clamp(position.x, CameraUtils.getMinX() + marginX, CameraUtils.getMaxX() - marginX),
                Mathf.Clamp(position.y, CameraUtils.getMinY() + marginY, CameraUtils.getMaxY() - marginY), position.z);
        }

        /// <summary>The first descendant transform of that name, nearest first.</summary>
        public static Transform findChild(Transform parent, string name)
        {
            // Checks direct children first, then searches each child's subtree in turn, depth
            // first. Gives null when none matches.
            Transform found = parent.Find(name);
            for (int i = 0; found == null && i < parent.childCount; i++)
            {
                found = findChild(parent.GetChild(i), name);
            }
            return found;
        }

        /// <summary>Puts the child into the parent's rectangle; unless asked, it keeps its local place and size there.</summary>
        public static void setSizeForParentRect(GameObject parent, GameObject child, bool worldPositionStays = false)
        {
            child.transform.SetParent(parent.transform, worldPositionStays);
        }

        public static T getOrCreateComponent<T>(GameObject gameObject) where T : Component
        {
            T existing = gameObject.GetComponent<T>();
            // Compares with != rather than ??, so Unity's equality applies and a destroyed
            // component counts as missing and is replaced.
            return existing != null ? existing : gameObject.AddComponent<T>();
        }

        public static T getOrCreateComponent<T>(Component component) where T : Component
        {
            return getOrCreateComponent<T>(component.gameObject);
        }

        public static T addComponent<T>(Component component) where T : Component
        {
            // Always adds, even when the object already has a T.
            return component.gameObject.AddComponent<T>();
        }

        /// <summary>Whether the mouse is over an object that takes the mouse (a hovered one).</summary>
        public static bool isMouseAboveUI()
        {
            return BaseObject.getHoveredObject() != null;
        }
    }
}
