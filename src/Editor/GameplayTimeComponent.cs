/*
 * Holds a single flag that is false when the component is created and after each Reset.
 */
using App;
using EditorEvents;

namespace Editor
{
    public class GameplayTimeComponent : ComponentKey
    {
        public bool gameplayTime = false;

        public static readonly int index = ComponentMetaRegistry.Register(typeof(GameplayTimeComponent)).GetIndex();

        public override void Reset()
        {
            gameplayTime = false;
        }
    }
}
