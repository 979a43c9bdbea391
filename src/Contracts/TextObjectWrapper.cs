/*
 * Serializable wrapper around one TextObjectTMP, given in the constructor; apply has that object
 * apply its alignment.
 */
using ni.game.based.text;

namespace Contracts {
    [System.Serializable]
    public class TextObjectWrapper {
        private TextObjectTMP myTextObjectTMP;

        public TextObjectWrapper(TextObjectTMP @object) {
            myTextObjectTMP = @object;
        }

        public void apply() {
            myTextObjectTMP.applyAlignment();
        }
    }
}
