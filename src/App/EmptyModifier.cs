/*
 * Serializable class that has no fields and only an empty constructor, so it carries no data or
 * behavior.
 */
using ni.game.based;

namespace App {
    [System.Serializable]
    public class EmptyModifier {
        public EmptyModifier() {
        }
    }
}
