/*
 * A marker component with no state; it only registers a component index.
 */
using App;
using EditorEvents;

namespace Editor
{
    public class PlaceholderComponent : ComponentKey
    {
        public static int index = ComponentMetaRegistry.Register(typeof(PlaceholderComponent)).GetIndex();

        public override void Reset()
        {
        }
    }
}
