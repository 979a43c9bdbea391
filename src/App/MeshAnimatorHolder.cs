/*
 * Serializable holder for one MeshAnimator that is set with SetAnimator and read with GetAnimator;
 * the field stays null until SetAnimator runs, and apply does nothing.
 */
using ni.animation.mesh;

namespace App {
    [System.Serializable]
    public class MeshAnimatorHolder {
        private MeshAnimator myObject;

        public MeshAnimatorHolder() {
        }

        public void SetAnimator(MeshAnimator animator) {
            myObject = animator;
        }

        public MeshAnimator GetAnimator() {
            return myObject;
        }

        public void apply() {
        }
    }
}
