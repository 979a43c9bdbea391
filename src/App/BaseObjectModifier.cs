/*
 * Serializable wrapper that holds one BaseObject and, when apply is called, has that object apply
 * its modifications.
 */
using ni.game.based;

namespace App {
    [System.Serializable]
    public class BaseObjectModifier {
        private BaseObject myObject;

        public BaseObjectModifier(BaseObject @object) {
            myObject = @object;
        }

        public void apply() {
            myObject.applyModifications();
        }
    }
}
