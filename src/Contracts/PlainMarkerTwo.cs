/*
 * Serializable class that has only an empty constructor and no members.
 */
namespace Contracts {
    [System.Serializable]
    public class PlainMarkerTwo {
        public PlainMarkerTwo() {
        }
    }
}
