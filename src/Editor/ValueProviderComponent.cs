using App;
using Audio;
using EditorEvents;

namespace Editor
{
    public class ValueProviderComponent : ComponentKey
    {
        #region Variables

        /// <summary>
        /// The default returns 0, so callers can call it without first checking for null. Reset
        /// restores that default.
        /// </summary>
        public FloatFunc getValue = () => 0f;

        public static readonly int index = ComponentMetaRegistry.Register(typeof(ValueProviderComponent)).GetIndex();
        #endregion

        public override void Reset()
        {
            getValue = () => 0f;
        }
    }
}
