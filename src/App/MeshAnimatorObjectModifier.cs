/*
 * Serializable class whose constructor takes a MeshAnimatorObject without storing it and whose
 * apply method has an empty body.
 */
using ni.game.based;

namespace App {
    [System.Serializable]
    public class MeshAnimatorObjectModifier {
        public MeshAnimatorObjectModifier(MeshAnimatorObject @object) {
        }

        public void apply() {
        }
    }
}
