using ni.utils.material;
using ni.utils.mesh;
using Tweening;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    ///     A copy of the screen: a camera with the main camera's view renders into a texture (the screen's
    ///     size divided by myTextureSizeX and myTextureSizeY), which a screen-sized plane of this object shows;
    ///     camera effects added to the object work on that copy (a blurred background behind a window).
    /// </summary>
    public class OffscreenCameraTexture : BaseObject
    {
        /// <summary>
        /// Divisors of the screen size: at 1920x1080, 2 and 2 give a 960x540 texture. Zero divides
        /// by zero; Max keeps at least one pixel.
        /// </summary>
        public int myTextureSizeX = 1;
        public int myTextureSizeY = 1;

        private Camera myCamera;
        private RenderTexture myTexture;

        /// <summary>Makes the camera, its texture and the plane showing it; called once the sizes are set.</summary>
        public void _onCreated()
        {
            Camera mainCamera = GameContext.getCamera();
            myCamera = addComponent<Camera>();
            myCamera.orthographic = true;
            myCamera.orthographicSize = mainCamera.orthographicSize;
            // One below the main camera's depth, so this camera renders first.
            myCamera.depth = mainCamera.depth - 1;
            myTexture = new RenderTexture(Mathf.Max(1, Screen.width / myTextureSizeX), Mathf.Max(1, Screen.height / myTextureSizeY), 0);
            myCamera.targetTexture = myTexture;

            float height = 2f * mainCamera.orthographicSize;
            // Fills the main camera's orthographic view: size 5 and aspect 16/9 give about 17.8 by
            // 10.
            MeshUtils.createPlaneMesh(this, height * mainCamera.aspect, height);
            initializeRendererHolder();
            rendererHolder.allocMaterial("offscreenCameraTexture", MaterialUtils.shaderHSBA);
            rendererHolder.setTexture(myTexture);
            rendererHolder.updateShader();
        }

        public Camera getCamera()
        {
            return myCamera;
        }

        protected override void onDestroyEvent()
        {
            if (myCamera != null)
            {
                // Detached before the texture is destroyed.
                myCamera.targetTexture = null;
            }
            if (myTexture != null)
            {
                UnityEngine.Object.Destroy(myTexture);
                myTexture = null;
            }
            base.onDestroyEvent();
        }
    }
}
