// Stands in for Unity's UnityEngine.Camera: an orthographic view that converts between screen, viewport and world points; it draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> myCameras = new List<Camera>();
        private float myAspect = -1f;

        public Camera() { myCameras.Add(this); }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                myCameras.RemoveAll(c => c.myDestroyed);
                foreach (Camera c in myCameras)
                    if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera")
                        return c;
                return null;
            }
        }

        /// <summary>
        /// This camera starts orthographic here, while a camera Unity creates starts in
        /// perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        /// <summary>The viewport rectangle, in parts of the target.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth => (int)(targetWidth * rect.width);
        public int pixelHeight => (int)(targetHeight * rect.height);
        private int targetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private int targetHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>Width over height: the viewport's unless set.</summary>
        public float aspect
        {
            get => myAspect > 0f ? myAspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
            set => myAspect = value;
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(
            (p.x - rect.x * targetWidth) / pixelWidth, (p.y - rect.y * targetHeight) / pixelHeight, p.z);

        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(
            rect.x * targetWidth + p.x * pixelWidth, rect.y * targetHeight + p.y * pixelHeight, p.z);

        /// <summary>z of the result is the distance in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            // The mapping is always orthographic here, even with orthographic set to false, while
            // Unity uses a perspective projection in that case.
            var local = new Vector3((p.x * 2f - 1f) * orthographicSize * aspect, (p.y * 2f - 1f) * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f, (local.y / orthographicSize + 1f) * 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        /// <summary>From the near plane at the screen point, along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            p.z = nearClipPlane;
            return new Ray(ScreenToWorldPoint(p), transform.forward);
        }

        internal override void release()
        {
            myCameras.Remove(this);
            base.release();
        }
    }
}
