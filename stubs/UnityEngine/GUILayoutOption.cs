// Stands in for Unity's UnityEngine.GUILayoutOption: a layout constraint, held.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal readonly float value;

        internal GUILayoutOption(float value) { this.value = value; }
    }
}
