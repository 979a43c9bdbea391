/*
 * Renderer holder for a SpineAnimator: updating the shader calls the animator's updateShader, then
 * disables the animator's own renderer holder. The predicate passed to the base constructor
 * returns true.
 */
using UnityEngine;

namespace ni.animation.mesh
{
    public class SpineRendererHolder : RendererHolder
    {
        public SpineRendererHolder(MeshRenderer renderer, SpineAnimator spineAnimator) : base(renderer, spineAnimator.TransformDataComponent, () => { return true; })
        {
            mySpineAnimator = spineAnimator;
        }

        public override void updateShader()
        {
            mySpineAnimator.updateShader();
            mySpineAnimator.rendererHolder.Enabled = false;
        }

        private readonly SpineAnimator mySpineAnimator;
    }
}
