/*
 * Renderer holder for a SplineAnimator: updating the shader calls the animator's updateShader,
 * which refreshes every frame's material, then disables the animator's own renderer holder so only
 * the frames draw.
 */
using UnityEngine;

namespace ni.animation.mesh
{
    public class SplineRendererHolder : RendererHolder
    {
        public SplineRendererHolder(MeshRenderer renderer, SplineAnimator splineAnimator) : base(renderer, splineAnimator.TransformDataComponent, () => { return true; })
        {
            mySplineAnimator = splineAnimator;
        }

        public override void updateShader()
        {
            mySplineAnimator.updateShader();
            mySplineAnimator.rendererHolder.Enabled = false;
        }

        private readonly SplineAnimator mySplineAnimator;
    }
}
